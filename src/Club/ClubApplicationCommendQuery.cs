/*
 * Holds the filters, sorting and paging for a lookup of club application commend records, and
 * turns them into a cache key string. Subject is passed through StringUtils.StripSQLInjection when
 * it is set, and PageIndex reads back as 1 when the stored value is below 1. CacheKey joins every
 * setting behind the prefix, so two queries share a key only when all of these values match. A
 * filter left null becomes an empty segment.
 */
using System;

using DalroNia.Common;
using DalroNia.Framework;
using DalroNia.Utils;

namespace DalroNia.Club
{
    public class ClubApplicationCommendQuery
    {
        public int CommendID = 0;
        public int ClubID = 0;
        public int ThreadID = 0;
        public int CommenderUserID = 0;
        public int AuthorUserID = 0;
        private string subject = string.Empty;

        public ClubApplicationCommendStatuses? ClubApplicationCommendStatus = null;

        public AuditingStatuses? AuditingStatus = null;

        public int SpecialOrder = 0;

        public bool? IsEssential = null;

        public ClubApplicationCommendSortBy SortBy = ClubApplicationCommendSortBy.CommendedDate;

        public SortOrder SortOrder = SortOrder.Descending;

        public string Subject
        {
            get { return this.subject; }
            set { subject = StringUtils.StripSQLInjection(value); }
        }

        private int pageIndex = 1;
        public int PageIndex
        {
            // A stored 0 or -3 reads as 1, but the field itself keeps the value it was given.
            get { if (this.pageIndex < 1)return 1; else return this.pageIndex; }
            set { this.pageIndex = value; }
        }

        public int PageSize = 20;
        public bool EnablePaging = true;
        public int MaxRecords = -1;

        /// <summary>
        /// Because the property is virtual, a derived query type can override the prefix that
        /// starts each cache key.
        /// </summary>
        virtual public string CacheKeyPrefix
        {
            get { return this.cacheKeyPrefix; }
            set { this.cacheKeyPrefix = value; }
        }
        private string cacheKeyPrefix = "ClubApplicationCommends";


        public string CacheKey
        {
            get
            {
                string ccStatus = String.Empty;
                if (ClubApplicationCommendStatus.HasValue)
                {
                    ccStatus = ClubApplicationCommendStatus.Value.ToString();
                }

                string auditStatus = String.Empty;
                if (AuditingStatus.HasValue)
                {
                    auditStatus = AuditingStatus.Value.ToString();
                }

                // SpecialOrder always adds its number, even 0, and fills the segment labelled
                // IsTop.
                string ss = SpecialOrder.ToString();

                string isEssential = String.Empty;
                if (IsEssential.HasValue)
                {
                    isEssential = IsEssential.Value.ToString();
                }


                // Sort field and order go in as integers, while status filters go in by enum name.
                // A query with nothing but ClubID set to 5 starts
                // "ClubApplicationCommends::ClubID:5-".
                return string.Format("{0}::ClubID:{1}-SB:{2}-SO:{3}-PI:{4}-PS:{5}-IP:{6}-MR:{7}-ThreadID:{8}-CommenderUserID:{9}-AuthorUserID:{10}-Subject:{11}-ClubApplicationCommendStatus:{12}-AuditingStatus:{13}-IsTop:{14}-IsEssential:{15}-CommendID:{16}", CacheKeyPrefix, ClubID, (int)this.SortBy, (int)this.SortOrder, PageIndex, PageSize, EnablePaging, MaxRecords, ThreadID, CommenderUserID, AuthorUserID, Subject, ccStatus, auditStatus, ss, isEssential, CommendID);
            }
        }
    }
}
