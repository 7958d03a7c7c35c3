/*
 * Manages attachments uploaded before their content is published: records through
 * TemporaryAttachmentDataProvider, files at each attachment's PhysicalFilePath through
 * FileStorageProvider, and cached lookups. Single attachments are cached under
 * TemporaryAttachment:{id}, and lists under a key built from user, application and section. Writes
 * remove the list key they affect, so the next read reloads it.
 * CleanTemporaryAttachmentsBeforeDays purges old entries in bulk.
 */
using System;
using System.IO;
using System.Web;
using DalroNia.Common;
using System.Collections.Generic;
using DalroNia.Caching;
using DalroNia.Utils;
using DalroNia.Configuration;

namespace DalroNia.Application
{
    public static class TemporaryAttachments
    {
        private static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(DalroNia.Configuration.CacheManagerNames.Instance().ApplicationService());

        public static void CreateTemporaryAttachment(TemporaryAttachment temporaryAttachment, Stream contentStream)
        {
            // Image sizes are measured only when content is present. The record is then written
            // before the file.
            if (contentStream != null)
                AttachmentManager.CheckAndProcessImage(temporaryAttachment, contentStream);
            TemporaryAttachmentDataProvider.Instance().CreateTemporaryAttachment(temporaryAttachment);
            FileStorageProvider.Instance().AddUpdateFile(temporaryAttachment.PhysicalFilePath, contentStream);

            // Removes only the list for this user, application and section; other sections' lists
            // stay cached.
            CacheManager.Remove(string.Format("TemporaryAttachments::UserID:{0}-ApplicationID:{1}-SectionID:{2}", 
                temporaryAttachment.UserID,
                temporaryAttachment.ApplicationID,
                temporaryAttachment.SectionID));
        }

        public static void DeleteTemporaryAttachment(Guid attachmentID)
        {
            // The lookup goes through the cache, and an unknown ID leaves everything unchanged.
            TemporaryAttachment ta = TemporaryAttachments.GetTemporaryAttachment(attachmentID);
            if (ta != null)
            {
                TemporaryAttachmentDataProvider.Instance().DeleteTemporaryAttachment(attachmentID);
                FileStorageProvider.Instance().Delete(ta.PhysicalFilePath);

                CacheManager.Remove(string.Format("TemporaryAttachment:{0}", attachmentID.ToString()));
                CacheManager.Remove(string.Format("TemporaryAttachments::UserID:{0}-ApplicationID:{1}-SectionID:{2}",
                    ta.UserID,
                    ta.ApplicationID,
                    ta.SectionID));
            }
        }

        public static TemporaryAttachment GetTemporaryAttachment(Guid attachmentID)
        {
            string cacheKey = string.Format("TemporaryAttachment:{0}", attachmentID.ToString());
            TemporaryAttachment temporaryAttachment = CacheManager.Get(cacheKey) as TemporaryAttachment;
            if (temporaryAttachment == null)
            {
                temporaryAttachment = TemporaryAttachmentDataProvider.Instance().GetTemporaryAttachment(attachmentID);
                CacheManager.Add(cacheKey, temporaryAttachment, PRIBENIXCacheManager.CachingExpirationType.SingleObject);
            }

            return temporaryAttachment;
        }

        public static List<TemporaryAttachment> GetTemporaryAttachments(int userID, int applicationID, int sectionID)
        {
            string cacheKey = string.Format("TemporaryAttachments::UserID:{0}-ApplicationID:{1}-SectionID:{2}",
                userID,
                applicationID,
                sectionID);
            List<TemporaryAttachment> attachments = CacheManager.Get(cacheKey) as List<TemporaryAttachment>;
            if (attachments == null)
            {
                attachments = TemporaryAttachmentDataProvider.Instance().GetTemporaryAttachments(userID, applicationID, sectionID);
                CacheManager.Add(cacheKey, attachments, PRIBENIXCacheManager.CachingExpirationType.UsingModuleBasedEntity);
            }

            return attachments;
        }

        public static List<TemporaryAttachment> GetTemporaryAttachments(int userID, int applicationID)
        {
            // Uses section 0 when none is given, so this shares its cache key with a call that
            // passes 0.
            return GetTemporaryAttachments(userID, applicationID, 0);
        }

        public static void CleanTemporaryAttachmentsBeforeDays(int days)
        {
            // The provider picks the entries older than the given number of days and returns them
            // keyed by ID.
            Dictionary<Guid, TemporaryAttachment> tempAttachments = TemporaryAttachmentDataProvider.Instance().GetTemporaryAttachmentsBeforeDays(days);
            
            // A null or empty result means there is nothing to clean.
            if (tempAttachments != null && tempAttachments.Count > 0)
            {

                foreach (KeyValuePair<Guid, TemporaryAttachment> kv in tempAttachments) 
                {
                    // Files are removed one by one first. All records are then removed in a single
                    // call with the collected IDs.
                    FileStorageProvider.Instance().Delete(kv.Value.PhysicalFilePath);
                }

                TemporaryAttachmentDataProvider.Instance().DeleteTemporaryAttachments(new List<Guid>(tempAttachments.Keys));

                // Drops every cached list at once, since the purged entries may belong to any
                // user, application or section.
                CacheManager.RemoveItemsByStartsWith("TemporaryAttachments::");
            }
        }
    }
}
