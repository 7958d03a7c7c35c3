/*
 * Defines the abstract data access for club application commend records. Subclasses implement
 * saving by action, deleting by ID, loading one record and loading a page chosen by a
 * ClubApplicationCommendQuery. The shared static helper maps a reader row to a
 * ClubApplicationCommend, so every subclass reads columns the same way.
 */
using System;
using System.Web;
using System.Data;

using DalroNia.Common;
using DalroNia.Utils;

namespace DalroNia.Club
{
    public abstract class ClubCommendDataProvider
    {
        #region ClassConstructor
        /// <summary>
        /// Being protected, it lets only subclasses create instances.
        /// </summary>
        protected ClubCommendDataProvider()
        { }
        #endregion

        #region IClubCommendDataProvider 成员

        /// <summary>
        /// The DataProviderAction passed in chooses which change is made to the entity.
        /// </summary>
        public abstract void OperateApplicationThreadToClub(ClubApplicationCommend entity, DataProviderAction action);

        public abstract void DeleteApplicationThreadToClub(int conmmendID);

        public abstract ClubApplicationCommend GetApplicationCommend(int commendID);

        public abstract PagingDataSet<ClubApplicationCommend> GetApplicationCommends(ClubApplicationCommendQuery query);

        #endregion

        #region PopulateClubApplicationCommend
        /// <summary>
        /// Reads the reader's current row, so the caller must already have moved onto a row. Each
        /// named column must exist. DBNull in an integer, date or boolean column makes Convert
        /// throw, while Convert.ToString returns an empty string.
        /// </summary>
        protected static ClubApplicationCommend PopulateClubApplicationCommend(IDataReader reader)
        {
            ClubApplicationCommend clubApplicationCommend = new ClubApplicationCommend();
            // An integer cast to an enum is not checked, so an undefined number is kept as it is.
            clubApplicationCommend.AuditingStatus = (AuditingStatuses)Convert.ToInt32(reader["AuditingStatus"]);
            clubApplicationCommend.Author = Convert.ToString(reader["Author"]);
            clubApplicationCommend.AuthorUserID = Convert.ToInt32(reader["AuthorUserID"]);
            clubApplicationCommend.ClubApplicationCommendStatus = (ClubApplicationCommendStatuses)Convert.ToInt32(reader["ClubApplicationCommendStatus"]);
            clubApplicationCommend.ClubID = Convert.ToInt32(reader["ClubID"]);
            clubApplicationCommend.CommendedDate = Convert.ToDateTime(reader["CommendedDate"]);
            clubApplicationCommend.Commender = Convert.ToString(reader["Commender"]);
            clubApplicationCommend.CommenderUserID = Convert.ToInt32(reader["CommenderUserID"]);
            clubApplicationCommend.CommendID = Convert.ToInt32(reader["CommendID"]);
            clubApplicationCommend.IsEssential = Convert.ToBoolean(reader["IsEssential"]);
            // Here SpecialOrder is read as a boolean, so any nonzero numeric value becomes true.
            clubApplicationCommend.SpecialOrder = Convert.ToBoolean(reader["SpecialOrder"]);
            clubApplicationCommend.Subject = Convert.ToString(reader["Subject"]);
            clubApplicationCommend.ThreadID = Convert.ToInt32(reader["ThreadID"]);

            // Assign Serializer Extended Attriubtes
            clubApplicationCommend.SetSerializerData(CommonDataProvider.PopulateSerializerDataFromIDataReader(reader));
            return clubApplicationCommend;
        }
        #endregion

    }
}
