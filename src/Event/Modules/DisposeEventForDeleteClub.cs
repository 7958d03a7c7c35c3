/*
 * Deletes a club's events when that club is being deleted. It hooks BeforeClubChange so the events
 * are removed while the club record still exists. The event IDs come from a single query to the
 * event data provider, and each is deleted through EventThreads.DeleteEvent. Other club states are
 * ignored.
 */
using DalroNia.Common;
using System.Xml.Linq;
using DalroNia.Club;

namespace DalroNia.Event.Modules
{
    /// <summary>
    /// 删除圈子时处理活动
    /// </summary>
    public class DisposeEventForDeleteClub : IClubModule
    {
        #region IClubModule 成员

        public void Init(DalroNia.Club.ClubEventManager em, System.Xml.Linq.XElement xElement)
        {
            em.BeforeClubChange += new DalroNia.Club.ClubEventHandler(em_BeforeClubChange);
        }

        void em_BeforeClubChange(DalroNia.Club.Club club, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Delete)//如果是删除了圈子
            {
                //获取与圈子相关的活动
                BlockPagingID blockPagingID = EventDataProvider.Instance().GetEventThreadIDsForClub(
                        club.ClubID, null, null, 5000, 5000, 1);
                // A null result from the provider means nothing is deleted.
                if (blockPagingID != null)
                {
                    foreach (int eventID in blockPagingID.GetAll())
                    {
                        EventThreads.DeleteEvent(eventID);
                    }
                }
            }
        }

        #endregion
    }
}
