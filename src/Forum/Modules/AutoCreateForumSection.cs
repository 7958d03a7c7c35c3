/*
 * Adds a forum section named "默认版块" to each newly created club whose forum group option is None,
 * by listening for club change events.
 */
using System.Xml.Linq;
using DalroNia.Club;
namespace DalroNia.Forum.Modules
{
    /// <summary>
    /// Module名称：AutoCreateForumSection
    /// 模块作用：当创建圈子后自动创建圈子版块。
    /// </summary>
    public class AutoCreateForumSection : IClubModule
    {
        public void Init(ClubEventManager em, XElement node)
        {
            // Clubs created before Init runs get no default section, because the handler only sees
            // later events.
            em.AfterClubChange += new ClubEventHandler(em_AfterClubChange);
        }
        void em_AfterClubChange(DalroNia.Club.Club club, DalroNia.Common.GlobalEventArgs e)
        {
            // Updates to existing clubs and clubs with any other forum group option are skipped.
            if (
                club.ForumGroupOption == DalroNia.Club.ForumGroupOptions.None
                && e.State == DalroNia.Common.ObjectState.Create)
            {
                ForumSection s = new ForumSection();
                s.ClubID = club.ClubID;
                s.SectionName = "默认版块";
                ForumSections.Create(s, null);
            }
        }
    }
}
