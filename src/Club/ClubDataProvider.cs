/*
 * Abstract data access for clubs, members, club activities and per-application club settings. The
 * static constructor creates one concrete subclass, named in the config under the ClubDataProvider
 * key, and Instance() serves it. Business classes such as Clubs, ClubMembers and ClubActivities
 * call through Instance(). The protected Populate helpers turn one data reader row into an entity
 * by column name, so subclasses share the same mapping.
 */
using System;
using System.Collections.Generic;
using System.Data;

using DalroNia.Common;
using DalroNia.Configuration;

namespace DalroNia.Club
{
    /// <summary>
    /// 群组数据提供者
    /// </summary>
    public abstract class ClubDataProvider
    {
        /// <summary>
        /// Key looked up in PRIBENIXConfig's Providers collection to find the concrete provider
        /// type.
        /// </summary>
        public static readonly string ClubDataProviderName = "ClubDataProvider";

        private static ClubDataProvider _defaultInstance = null;

        static ClubDataProvider()
        {
            // The 'as' cast yields null if the configured type is not a ClubDataProvider, and
            // Instance() then returns null.
            _defaultInstance = DataProviders.CreateInstance(PRIBENIXConfig.Instance().Providers[ClubDataProviderName]) as ClubDataProvider;
        }

        /// <summary>
        /// Returns the instance built by the static constructor; no lazy creation or locking is
        /// needed because the runtime runs a static constructor once.
        /// </summary>
        public static ClubDataProvider Instance()
        {
            return _defaultInstance;
        }

        #region 群组

        public abstract Club GetClub(int clubID);

        public abstract Club GetClub(string domainName);

        public abstract PagingDataSet<Club> GetClubs(ClubQuery query);

        /// <summary>
        /// 记录一次访问：群组的访问次数加一，访问者是成员时更新其最后访问时间
        /// </summary>
        public abstract void CreateClubVisit(int clubID, int visitorUserID);

        #endregion

        #region 成员

        public abstract ClubMember GetMember(int clubID, int userID);

        public abstract PagingDataSet<ClubMember> GetMembers(int clubID, ClubMemberStatuses? status, ClubMemberRoles? memberRole, int pageSize, int pageIndex);

        #endregion

        #region 群组动态

        /// <summary>
        /// 创建群组动态，返回新动态的ID
        /// </summary>
        public abstract int CreateClubActivity(ClubActivity activity);

        /// <summary>
        /// 把群组动态发给各接收者
        /// </summary>
        public abstract void SendClubActivityToMembers(int activityID, int applicationID, List<int> receiverUserIDs);

        #endregion

        #region 群组的应用设置

        public abstract void UpdateClubApplicationSettingss(List<ClubApplicationSettings> clubApplicationSettings);

        public abstract Dictionary<int, ClubApplicationSettings> GetClubApplicationSettingss(int clubID);

        #endregion

        #region Populate

        /// <summary>
        /// Reads columns by name; integer columns are cast to the AuditingStatuses and
        /// ForumGroupOptions enums, and the row's serialized extra data is applied through
        /// SetSerializerData so the extended attributes come back with the club.
        /// </summary>
        protected static Club PopulateClubFromIDataReader(IDataReader dr)
        {
            Club club = new Club();
            club.ClubID = Convert.ToInt32(dr["ClubID"]);
            club.ClubName = Convert.ToString(dr["ClubName"]);
            club.DomainName = Convert.ToString(dr["DomainName"]);
            club.OwnerUserID = Convert.ToInt32(dr["OwnerUserID"]);
            club.IsPublic = Convert.ToBoolean(dr["IsPublic"]);
            club.IsEnabled = Convert.ToBoolean(dr["IsEnabled"]);
            club.AuditingStatus = (AuditingStatuses)Convert.ToInt32(dr["AuditingStatus"]);
            club.ForumGroupOption = (ForumGroupOptions)Convert.ToInt32(dr["ForumGroupOption"]);
            club.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            club.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(dr));
            return club;
        }

        /// <summary>
        /// Maps one member row; MemberRole and Status are stored as integers and cast straight to
        /// their enums, so an unknown number becomes an undefined enum value rather than an error.
        /// </summary>
        protected static ClubMember PopulateClubMemberFromIDataReader(IDataReader dr)
        {
            ClubMember member = new ClubMember();
            member.ClubID = Convert.ToInt32(dr["ClubID"]);
            member.UserID = Convert.ToInt32(dr["UserID"]);
            member.MemberRole = (ClubMemberRoles)Convert.ToInt32(dr["MemberRole"]);
            member.Status = (ClubMemberStatuses)Convert.ToInt32(dr["Status"]);
            member.LastVisitTime = Convert.ToDateTime(dr["LastVisitTime"]);
            return member;
        }

        /// <summary>
        /// Maps one row holding a club's settings for a single application.
        /// </summary>
        protected static ClubApplicationSettings PopulateClubApplicationSettingsFromIDataReader(IDataReader dr)
        {
            ClubApplicationSettings settings = new ClubApplicationSettings();
            settings.ClubID = Convert.ToInt32(dr["ClubID"]);
            settings.ApplicationID = Convert.ToInt32(dr["ApplicationID"]);
            settings.DisplayInClubDomain = Convert.ToBoolean(dr["DisplayInClubDomain"]);
            settings.DisplayNameInClubDomain = Convert.ToString(dr["DisplayNameInClubDomain"]);
            settings.ItemCount = Convert.ToInt32(dr["ItemCount"]);
            return settings;
        }

        #endregion
    }
}
