/*
 * Holds one address-book contact. Identity, name, gender, e-mail, phone, instant-messaging, job,
 * source and creation values live in private fields with empty-string or fixed defaults. Nickname,
 * birthday, fax, address, web and remark values instead go through the inherited
 * extended-attribute store under string keys. CSVHelper fills and reads both kinds through the
 * same public properties, so callers need not know where a value is kept.
 */
using System;

using DalroNia.Common;

namespace DalroNia.Application
{
    /// <summary>
    /// Inherits GetString and SetExtendedAttribute from ExtendedAttributes; the properties in the
    /// Others Attributes region are backed by them.
    /// </summary>
    public class Contact : ExtendedAttributes
    {
        /// <summary>
        /// Leaves ContactID at 0 and DateCreated at DateTime.MinValue.
        /// </summary>
        public Contact()
        {
        }

        /// <summary>
        /// Sets only the identifier; every other member keeps its default.
        /// </summary>
        public Contact(int contactID)
        {
            this.contactID = contactID;
        }

        #region Variables

        private int contactID;

        /// <summary>
        /// 联系人的会员编号
        /// </summary>
        private int userID;

        /// <summary>
        /// 联系人的呢称
        /// </summary>
        private string displayName = "";

        /// <summary>
        /// 联系人的性别
        /// </summary>
        private Genders gender = Genders.Unknow;

        /// <summary>
        /// 联系人的Email
        /// </summary>
        private string personEmail = "";

        /// <summary>
        /// 手机号码
        /// </summary>
        private string mobile = "";

        /// <summary>
        /// 家庭电话
        /// </summary>
        private string homeTel = "";

        /// <summary>
        /// MSN
        /// </summary>
        private string msnIM = "";

        /// <summary>
        /// The instant-messaging handles default to empty strings like the other field-backed text
        /// values. The CSV import and export code does not read or write them.
        /// </summary>
        private string yahooIM = "";

        private string qqIM = "";

        private string skypeIM = "";

        /// <summary>
        /// 联系人所在单位的职务
        /// </summary>
        private string title = "";

        /// <summary>
        /// 联系人所在单位的单位名称
        /// </summary>
        private string companyName = "";

        /// <summary>
        /// 单位的电话 
        /// </summary>
        private string workTel = "";

        /// <summary>
        /// 联系人来源
        /// </summary>
        private ContactSources source = ContactSources.SingleCreate;

        /// <summary>
        /// Neither constructor sets this, so it stays DateTime.MinValue until it is assigned.
        /// </summary>
        private DateTime dateCreated;

        #endregion

        #region Property

        /// <summary>
        /// 联系人编号
        /// </summary>
        public int ContactID
        {
            get { return contactID; }
            set { contactID = value; }
        }

        /// <summary>
        /// 会员编号
        /// </summary>
        public int UserID
        {
            get { return userID; }
            set { userID = value; }
        }

        /// <summary>
        /// 联系人的呢称
        /// </summary>
        public string DisplayName
        {
            // Starts as "" rather than null, which lets CSVHelper append name parts with += and
            // get just the parts.
            get { return displayName; }
            set { displayName = value; }
        }

        /// <summary>
        /// 联系人的性别
        /// </summary>
        public Genders Gender
        {
            // Starts as Genders.Unknow; CSV import and export neither set nor write it.
            get { return gender; }
            set { gender = value; }
        }

        /// <summary>
        /// 联系人的Email
        /// </summary>
        public string PersonEmail
        {
            get { return personEmail; }
            set { personEmail = value; }
        }

        /// <summary>
        /// 手机号码
        /// </summary>
        public string Mobile
        {
            get { return mobile; }
            set { mobile = value; }
        }

        /// <summary>
        /// 家庭电话
        /// </summary>
        public string HomeTel
        {
            get { return homeTel; }
            set { homeTel = value; }
        }

        /// <summary>
        /// MsnIM
        /// </summary>
        public string MsnIM
        {
            get { return msnIM; }
            set { msnIM = value; }
        }

        public string YahooIM
        {
            get { return yahooIM; }
            set { yahooIM = value; }
        }

        public string QQIM
        {
            get { return qqIM; }
            set { qqIM = value; }
        }

