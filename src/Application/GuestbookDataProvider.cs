/*
 * Defines the storage contract for guestbooks and their posts, and turns data reader rows into
 * Guestbook and GuestbookPost objects. Concrete providers implement the abstract reads and writes.
 * The two protected helpers give them one shared column-to-property mapping, which also hands each
 * row's serializer data to the object it builds.
 */
using System;
using System.Collections.Generic;
using System.Data;
namespace DalroNia.Application {
    /// <summary>
    /// 留言板数据提供者基类
    /// </summary>
    public abstract class GuestbookDataProvider {
        public abstract void CreateUpdateGuestbook(Guestbook guestbook, Common.DataProviderAction action);
        public abstract Guestbook GetGuestbook(int guestbookID);
        public abstract void CreateGuestbookPost(GuestbookPost post);
        public abstract void UpdatePostApprovalStatus(List<int> postIDs, bool isApproved);
        public abstract void UpdatePostAuditingStatus(List<int> postIDs, Common.AuditingStatuses auditingStatus);
        public abstract void DeleteGuestbookPost(int postID);
        public abstract void DeleteGuestbookPost(List<int> postIDs);
        public abstract int BatchDeleteGuestbookPosts(int beforeDays);
        public abstract GuestbookPost GetGuestbookPost(int postID);
        public abstract Common.PagingDataSet<GuestbookPost> GetGuestbookPosts(GuestbookPostQuery query);

        /// <summary>
        /// Reads only the current row, so the caller must already have advanced the reader. Every
        /// column other than MostRecentPostDate is converted directly, so a null in any of them
        /// makes Convert throw.
        /// </summary>
        protected static Guestbook PopulateGuestbookFromIDataReader(IDataReader dr) {
            var guestbook = new Guestbook();
            guestbook.GuestbookID = Convert.ToInt32(dr["GuestbookID"]);
            guestbook.IsActive = Convert.ToBoolean(dr["IsActive"]);
            guestbook.EnableAnonymousPosting = Convert.ToBoolean(dr["EnableAnonymousPosting"]);
            guestbook.PostCount = Convert.ToInt32(dr["PostCount"]);
            // A null MostRecentPostDate is skipped, leaving the property at its default value.
            if(dr["MostRecentPostDate"] != DBNull.Value)
                guestbook.MostRecentPostDate = Convert.ToDateTime(dr["MostRecentPostDate"]);

            guestbook.SetSerializerData(Common.CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return guestbook;
        }
        /// <summary>
        /// Follows the guestbook mapper's pattern. UserID, Body and AuditingStatus may be null and
        /// are then left at their defaults. Author, Subject, ParentIDList and UserHostAddress go
        /// through Convert.ToString, which turns a null column into an empty string.
        /// </summary>
        protected static GuestbookPost PopulateGuestbookPostFromIDataReader(IDataReader dr) {
            var post = new GuestbookPost();

            post.PostID = Convert.ToInt32(dr["PostID"]);
            post.ParentID = Convert.ToInt32(dr["ParentID"]);
            post.Depth = Convert.ToInt32(dr["Depth"]);
            post.ChildCount = Convert.ToInt32(dr["ChildCount"]);
            post.ParentIDList = Convert.ToString(dr["ParentIDList"]);
            post.GuestbookID = Convert.ToInt32(dr["GuestbookID"]);
            if(dr["UserID"] != DBNull.Value)
                post.UserID = Convert.ToInt32(dr["UserID"]);
            post.Author = Convert.ToString(dr["Author"]);
            post.Subject = Convert.ToString(dr["Subject"]);
            if(dr["Body"] != DBNull.Value)
                post.Body = Convert.ToString(dr["Body"]);
            post.IsApproved = Convert.ToBoolean(dr["IsApproved"]);
            if(dr["AuditingStatus"] != DBNull.Value)
                post.AuditingStatus = (Common.AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            post.UserHostAddress = Convert.ToString(dr["UserHostAddress"]);
            post.PostDate = Convert.ToDateTime(dr["PostDate"]);

            post.SetSerializerData(Common.CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return post;
        }
    }
}
