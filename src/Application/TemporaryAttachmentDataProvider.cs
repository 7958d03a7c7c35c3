/*
 * Defines the abstract base for temporary-attachment storage backends. A single default instance
 * is created when the type is first used, from the provider entry named
 * 'TemporaryAttachmentDataProvider' in PRIBENIXConfig. Callers reach that instance through
 * Instance() and use its abstract operations, and concrete providers can map data-reader rows with
 * the shared populate helper.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DalroNia;
using DalroNia.Configuration;
using DalroNia.Common;

namespace DalroNia.Application 
{
    public abstract class TemporaryAttachmentDataProvider 
    {
        #region Configuration
        public static readonly string TemporaryAttachmentDataProviderName;
        static TemporaryAttachmentDataProvider() {
            // The name must be set before the factory call below, because that method looks the
            // provider entry up by this name.
            TemporaryAttachmentDataProviderName = "TemporaryAttachmentDataProvider";
            CreateDefaultTemporaryAttachmentDataProvider();
        }
        #endregion

        #region Default Provider Instance
        private static TemporaryAttachmentDataProvider _defaultInstance = null;
        public static TemporaryAttachmentDataProvider Instance() {
            // Returns null when the created object is not a TemporaryAttachmentDataProvider,
            // because the factory result is taken with an 'as' cast.
            return _defaultInstance;
        }

        /// <summary>
        /// Public, so it can be called again to replace the default instance from the current
        /// configuration.
        /// </summary>
        public static void CreateDefaultTemporaryAttachmentDataProvider() {
            PRIBENIXConfig config = PRIBENIXConfig.Instance();
            Provider provider = config.Providers[TemporaryAttachmentDataProviderName];
            _defaultInstance =
                DataProviders.CreateInstance(provider) as
                    TemporaryAttachmentDataProvider;
        }
        #endregion

        public abstract void CreateTemporaryAttachment(TemporaryAttachment temporaryAttachment);
        public abstract void DeleteTemporaryAttachment(Guid attachmentID);
        public abstract void DeleteTemporaryAttachments(List<Guid> attachmentIDs);
        public abstract TemporaryAttachment GetTemporaryAttachment(Guid attachmentID);
        public abstract List<TemporaryAttachment> GetTemporaryAttachments(int userID,int applicationID,int sectionID);

        public abstract Dictionary<Guid, TemporaryAttachment> GetTemporaryAttachmentsBeforeDays(int days);

        #region Populate Methods
        /// <summary>
        /// Maps one reader row to an attachment. AttachmentID is read as text and parsed as a Guid,
        /// so a value in another format throws FormatException. A DBNull in any integer or date
        /// column makes Convert throw InvalidCastException.
        /// </summary>
        public static TemporaryAttachment PopulateTemporaryAttachmentIReader(IDataReader reader)
        {
            TemporaryAttachment temporaryAttachment = new TemporaryAttachment();
            temporaryAttachment.AttachmentID = new Guid(Convert.ToString(reader["AttachmentID"]));
            temporaryAttachment.UserID = Convert.ToInt32(reader["UserID"]);
            temporaryAttachment.ApplicationID = Convert.ToInt32(reader["ApplicationID"]);
            temporaryAttachment.SectionID = Convert.ToInt32(reader["SectionID"]);
            temporaryAttachment.FileName = Convert.ToString(reader["FileName"]);
              temporaryAttachment.FriendlyFileName=Convert.ToString(reader["FriendlyFileName"]);
            temporaryAttachment.ContentType = Convert.ToString(reader["ContentType"]);
            temporaryAttachment.ContentSize = Convert.ToInt32(reader["ContentSize"]);
           temporaryAttachment.Height = Convert.ToInt32(reader["Height"]);
            temporaryAttachment.Width =Convert.ToInt32(reader["Width"]);
          
            temporaryAttachment.DateCreated = Convert.ToDateTime(reader["DateCreated"]);
            return temporaryAttachment;
        }

        #endregion
    }
}
