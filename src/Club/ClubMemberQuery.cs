/*
 * Carries the filters, sorting and paging for a club member lookup and builds a cache key from
 * them. Status defaults to IsApproved, so only approved members match unless it is set to null.
 * ClubID and UserID start at -1.
 */
using DalroNia.Common;

namespace DalroNia.Club
{
    public class ClubMemberQuery
    {
        public int ClubID = -1;

        public int UserID = -1;
        public ClubMemberStatuses? Status = ClubMemberStatuses.IsApproved;
        public ClubMemberRoles? MemberRole = null;

        public ClubMembersSortBy SortBy = ClubMembersSortBy.LastVisitTime;
        public SortOrder SortOrder = SortOrder.Descending;

        public int PageIndex
        {
            get
            {
                // The getter writes 1 back into the field, so a read also corrects the stored
                // value.
                if (pageIndex < 1)
                    pageIndex = 1;
                return pageIndex;
            }
            set { pageIndex = value; }
        }

        private int pageIndex = 1;
        public int PageSize = 20;
        public bool EnablePaging = true;
        public int MaxRecords = -1;

        public string CacheKey
        {
            get
            {
                string Status = string.Empty;
                if (this.Status.HasValue)
                {
                    Status = this.Status.Value.ToString();
                }
                string MemberRole = string.Empty;
                if (this.MemberRole.HasValue)
                {
                    MemberRole = this.MemberRole.Value.ToString();
                }
                // Every key starts with the fixed "ClubMembers::". A null Status gives the segment
                // "Status:-".
                return string.Format("ClubMembers::ClubID:{0}-Status:{1}-MemberRole:{2}-UserID:{3}-SB:{4}-SO:{5}-PI:{6}-PS:{7}-EnablePaging:{8}-MaxRecords:{9}", ClubID, Status, MemberRole, UserID, (int)this.SortBy, (int)this.SortOrder, PageIndex, PageSize, EnablePaging, MaxRecords);
            }
        }
    }
}
