/*
 * Club module that, when a club is about to be deleted, removes the forum section group mapped to
 * that club together with every section returned for that group. Init subscribes to
 * BeforeClubChange, and the handler acts only when the event state is Delete.
 */
using System.Collections.Generic;
using DalroNia.Utils;
using System.Xml.Linq;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Common.Modules;
using DalroNia.Forum;
using DalroNia.Club;

namespace DalroNia.Forum.Modules
{
    public class DisposeForumForDeleteClub : IClubModule
    {
        #region IClubModule成员

        public void Init(ClubEventManager em, XElement xElement)
        {
            em.BeforeClubChange+=new ClubEventHandler(em_BeforeClubChange);
        }

        void em_BeforeClubChange(DalroNia.Club.Club club, GlobalEventArgs e)
        {
            if(e.State== ObjectState.Delete)
            {
                // The club ID is mapped to a forum group ID through the club domain's
                // owner-to-group dictionary.
                ForumSectionGroup group=ForumSectionGroups.GetGroup(OwnerID2GroupIDDictionary.Instance(PresentAreaIDs.Instance().ClubDomain()).GetGroupID(club.ClubID),true);
                if(group!=null)
                {
                    System.Collections.Generic.IList<ForumSection> sections = ForumSections.GetIndentedSectionsOfGroup(group.GroupID, null);
                    if(sections!=null)
                    {
                        foreach(ForumSection section in sections)
                        {
                            // Sections are deleted one at a time before the group itself is
                            // removed.
                            ForumSections.Delete(section);
                        }
                    }
                    ForumSectionGroups.DeleteGroup(group);
                }
            }
        }

        #endregion
    }
}