        public string SkypeIM
        {
            get { return skypeIM; }
            set { skypeIM = value; }
        }

        /// <summary>
        /// 联系人所在单位的职务
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// 联系人所在单位的单位名称
        /// </summary>
        public string CompanyName
        {
            get { return companyName; }
            set { companyName = value; }
        }

        /// <summary>
        /// 单位的电话
        /// </summary>
        public string WorkTel
        {
            get { return workTel; }
            set { workTel = value; }
        }

        public ContactSources Source
        {
            // Defaults to ContactSources.SingleCreate; CSV import leaves it unchanged.
            get { return source; }
            set { source = value; }
        }

        /// <summary>
        /// 创建日期
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set { dateCreated = value; }
        }

        #endregion


        #region Others Attributes

        /// <summary>
        /// 昵称
        /// </summary>
        public string Nickname
        {
            // The getter and setter must use the same key string; here both use "NickName" with a
            // capital N, which differs from the property's spelling.
            get { return GetString("NickName", string.Empty); }
            set { this.SetExtendedAttribute("NickName", value); }
        }

        public string Birthday
        {
            // Passes string.Empty as the fallback to GetString for when no Birthday attribute has
            // been set.
            get { return GetString("Birthday", string.Empty); }
            set { this.SetExtendedAttribute("Birthday", value); }
        }

        /// <summary>
        /// 家庭传真
        /// </summary>
        public string HomeFax
        {
            get { return GetString("HomeFax", string.Empty); }
            set { this.SetExtendedAttribute("HomeFax", value); }
        }

        /// <summary>
        /// 通讯地址  省/市/自治区
        /// </summary>
        public string PersonArea
        {
            // Holds the single string that CSV import built from the country, province and city
            // columns; export writes it back under one city header.
            get { return GetString("PersonArea", string.Empty); }
            set { this.SetExtendedAttribute("PersonArea", value); }
        }

        /// <summary>
        /// 通讯地址 街道
        /// </summary>
        public string PersonAddress
        {
            get { return GetString("PersonAddress", string.Empty); }
            set { this.SetExtendedAttribute("PersonAddress", value); }
        }

        /// <summary>
        /// 通讯地址 邮政编码
        /// </summary>
        public string PersonPostcode
        {
            get { return GetString("PersonPostcode", string.Empty); }
            set { this.SetExtendedAttribute("PersonPostcode", value); }
        }

        /// <summary>
        /// 个人网页
        /// </summary>
        public string PersonWebAddress
        {
            get { return GetString("PersonWebAddress", string.Empty); }
            set { this.SetExtendedAttribute("PersonWebAddress", value); }
        }

        /// <summary>
        /// 单位的地址   省/市/自治区
        /// </summary>
        public string CompanyArea
        {
            // Filled the same way as PersonArea, from the company-side country, province and city
            // columns.
            get { return GetString("CompanyArea", string.Empty); }
            set { this.SetExtendedAttribute("CompanyArea", value); }
        }

        /// <summary>
        /// 单位的传真
        /// </summary>
        public string CompanyFax
        {
            get { return GetString("CompanyFax", string.Empty); }
            set { this.SetExtendedAttribute("CompanyFax", value); }
        }

        /// <summary>
        /// 单位的地址   街道
        /// </summary>
        public string CompanyAddress
        {
            get { return GetString("CompanyAddress", string.Empty); }
            set { this.SetExtendedAttribute("CompanyAddress", value); }
        }

        /// <summary>
        /// 单位地址  邮政编码
        /// </summary>
        public string CompanyPostcode
        {
            get { return GetString("CompanyPostcode", string.Empty); }
            set { this.SetExtendedAttribute("CompanyPostcode", value); }
        }

        /// <summary>
        /// 单位的网页
        /// </summary>
        public string CompanyWebAddress
        {
            get { return GetString("CompanyWebAddress", string.Empty); }
            set { this.SetExtendedAttribute("CompanyWebAddress", value); }
        }

        /// <summary>
        /// 备注
        /// </summary>
        public string Remark
        {
            // Values are found only by key, so changing a key string here would stop values
            // already stored under the old key from being read.
            get { return GetString("Remark", string.Empty); }
            set { this.SetExtendedAttribute("Remark", value); }
        }

        #endregion
    }
}
