/*
 * Converts between delimited contact files and Contact objects, using two fixed header tables,
 * Outlook_CN and OutlookExpress_CN, which the static constructor fills and registers in
 * SupportedCSVList. Import reads the first line as headers and gathers records, joining lines
 * while a quote is still open. It splits each record with SplitCSVLine and builds one Contact per
 * record by looking each header up in every registered table. Export picks one table by CSVTypes
 * and writes a quoted header line of its non-empty names, then one quoted row per contact in the
 * same column order, doubling embedded quotes with EscapeCSV. The tables are static and shared by
 * all calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using System.Collections;

namespace DalroNia.Application
{
    public class CSVHelper
    {
        /// <summary>
        /// Both comma and tab end a field, in header splitting and in SplitCSVLine alike, so
        /// tab-delimited files import the same way as comma-delimited ones.
        /// </summary>
        static char[] separators = { ',', '\t' };

        /// <summary>
        /// Each table maps a contact item to the header text one file layout uses for it. An empty
        /// string marks an item the layout has no column for: export then skips that column, and
        /// import never matches it.
        /// </summary>
        static Dictionary<ContactItemMappedCSV, string> OutlookExpress_CN = new Dictionary<ContactItemMappedCSV, string>();
        static Dictionary<ContactItemMappedCSV, string> Outlook_CN = new Dictionary<ContactItemMappedCSV, string>();

        /// <summary>
        /// Registry of layouts. Export selects one entry by CSVTypes, while import searches every
        /// entry for each header, so a file in either layout is recognised without being told which
        /// it is.
        /// </summary>
        static Dictionary<CSVTypes, Dictionary<ContactItemMappedCSV, string>> SupportedCSVList = new Dictionary<CSVTypes, Dictionary<ContactItemMappedCSV, string>>();


        /// <summary>
        /// Runs once before the class is first used. The export and import code index these
        /// dictionaries directly, so any ContactItemMappedCSV key they read must be added to both
        /// tables here, or the lookup throws KeyNotFoundException.
        /// </summary>
        static CSVHelper()
        {
            if (Outlook_CN == null || Outlook_CN.Count <= 0)
            {
                Outlook_CN.Add(ContactItemMappedCSV.New_DisplayName_Lastname, "姓");
                Outlook_CN.Add(ContactItemMappedCSV.New_DisplayName_Firstname, "名");
                // Empty names mark items this layout lacks: here Nickname, Gender and
                // CompanyWebAddress.
                Outlook_CN.Add(ContactItemMappedCSV.Nickname, "");
                Outlook_CN.Add(ContactItemMappedCSV.Birthday, "生日");
                Outlook_CN.Add(ContactItemMappedCSV.Gender, "");
                Outlook_CN.Add(ContactItemMappedCSV.PersonEmail, "电子邮件地址");
                Outlook_CN.Add(ContactItemMappedCSV.Mobile, "移动电话");
                Outlook_CN.Add(ContactItemMappedCSV.HomeTel, "住宅电话");
                Outlook_CN.Add(ContactItemMappedCSV.HomeFax, "住宅传真");
                Outlook_CN.Add(ContactItemMappedCSV.New_PersonArea_Country, "住宅地址 国家/地区");
                Outlook_CN.Add(ContactItemMappedCSV.New_PersonArea_Province, "住宅地址 省/市/自治区");
                Outlook_CN.Add(ContactItemMappedCSV.New_PersonArea_City, "住宅地址 市/县");
                Outlook_CN.Add(ContactItemMappedCSV.PersonAddress, "住宅地址 街道");
                Outlook_CN.Add(ContactItemMappedCSV.PersonPostcode, "住宅地址 邮政编码");
                Outlook_CN.Add(ContactItemMappedCSV.PersonWebAddress, "网页");
                Outlook_CN.Add(ContactItemMappedCSV.Title, "职务");
                Outlook_CN.Add(ContactItemMappedCSV.CompanyName, "单位");
                Outlook_CN.Add(ContactItemMappedCSV.WorkTel, "商务电话");
                Outlook_CN.Add(ContactItemMappedCSV.CompanyFax, "商务传真");
                Outlook_CN.Add(ContactItemMappedCSV.New_CompanyArea_Country, "商务地址 国家/地区");
                Outlook_CN.Add(ContactItemMappedCSV.New_CompanyArea_Province, "商务地址 省/市/自治区");
                Outlook_CN.Add(ContactItemMappedCSV.New_CompanyArea_City, "商务地址 市/县");
                Outlook_CN.Add(ContactItemMappedCSV.CompanyAddress, "商务地址 街道");
                Outlook_CN.Add(ContactItemMappedCSV.CompanyPostcode, "商务地址 邮政编码");
                Outlook_CN.Add(ContactItemMappedCSV.CompanyWebAddress, "");
                Outlook_CN.Add(ContactItemMappedCSV.Remark, "附注");
            }

            if (OutlookExpress_CN == null || OutlookExpress_CN.Count <= 0)
            {
                // In this layout Lastname, Birthday and Gender have empty names, so the whole name
                // comes from the column mapped to Firstname.
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_DisplayName_Lastname, "");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_DisplayName_Firstname, "姓名");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Nickname, "昵称");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Birthday, "");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Gender, "");
                OutlookExpress_CN.Add(ContactItemMappedCSV.PersonEmail, "电子邮件地址");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Mobile, "移动电话");
                OutlookExpress_CN.Add(ContactItemMappedCSV.HomeTel, "住宅电话");
                OutlookExpress_CN.Add(ContactItemMappedCSV.HomeFax, "住宅传真");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_PersonArea_Country, "住宅所在国家/地区");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_PersonArea_Province, "住宅所在省/自治区");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_PersonArea_City, "住宅所在城市");
                OutlookExpress_CN.Add(ContactItemMappedCSV.PersonAddress, "住宅所在街道");
                OutlookExpress_CN.Add(ContactItemMappedCSV.PersonPostcode, "住宅所在地的邮政编码");
                OutlookExpress_CN.Add(ContactItemMappedCSV.PersonWebAddress, "个人网页");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Title, "职务");
                OutlookExpress_CN.Add(ContactItemMappedCSV.CompanyName, "公司");
                OutlookExpress_CN.Add(ContactItemMappedCSV.WorkTel, "业务电话");
                OutlookExpress_CN.Add(ContactItemMappedCSV.CompanyFax, "业务传真");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_CompanyArea_Country, "公司所在国家/地区");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_CompanyArea_Province, "公司所在省/自治区");
                OutlookExpress_CN.Add(ContactItemMappedCSV.New_CompanyArea_City, "公司所在城市");
                OutlookExpress_CN.Add(ContactItemMappedCSV.CompanyAddress, "公司所在街道");
                OutlookExpress_CN.Add(ContactItemMappedCSV.CompanyPostcode, "公司所在地的邮政编码");
                OutlookExpress_CN.Add(ContactItemMappedCSV.CompanyWebAddress, "业务网页");
                OutlookExpress_CN.Add(ContactItemMappedCSV.Remark, "附注");
            }

            if (SupportedCSVList == null || SupportedCSVList.Count <= 0)
            {
                // Adding another layout here also makes import recognise its headers, because the
                // column lookup loops over this registry.
                SupportedCSVList.Add(CSVTypes.Outlook_CN, Outlook_CN);
                SupportedCSVList.Add(CSVTypes.OutlookExpress_CN, OutlookExpress_CN);
            }
        }


        /// <summary>
        /// 导入CSV格式的文件
        /// </summary>
        /// <param name="inStream"></param>
        /// <returns></returns>
        public static Contact[] ImportFromCSV(Stream inStream)
        {
            // An empty stream yields an empty array without reading. Reading Length needs a stream
            // that supports seeking; other streams throw NotSupportedException here.
            if (inStream.Length <= 0)
                return new Contact[0];

            // Decodes with Encoding.Default, the same encoding ExprotToCSV writes with, so a file
            // exported here reads back with the same characters on the same machine.
            StreamReader sr = new StreamReader(inStream, Encoding.Default);

            string fieldNames = sr.ReadLine();//获取第一行FieldNames信息
            // All double quotes are removed from the header line, which is then split plainly on
            // the separators. A header name must therefore not itself contain a comma or tab.
            fieldNames = fieldNames.Replace("\"", "");

            //获取所有的记录信息
            System.Collections.ArrayList fieldValues = new System.Collections.ArrayList();
            string curValue;
            //遍历读取所有的记录
            while ((curValue = sr.ReadLine()) != null)
            {
                string nextLine;
                // A record continues while it holds an odd number of quote characters, which is
                // when Split('"') gives an even count of parts. For 'a,"b' Split gives 2 parts, so
                // the next line is appended after a CRLF. '"x""y"' has 4 quotes and 5 parts, so it
                // is complete. This keeps quoted values that contain line breaks in one record; at
                // end of input an open record is kept as it is.
                while (curValue.Split('"').Length % 2 == 0 && (nextLine = sr.ReadLine()) != null)
                    curValue += "\r\n" + nextLine;
                // Each element is one whole record, possibly spanning several physical lines.
                fieldValues.Add(curValue);
            }

            //如果与CSV格式不符合规则，那么返回一个空的集合
            if (fieldNames == null || fieldValues.Count <= 0)
                return new Contact[0];

            // Header position i names column i of every row. Rows are not checked against the
            // header count; PopulateContactItemFromArray returns an empty string for columns
            // missing at the end of a short row.
            string[] names = fieldNames.Split(separators);
            ArrayList contacts = new ArrayList();

            //一次提取每一行的所有数据，根据FieldNames所定义来生成一个Contact对象并添加到列表中
            for (int i = 0; i < fieldValues.Count; i++)
            {
                string[] row = SplitCSVLine((string)fieldValues[i]);
                // Every record becomes a Contact even when no header matched, in which case it
                // keeps only Contact's default values.
                Contact c = PopulateContactFromArray(names, row);
                contacts.Add(c);
            }

            //生成一个数组并返回
            Contact[] ct = new Contact[contacts.Count];
            // CopyTo fills the typed array in record order, so result index i matches record i of
            // the file.
            contacts.CopyTo(ct);
            return ct;
        }

        /// <summary>
        /// 导出Contact集合为CSV文件
        /// </summary>
        /// <param name="outStream"></param>
        /// <returns></returns>
        public static void ExprotToCSV(Stream outStream, Contact[] contacts, CSVTypes csvType)
        {
            // The whole file is assembled in memory before anything is written to outStream.
            StringBuilder sb = new StringBuilder();

            // Throws KeyNotFoundException for a CSVTypes value the static constructor did not
            // register.
            Dictionary<ContactItemMappedCSV, string> itemMapping = SupportedCSVList[csvType];

            //生成Headers信息

            StringBuilder sbHeaders = new StringBuilder();
            // Header columns appear in a fixed item order, each only if the chosen table gives it
            // a name. The row loop below uses the same order and the same tests, which keeps every
            // value under its header. Country, province and Gender are never written.
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_DisplayName_Lastname]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.New_DisplayName_Lastname]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_DisplayName_Firstname]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.New_DisplayName_Firstname]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Nickname]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.Nickname]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Birthday]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.Birthday]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonEmail]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.PersonEmail]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Mobile]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.Mobile]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.HomeTel]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.HomeTel]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.HomeFax]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.HomeFax]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_PersonArea_City]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.New_PersonArea_City]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonAddress]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.PersonAddress]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonPostcode]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.PersonPostcode]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonWebAddress]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.PersonWebAddress]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Title]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.Title]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyName]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.CompanyName]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.WorkTel]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.WorkTel]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyFax]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.CompanyFax]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_CompanyArea_City]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.New_CompanyArea_City]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyAddress]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.CompanyAddress]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyPostcode]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.CompanyPostcode]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyWebAddress]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.CompanyWebAddress]).Append("\"").Append(",");
            if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Remark]))
                sbHeaders.Append("\"").Append(itemMapping[ContactItemMappedCSV.Remark]).Append("\"").Append(",");

            // Drops the comma after the last header. If every name in the table were empty, the
            // line would be just CRLF.
            if (sbHeaders.Length > 0)
                sbHeaders.Remove(sbHeaders.Length - 1, 1);

            sbHeaders.Append("\r\n");
            sb.Append(sbHeaders.ToString());

            // With an empty contacts array only the header line is written.
            for (int i = 0; i < contacts.Length; i++)
            {
                StringBuilder sbFields = new StringBuilder();
                // Where the layout has a Lastname column, it is always written as an empty quoted
                // value; the whole DisplayName goes under the Firstname column instead.
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_DisplayName_Lastname]))
                    sbFields.Append("\"").Append("").Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_DisplayName_Firstname]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].DisplayName)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Nickname]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].Nickname)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Birthday]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].Birthday)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonEmail]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].PersonEmail)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Mobile]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].Mobile)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.HomeTel]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].HomeTel)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.HomeFax]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].HomeFax)).Append("\"").Append(",");
                // Contact keeps one PersonArea string, which import built from country, province
                // and city together, so export writes all of it under the city header.
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_PersonArea_City]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].PersonArea)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonAddress]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].PersonAddress)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonPostcode]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].PersonPostcode)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.PersonWebAddress]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].PersonWebAddress)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Title]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].Title)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyName]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyName)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.WorkTel]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].WorkTel)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyFax]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyFax)).Append("\"").Append(",");
                // Same as PersonArea: the whole CompanyArea goes under the company city header.
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.New_CompanyArea_City]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyArea)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyAddress]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyAddress)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyPostcode]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyPostcode)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.CompanyWebAddress]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].CompanyWebAddress)).Append("\"").Append(",");
                if (!string.IsNullOrEmpty(itemMapping[ContactItemMappedCSV.Remark]))
                    sbFields.Append("\"").Append(EscapeCSV(contacts[i].Remark)).Append("\"").Append(",");

                // Removes the comma after the last field of the row before the CRLF is added.
                if (sbFields.Length > 0)
                    sbFields.Remove(sbFields.Length - 1, 1);

                if (i < contacts.Length)
                    sbFields.Append("\r\n");
                sb.Append(sbFields.ToString());
            }

            // The writer is flushed but not disposed, so its bytes reach outStream while outStream
            // itself stays open for the caller to position or close.
            StreamWriter sw = new StreamWriter(outStream, Encoding.Default);
            sw.Write(sb.ToString());
            sw.Flush();
        }

        private static string EscapeCSV(string value)
        {
            // Doubling each quote is the escape that SplitCSVLine undoes, so 'say "hi"' is written
            // as "say ""hi""" and reads back unchanged. Null passes through, and
            // StringBuilder.Append adds nothing for a null string, giving an empty quoted field.
            return value == null ? null : value.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Splits one record into fields. Separators inside quotes are kept as text, quote
        /// characters themselves are dropped, and a doubled quote inside a quoted section yields
        /// one literal quote. Tracing '"a ""b""",c': the first quote opens a quoted section, 'a '
        /// is kept, each "" adds one quote, the next quote closes the section, the comma ends the
        /// field 'a "b"', and 'c' becomes the last field.
        /// </summary>
        private static string[] SplitCSVLine(string line)
        {
            List<string> values = new List<string>();
            StringBuilder current = new StringBuilder();
            // Flips on every lone quote, so a separator only ends a field while this is false.
            bool inQuotes = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (ch == '"')
                {
                    // A pair counts as an escaped quote only inside a quoted section; i++ skips
                    // the second quote so it does not toggle the state back.
                    if (inQuotes && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        current.Append('"');
                        i++;
                    }
                    else
                        inQuotes = !inQuotes;
                }
                else if (!inQuotes && Array.IndexOf(separators, ch) >= 0)
                {
                    values.Add(current.ToString());
                    // Setting Length to 0 empties the builder for the next field and reuses it.
                    current.Length = 0;
                }
                else
                    current.Append(ch);
            }
            // The last field has no separator after it, so it is added after the loop. An empty
            // line therefore gives one empty field, and 'a,' gives 'a' and an empty field.
            values.Add(current.ToString());
            return values.ToArray();
        }



        /// <summary>
        /// 根据当前FieldNames表头和对应的数据序列，生成一个Contact对象
        /// </summary>
        /// <param name="fieldNames"></param>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        private static Contact PopulateContactFromArray(string[] fieldNames, string[] fieldValues)
        {
            // Each item is assigned only when its column is found with non-empty text, so absent
            // or blank columns leave Contact's defaults.
            Contact contact = new Contact();

            //DisplayName
            string lastName = PopulateContactItemFromArray(ContactItemMappedCSV.New_DisplayName_Lastname, fieldNames, fieldValues);
            string firstName = PopulateContactItemFromArray(ContactItemMappedCSV.New_DisplayName_Firstname, fieldNames, fieldValues);
            // DisplayName starts as "" in Contact, so the parts are joined with no space: a last
            // name "A" and a first name "B" give "AB". A file with neither column leaves it empty.
            if (!string.IsNullOrEmpty(lastName))
                contact.DisplayName += lastName;
            if (!string.IsNullOrEmpty(firstName))
                contact.DisplayName += firstName;

            //Nickname
            string nickName = PopulateContactItemFromArray(ContactItemMappedCSV.Nickname, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(nickName))
                contact.Nickname = nickName;

            //Birthday
            string birthday = PopulateContactItemFromArray(ContactItemMappedCSV.Birthday, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(birthday))
                contact.Birthday = birthday;

            //PersonEmail
            string personEmail = PopulateContactItemFromArray(ContactItemMappedCSV.PersonEmail, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personEmail))
                contact.PersonEmail = personEmail;

            //Mobile
            string mobile = PopulateContactItemFromArray(ContactItemMappedCSV.Mobile, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(mobile))
                contact.Mobile = mobile;

            //HomeTel
            string homeTel = PopulateContactItemFromArray(ContactItemMappedCSV.HomeTel, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(homeTel))
                contact.HomeTel = homeTel;

            //HomeFax
            string homeFax = PopulateContactItemFromArray(ContactItemMappedCSV.HomeFax, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(homeFax))
                contact.HomeFax = homeFax;

            //PersonArea
            string personCountry = PopulateContactItemFromArray(ContactItemMappedCSV.New_PersonArea_Country, fieldNames, fieldValues);
            // PersonArea is built by appending country, province and city in that order onto its
            // current value, so "X", "Y" and "Z" give "XYZ"; a missing part is simply left out.
            if (!string.IsNullOrEmpty(personCountry))
                contact.PersonArea += personCountry;
            string personProvince = PopulateContactItemFromArray(ContactItemMappedCSV.New_PersonArea_Province, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personProvince))
                contact.PersonArea += personProvince;
            string personCity = PopulateContactItemFromArray(ContactItemMappedCSV.New_PersonArea_City, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personCity))
                contact.PersonArea += personCity;

            //PersonAddress
            string personAddress = PopulateContactItemFromArray(ContactItemMappedCSV.PersonAddress, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personAddress))
                contact.PersonAddress = personAddress;

            //PersonPostcode
            string personPostcode = PopulateContactItemFromArray(ContactItemMappedCSV.PersonPostcode, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personPostcode))
                contact.PersonPostcode = personPostcode;

            //PersonWebAddress
            string personWebAddress = PopulateContactItemFromArray(ContactItemMappedCSV.PersonWebAddress, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(personWebAddress))
                contact.PersonWebAddress = personWebAddress;


            //Title
            string title = PopulateContactItemFromArray(ContactItemMappedCSV.Title, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(title))
                contact.Title = title;

            //CompanyName
            string company = PopulateContactItemFromArray(ContactItemMappedCSV.CompanyName, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(company))
                contact.CompanyName = company;

            //WorkTel
            string workTel = PopulateContactItemFromArray(ContactItemMappedCSV.WorkTel, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(workTel))
                contact.WorkTel = workTel;

            //CompanyFax
            string workFax = PopulateContactItemFromArray(ContactItemMappedCSV.CompanyFax, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(workFax))
                contact.CompanyFax = workFax;

            //CompanyArea
            string companyCountry = PopulateContactItemFromArray(ContactItemMappedCSV.New_CompanyArea_Country, fieldNames, fieldValues);
            // CompanyArea is assembled the same way from the company country, province and city
            // columns.
            if (!string.IsNullOrEmpty(companyCountry))
                contact.CompanyArea += companyCountry;
            string companyPrvince = PopulateContactItemFromArray(ContactItemMappedCSV.New_CompanyArea_Province, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(companyPrvince))
                contact.CompanyArea += companyPrvince;
            string companyCity = PopulateContactItemFromArray(ContactItemMappedCSV.New_CompanyArea_City, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(companyCity))
                contact.CompanyArea += companyCity;

            //CompanyAddress
            string companyAddress = PopulateContactItemFromArray(ContactItemMappedCSV.CompanyAddress, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(companyAddress))
                contact.CompanyAddress = companyAddress;

            //CompanyPostcode
            string companyPostCode = PopulateContactItemFromArray(ContactItemMappedCSV.CompanyPostcode, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(companyPostCode))
                contact.CompanyPostcode = companyPostCode;

            //CompanyWebAddress
            string companyWebAddress = PopulateContactItemFromArray(ContactItemMappedCSV.CompanyWebAddress, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(companyWebAddress))
                contact.CompanyWebAddress = companyWebAddress;

            //Remark
            string remark = PopulateContactItemFromArray(ContactItemMappedCSV.Remark, fieldNames, fieldValues);
            if (!string.IsNullOrEmpty(remark))
                contact.Remark = remark;

            // Items with no mapping in either table, such as Gender, are never set by import.
            return contact;
        }

        /// <summary>
        /// 根据当前FieldNames表头和对应的数据序列，判断并查找出的对应的列
        /// </summary>
        /// <param name="item"></param>
        /// <param name="fieldNames"></param>
        /// <param name="fieldValues"></param>
        /// <returns></returns>
        private static string PopulateContactItemFromArray(ContactItemMappedCSV item, string[] fieldNames, string[] fieldValues)
        {
            //遍历当前字段列
            for (int i = 0; i < fieldNames.Length; i++)
            {
                //遍历支持的CSV列表（Outlook Express/Outlook）
                foreach (KeyValuePair<CSVTypes,Dictionary<ContactItemMappedCSV,string>> kvp in SupportedCSVList)
                {
                    //对比当前支持的具体字段
                    if (fieldNames[i].Equals(kvp.Value[item] , StringComparison.CurrentCultureIgnoreCase))
                    {
                        // The first header, scanning left to right, that equals this item's name
                        // in any registered table (ignoring case under the current culture)
                        // selects the column. Empty table names are skipped here, so an empty
                        // header cell never matches an item a layout lacks. If the row is shorter
                        // than the header, string.Empty is returned for that column.
                        if(!string.IsNullOrEmpty(fieldNames[i]))
                        {
                            //返回FieldValues中对应的值
                            if (i < fieldValues.Length)
                                return fieldValues[i];
                            else
                                return string.Empty;
                        }
                    }
                }
            }

            // Null means no header matched; the caller then treats it like an empty value and
            // leaves the item unset.
            return null;
        }



    }
}
