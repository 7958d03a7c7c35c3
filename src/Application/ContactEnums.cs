/*
 * Enums for importing and listing contacts: CSV source formats, the contact fields a CSV column
 * can map to, how a contact was created, list sort keys, and how repeated contacts are handled
 * during import.
 */
namespace DalroNia.Application
{
    public enum CSVTypes
    {
        Outlook_CN = 11,         
        OutlookExpress_CN = 21
    }

    /// <summary>
    /// Values are grouped by range: 11-15 name and personal data, 21 email, 31-33 personal phones,
    /// 41-45 personal address, 51 web; the same layout shifted by 100 covers company fields, and
    /// 211 is the remark.
    /// </summary>
    public enum ContactItemMappedCSV
    {
        New_DisplayName_Lastname = 11,
        New_DisplayName_Firstname = 12,
        Nickname = 13,
        Birthday = 14,
        Gender = 15,

        PersonEmail = 21,

        Mobile = 31,
        HomeTel = 32,
        HomeFax = 33,

        New_PersonArea_Country = 41,
        New_PersonArea_Province = 42,
        New_PersonArea_City = 43,
        PersonAddress = 44,
        PersonPostcode = 45,
        PersonWebAddress = 51,

        Title = 111,
        CompanyName = 112,

        WorkTel = 121,
        CompanyFax = 122,

        New_CompanyArea_Country = 131,
        New_CompanyArea_Province = 132,
        New_CompanyArea_City = 133,
        CompanyAddress = 134,
        CompanyPostcode = 135,
        CompanyWebAddress = 141,
        Remark = 211        
    }

    public enum ContactSources
    {                
        SingleCreate = 0,
        ImportFromVCard = 1,
        ImportFromCSV = 2
    }

    public enum ContactsSortBy
    {
        DisplayName = 11,
        DateCreated = 21
    }

    /// <summary>
    /// Numbering starts at 1, so default(ProcessTypeForContactRepeated), which is 0, is not a named
    /// member.
    /// </summary>
    public enum ProcessTypeForContactRepeated
    {
        AllowRepeat = 1,
        NoImportRepeat = 2,
        UpdateRepeat = 3
    }
}
