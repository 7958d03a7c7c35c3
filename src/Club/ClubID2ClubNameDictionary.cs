/*
 * Maps a club ID to its domain name through the cached Clubs lookup; an ID of zero or below also
 * yields an empty string.
 */
namespace DalroNia.Club
{
    /// <summary>
    /// 圈子ID到圈子域名的对照
    /// </summary>
    public static class ClubID2ClubNameDictionary
    {
        /// <summary>
        /// 获取圈子的域名，圈子不存在时返回空字符串
        /// </summary>
        public static string GetClubDomainName(int clubID)
        {
            Club club = Clubs.GetClub(clubID, true);
            return club == null ? string.Empty : club.DomainName;
        }
    }
}
