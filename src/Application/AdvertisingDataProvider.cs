/*
 * Defines the abstract data access contract for advertising positions, advertisements and the
 * links between them, and hands out one shared implementation. The static constructor reads the
 * provider entry named by AdvertisingDataProviderName from PRIBENIXConfig, builds it through
 * DataProviders.CreateInstance and stores it, so Instance() only returns that stored object.
 * Concrete providers implement the abstract members and can turn result rows into objects with the
 * two protected populate helpers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using DalroNia.Configuration;
using DalroNia.Common;
using System.Data;

namespace DalroNia.Application
{
    /// <summary>
    /// Advertising Database Access Layer
    /// </summary>
    public abstract class AdvertisingDataProvider
    {
		/// <summary>
		/// Set once by the static constructor. It stays null if the configured type is not an
		/// AdvertisingDataProvider, because the as cast yields null instead of throwing.
		/// </summary>
		private static AdvertisingDataProvider _defaultInstance = null;
        public static readonly string AdvertisingDataProviderName = "AdvertisingDataProvider";

		/// <summary>
		/// Runs before the first use of the type. Any exception thrown while creating the provider
		/// surfaces as a TypeInitializationException at that first use.
		/// </summary>
		static AdvertisingDataProvider()
		{
			CreateDefaultEmailProvider();
		}

		public static AdvertisingDataProvider Instance()
		{
			return AdvertisingDataProvider._defaultInstance;
		}

		private static void CreateDefaultEmailProvider()
		{
            // Read the configuration specific information for the current Provider
            PRIBENIXConfig section = PRIBENIXConfig.Instance();
            Provider dataProvider = section.Providers[AdvertisingDataProviderName];

            _defaultInstance = DataProviders.CreateInstance(dataProvider) as AdvertisingDataProvider;
		}

        #region AdvertisingPosition

        public abstract void CreateUpdateAdvertisingPosition(AdvertisingPosition advertisingposition, DataProviderAction action);

        public abstract void DeleteAdvertisingPosition(string positionCode);

        public abstract AdvertisingPosition GetAdvertisingPosition(string positionCode);

        public abstract List<AdvertisingPosition> GetAdvertisingPositions(bool? allowSystem);

        public abstract List<AdvertisingPosition> GetAdvertisingPositions(AdvertisingOwnerTypes ownerType);

        #endregion

        #region Advertising

        public abstract void CreateUpdateAdvertising(Advertising advertising, DataProviderAction action);

        public abstract void DeleteAdvertising(int advertisingID);

        public abstract Advertising GetAdvertising(int advertisingID);

        public abstract PagingDataSet<Advertising> GetAdvertisings(AdvertisingQuery query);

        public abstract List<Advertising> GetAdvertisings(string positionCode, int ownerID, bool includeSystem);

        #endregion

        #region Position - Advertisement Association

        public abstract List<AdvertisingPosition> GetPositionsOfAdvertising(int advertisingID);

        public abstract void UpdatePositionsOfAdvertising(int advertisingID, List<string> positionCodes);

        public abstract void DeletePositionsOfAdvertising(int advertisingID);
        #endregion

        #region Helper Methods

        /// <summary>
        /// Maps the current row of an open reader, so the caller must already have advanced it with
        /// Read(). String columns holding DBNull come back as empty strings through
        /// Convert.ToString, while DBNull in a numeric or boolean column makes Convert throw
        /// InvalidCastException. OwnerType is cast from its integer without a range check, so an
        /// unknown code becomes an undefined enum value.
        /// </summary>
        protected static AdvertisingPosition PopulateAdvertisingPositionFromIReader(IDataReader dr)
        {
            AdvertisingPosition advertisingPosition = new AdvertisingPosition();

            advertisingPosition.PositionCode = Convert.ToString(dr["PositionCode"]);
            advertisingPosition.OwnerType = (AdvertisingOwnerTypes)Convert.ToInt32(dr["OwnerType"]);
            advertisingPosition.Width = Convert.ToInt32(dr["Width"]);
            advertisingPosition.Height = Convert.ToInt32(dr["Height"]);
            advertisingPosition.Description = Convert.ToString(dr["Description"]);
            advertisingPosition.Maximum = Convert.ToInt32(dr["Maximum"]);
            advertisingPosition.UseredAdvertisings = Convert.ToInt32(dr["UseredAdvertisings"]);
            advertisingPosition.AllowSystem = Convert.ToBoolean(dr["AllowSystem"]);
            advertisingPosition.ImageUrl = Convert.ToString(dr["ImageUrl"]);

            return advertisingPosition;
        }

        /// <summary>
        /// Follows the same mapping rules as the position helper. Dates go through
        /// Convert.ToDateTime, and the AdvertisingType and OwnerType integers are cast without
        /// validation. UseredPositions is read as a plain column, so the query behind the reader
        /// must supply it.
        /// </summary>
        protected static Advertising PopulateAdvertisingFromIReader(IDataReader dr)
        {
            Advertising advertising = new Advertising();

            advertising.AdvertisingID = Convert.ToInt32(dr["AdvertisingID"]);
            advertising.OwnerType = (AdvertisingOwnerTypes)Convert.ToInt32(dr["OwnerType"]);
            advertising.OwnerID = Convert.ToInt32(dr["OwnerID"]);
            advertising.AdvertisingName = Convert.ToString(dr["AdvertisingName"]);
            advertising.Script = Convert.ToString(dr["Script"]);
            advertising.AdvertisingType = (AdvertisingTypes)Convert.ToInt32(dr["AdvertisingType"]);
            advertising.DisplayTimes = Convert.ToInt32(dr["DisplayTimes"]);
            advertising.HitTimes = Convert.ToInt32(dr["HitTimes"]);
            advertising.EffectiveDateFrom = Convert.ToDateTime(dr["EffectiveDateFrom"]);
            advertising.EffectiveDateTo = Convert.ToDateTime(dr["EffectiveDateTo"]);
            advertising.IsEnabled = Convert.ToBoolean(dr["IsEnabled"]);
            advertising.DateCreated = Convert.ToDateTime(dr["DateCreated"]);
            advertising.UseredPositions = Convert.ToInt32(dr["UseredPositions"]);

            return advertising;

        }

        #endregion
    }
}
