/*
 * Field names for the member index. These are const, so their values are compiled into every
 * caller, and a change needs all users rebuilt. Each value equals its member name, and indexing
 * and searching must use the same strings for a field to match.
 */
namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 会员（个人用户）索引中的字段名
    /// </summary>
    public static class PersonUserIndexFields
    {
        public const string UserID = "UserID";
        public const string UserName = "UserName";
        public const string CommonName = "CommonName";
        public const string NickName = "NickName";
        public const string Gender = "Gender";
        public const string Birthday = "Birthday";
        /// <summary>
        /// BirthdayYear is a separate field from Birthday. A query on one does not match values
        /// held in the other.
        /// </summary>
        public const string BirthdayYear = "BirthdayYear";
        public const string NowAreaID = "NowAreaID";
        public const string HomeAreaID = "HomeAreaID";
        public const string Degree = "Degree";
        public const string School = "School";
        public const string Interest = "Interest";
        public const string Expertise = "Expertise";
        public const string Title = "Title";
        public const string TitleLevel = "TitleLevel";
        public const string JobSort = "JobSort";
        public const string CompanyName = "CompanyName";
        /// <summary>
        /// CompanyName1 to CompanyName3 are field names distinct from CompanyName. A term in one is
        /// not found by a query on another.
        /// </summary>
        public const string CompanyName1 = "CompanyName1";
        public const string CompanyName2 = "CompanyName2";
        public const string CompanyName3 = "CompanyName3";
        public const string CompanyTrade = "CompanyTrade";
        public const string MsnIM = "MsnIM";
        public const string YahooIM = "YahooIM";
        public const string QQIM = "QQIM";
        public const string SkypeIM = "SkypeIM";
        public const string Mobile = "Mobile";
        public const string PublicEmail = "PublicEmail";
        public const string Stature = "Stature";
        public const string Weight = "Weight";
        public const string Shape = "Shape";
        public const string Blood = "Blood";
        public const string Marriage = "Marriage";
        public const string HasAvatar = "HasAvatar";
        /// <summary>
        /// IndexedDate is the field a recency filter such as UpdateDateScope would have to query.
        /// </summary>
        public const string IndexedDate = "IndexedDate";
        public const string ProfileEnableSearch = "ProfileEnableSearch";
        public const string ProfileIntegrity = "ProfileIntegrity";
    }
}
