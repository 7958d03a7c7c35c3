/*
 * Keeps a forum's sections as a tree per group and handles their create, update, delete, merge and
 * move, their logo files, and read access through cached per-group lists. Each write raises before
 * and after section-change events around the data provider call, then patches or drops the cache
 * entries for the affected groups. Reads look up a section's group in a shared section-to-group
 * lookup table, load that group's cached list, and rebuild parent–child links and cumulative
 * counts with OrganizeForCalculateChilds. Indented listings walk those links depth first, and the
 * moderator queries scan every site group's sections by user name.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections;
using System.Data;
using System.IO;
using System.Web;
using System.Collections.Generic;
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia;
using DalroNia.Caching;


namespace DalroNia.Forum
{
    /// <summary>
    /// Static API over forum sections; all state lives in CacheRepository entries, the data
    /// provider and the file storage provider.
    /// </summary>
    public class ForumSections
    {
        /// <summary>
        /// Provider name used for every logo read and write, so logos for all sections share one
        /// storage area.
        /// </summary>
        public static readonly string StorageProviderName = "ForumSectionLogoStorage";

        /// <summary>
        /// Returns the new SectionID, or -1 if a positive ParentID does not resolve to a section;
        /// depth, parent list and group come from the parent, while a root keeps the GroupID the
        /// caller set.
        /// </summary>
        public static int Create(ForumSection section, HttpPostedFileBase httpPostedFile)
        {
            // Worked example: a child of root 5 gets Depth 1 and ParentIDList "" + "," + "5" =
            // ",5"; a child of that section 8 gets Depth 2 and ",5,8".
            if (section.ParentID > 0)
            {
                ForumSection parentSection = GetSection(section.ParentID, true);
                if (parentSection == null)
                    return -1;
                section.Depth = parentSection.Depth + 1;
                section.ParentIDList = parentSection.ParentIDList + "," + section.ParentID;
                section.GroupID = parentSection.GroupID;
            }
            else
            {
                section.Depth = 0;
                section.ParentIDList = string.Empty;
            }

            // Before Change
            ForumEvents.BeforeForumSectionChange(section, ObjectState.Create);

            // The provider returns the stored section; a SectionID above zero is what marks
            // success for the rest of the method.
            section = ForumDataProvider.Instance().CreateUpdateSection(section, DataProviderAction.Create);

            // After Change
            ForumEvents.AfterForumSectionChange(section, ObjectState.Create);

            if (section.SectionID > 0)
            {
                #region Handle Picture

                // The logo is handled only after the insert, because its file name and folder are
                // built from the new SectionID.
                if (httpPostedFile != null && httpPostedFile.InputStream != null && httpPostedFile.InputStream.Length > 0)
                {
                    ImageSettings imageSettings = ForumConfiguration.Instance().SectionLogoImageSettings;
                    string fileExtension = string.Empty;
                    Stream finalImageToSaveOnFileSystem = ImageUtils.HandleImage(httpPostedFile.InputStream, imageSettings, out fileExtension);
                    // For section 42 and an extension of ".png" from HandleImage, the file is
                    // stored as "42.png".
                    string photoFileName = string.Format("{0}{1}", section.SectionID, fileExtension);
                    if (finalImageToSaveOnFileSystem != null)
                    {
                        FileStorageProvider.Instance(StorageProviderName).AddOrUpdateFile(GetStorageRelativePath(section.SectionID), photoFileName, finalImageToSaveOnFileSystem);
                        finalImageToSaveOnFileSystem.Close();
                        finalImageToSaveOnFileSystem.Dispose();
                    }

                    section.LogoUrl = photoFileName;
                    // Update writes LogoUrl back to storage; it also recomputes depth and parent
                    // list and refreshes this group's caches.
                    ForumSections.Update(section, null);
                    httpPostedFile.InputStream.Close();
                }
                #endregion

                string groupSectionCacheKey = GetCacheKey_SectionsOfGroup(section.GroupID);
                // The cached group list is patched in place only if it is already loaded;
                // otherwise the next read rebuilds it from the data provider.
                List<ForumSection> gSections = CacheRepository.Get(groupSectionCacheKey, true) as List<ForumSection>;
                if (gSections != null)
                {
                    gSections.Add(section);
                    // The maximum is taken after the new section is added, so the depth array in
                    // OrganizeForCalculateChilds is large enough for it.
                    int _maxDepth = gSections.Select(n => n.Depth).Max();
                    OrganizeForCalculateChilds(ref gSections, _maxDepth);
                    CacheRepository.AddOrReplace(groupSectionCacheKey, gSections, CachingExpirationTypes.UntilServerRestarts);
                }

                // Root and indented lists are dropped rather than patched and are rebuilt on their
                // next read.
                CacheRepository.Remove(GetCacheKey_RootSections(section.GroupID));
                CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(section.GroupID, section.IsActive));

                SynchronizedDictionary<int, int> dictionary = CacheRepository.Get(GetCacheKey_SectionIDToGroupIDLookupTable(), true) as SynchronizedDictionary<int, int>;
                // The lookup table only gains an entry when it is already cached and the ID is
                // new.
                if (dictionary != null && !dictionary.ContainsKey(section.SectionID))
                {
                    dictionary[section.SectionID] = section.GroupID;
                    CacheRepository.AddOrReplace(GetCacheKey_SectionIDToGroupIDLookupTable(), dictionary, CachingExpirationTypes.UntilServerRestarts);
                }
            }
            return section.SectionID;
        }

        /// <summary>
        /// Recomputes the tree position, stores an optional new logo, saves, and refreshes the
        /// group cache; returns the section's ID.
        /// </summary>
        public static int Update(ForumSection section, HttpPostedFileBase httpPostedFile)
        {
            if (section.ParentID > 0)
            {
                // The parent is searched only within the section's current group; if it is not
                // found there, Depth and ParentIDList keep their incoming values.
                ForumSection parentSection = GetSection(section.ParentID, section.GroupID, true);
                if (parentSection != null)
                {
                    section.Depth = parentSection.Depth + 1;
                    section.ParentIDList = parentSection.ParentIDList + "," + section.ParentID;
                }
            }
            else
            {
                section.Depth = 0;
                section.ParentIDList = string.Empty;
            }


            if (httpPostedFile != null && httpPostedFile.InputStream != null && httpPostedFile.InputStream.Length > 0)
            {
                ImageSettings settings = ForumConfiguration.Instance().SectionLogoImageSettings;
                string fileExtension = System.IO.Path.GetExtension(httpPostedFile.FileName);
                // The extension read from the uploaded file name is overwritten by HandleImage's
                // out parameter, so the stored name uses the processed image's extension.
                Stream finalImageToSaveOnFileSystem = ImageUtils.HandleImage(httpPostedFile.InputStream, settings, out fileExtension);
                if (finalImageToSaveOnFileSystem != null)
                {
                    string photoFileName = string.Format("{0}{1}", section.SectionID, fileExtension);
                    FileStorageProvider.Instance(StorageProviderName).AddOrUpdateFile(GetStorageRelativePath(section.SectionID), photoFileName, finalImageToSaveOnFileSystem);
                    finalImageToSaveOnFileSystem.Close();
                    finalImageToSaveOnFileSystem.Dispose();
                    // LogoUrl changes only when a processed image was produced, so a failed image
                    // leaves the old logo in place.
                    section.LogoUrl = photoFileName;
                }
            }




            // Before Change
            ForumEvents.BeforeForumSectionChange(section, ObjectState.Update);

            section = ForumDataProvider.Instance().CreateUpdateSection(section, DataProviderAction.Update);

            // After Change
            ForumEvents.AfterForumSectionChange(section, ObjectState.Update);

            #region Set Cache
            string groupSectionCacheKey = GetCacheKey_SectionsOfGroup(section.GroupID);
            List<ForumSection> gSections = CacheRepository.Get(groupSectionCacheKey, true) as List<ForumSection>;
            if (gSections != null)
            {
                // Any cached copy with the same SectionID is replaced by the saved object before
                // links and counts are rebuilt.
                gSections.RemoveAll(n => n.SectionID == section.SectionID);
                gSections.Add(section);
                int _maxDepth = gSections.Select(n => n.Depth).Max();
                OrganizeForCalculateChilds(ref gSections, _maxDepth);
                CacheRepository.AddOrReplace(groupSectionCacheKey, gSections, CachingExpirationTypes.UntilServerRestarts);

            }
            CacheRepository.Remove(GetCacheKey_RootSections(section.GroupID));
            CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(section.GroupID, section.IsActive));

            #endregion
            return section.SectionID;
        }

        /// <summary>
        /// Deletes a section and everything below it; a null section is ignored.
        /// </summary>
        public static void Delete(ForumSection section)
        {
            if (section == null)
                return;

            // Delete child sections
            if (section.ChildCount > 0)
            {
                List<ForumSection> allChilds = new List<ForumSection>();
                // Descendants are gathered from the in-memory Childs links in pre-order (each
                // child, then its subtree), and the given section is deleted last.
                RecursiveGetAllChilds(section, ref allChilds);
                foreach (ForumSection child in allChilds)
                {
                    DeleteSingleSection(child);
                }
            }

            DeleteSingleSection(section);
        }

        /// <summary>
        /// Removes one section's row, threads and attachments, then takes it out of the group cache
        /// and the lookup table.
        /// </summary>
        private static void DeleteSingleSection(ForumSection section)
        {
            // Before Change
            ForumEvents.BeforeForumSectionChange(section, ObjectState.Delete);

            // Delete section
            ForumDataProvider.Instance().DeleteSection(section.SectionID);

            // ---  Delete related-section records ---
            // Delete section threads single and bulk
            BlockPagingID bpi = ForumDataProvider.Instance().GetThreadIDsOfSection(section.SectionID, null, null, null, ForumThreadSortBy.PostDate, null, null, ValueHelper.GetSqlMaxInt(), ValueHelper.GetSqlMaxInt(), 1);
            // Each thread ID returned for the section is deleted one by one through
            // ForumThreads.DeleteThread.
            foreach (int threadID in bpi.GetAll())
            {
                ForumThreads.DeleteThread(threadID);
            }
            // Delete section attachments
            ForumAttachmentManager.Instance().DeleteAttachmentsByOwnerID(section.SectionID);

            // After Change
            ForumEvents.AfterForumSectionChange(section, ObjectState.Delete);

            #region Set Cache
            string groupSectionCacheKey = GetCacheKey_SectionsOfGroup(section.GroupID);
            List<ForumSection> gSections = CacheRepository.Get(groupSectionCacheKey, true) as List<ForumSection>;
            // The Count check keeps Max from throwing on an empty list.
            if (gSections != null && gSections.Count > 0)
            {
                // Max is taken before removal, so it never runs on a list left empty when the last
                // section is deleted.
                int _maxDepth = gSections.Select(n => n.Depth).Max();
                gSections.RemoveAll(n => n.SectionID == section.SectionID);
                OrganizeForCalculateChilds(ref gSections, _maxDepth);
                CacheRepository.AddOrReplace(groupSectionCacheKey, gSections, CachingExpirationTypes.UntilServerRestarts);
            }
            CacheRepository.Remove(GetCacheKey_RootSections(section.GroupID));
            CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(section.GroupID, section.IsActive));

            // The deleted ID is removed from the section-to-group lookup table if it is cached.
            SynchronizedDictionary<int, int> dictionary = CacheRepository.Get(GetCacheKey_SectionIDToGroupIDLookupTable(), true) as SynchronizedDictionary<int, int>;
            if (dictionary != null)
            {
                dictionary.Remove(section.SectionID);
                CacheRepository.AddOrReplace(GetCacheKey_SectionIDToGroupIDLookupTable(), dictionary, CachingExpirationTypes.UntilServerRestarts);
            }
            #endregion
        }

        /// <summary>
        /// Moves the children and threads of fromSection under toSection and has the provider merge
        /// the two; returns silently if either section cannot be found.
        /// </summary>
        public static void MergeSection(int fromSectionID, int toSectionID)
        {
            ForumSection toSection = GetSection(toSectionID, true);
            if (toSection == null)
                return;

            ForumSection fromSection = GetSection(fromSectionID, true);
            if (fromSection == null)
                return;

            // Both group IDs are saved first, because the child loop below changes GroupID on
            // shared cached objects.
            int fromGroupID = fromSection.GroupID;
            int toGroupID = toSection.GroupID;

            // Update childs of  fromSection
            foreach (ForumSection child in fromSection.Childs)
            {
                child.ParentID = toSectionID;
                child.Depth = toSection.Depth + 1;
                child.GroupID = toSection.GroupID;
                // Depth 1 means toSection is a root; for root 7 the child's ParentIDList is "7",
                // and under a section 7 whose list is "3" it becomes "3,7".
                if (child.Depth == 1)
                    child.ParentIDList = child.ParentID.ToString();
                else
                    child.ParentIDList = toSection.ParentIDList + "," + child.ParentID;
                // Saves the child and pushes its new depth, parent list and group down its whole
                // subtree.
                RecursiveUpdateDepthAndParentIDListAndGroupID(child);
            }

            // Move section (as child) 
            ForumDataProvider.Instance().MergeSection(fromSectionID, toSectionID);

            // Move all threads (after groupID update of section)
            if (toGroupID > 0) // threads can be moved to a group except moving to root
            {
                // Only the sections reached through fromSection's Childs are collected;
                // fromSectionID itself is not added to this list.
                List<ForumSection> allChildSections = GetAllChilds(fromSectionID, true);
                List<int> fromSectionIDs = new List<int>();
                foreach (ForumSection child in allChildSections)
                {
                    fromSectionIDs.Add(child.SectionID);
                }
                ForumDataProvider.Instance().MergeThreads(fromSectionIDs, toGroupID);
            }

            #region Set Cache
            string groupSectionCacheKey = GetCacheKey_SectionsOfGroup(fromGroupID);
            List<ForumSection> gSections = CacheRepository.Get(groupSectionCacheKey, true) as List<ForumSection>;
            if (gSections != null)
            {
                // Besides fromSection, this drops the cached entries whose GroupID was changed in
                // place by the child loop, since they now belong to toGroupID.
                gSections.RemoveAll(n => n.SectionID == fromSectionID || n.GroupID != fromGroupID);
                // A list left empty gets maxDepth 0, which OrganizeForCalculateChilds accepts.
                int _maxDepth = gSections.Count > 0 ? gSections.Select(n => n.Depth).Max() : 0;
                OrganizeForCalculateChilds(ref gSections, _maxDepth);
                CacheRepository.AddOrReplace(groupSectionCacheKey, gSections, CachingExpirationTypes.UntilServerRestarts);
            }
            CacheRepository.Remove(GetCacheKey_RootSections(fromGroupID));
            CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(fromGroupID, fromSection.IsActive));

            // When the groups differ the target group's caches are dropped whole instead of
            // patched.
            if (fromGroupID != toGroupID)
            {
                CacheRepository.Remove(GetCacheKey_SectionsOfGroup(toGroupID));
                CacheRepository.Remove(GetCacheKey_RootSections(toGroupID));
                CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(toGroupID, toSection.IsActive));
            }
            // The whole lookup table is dropped because any number of descendants may have changed
            // group.
            CacheRepository.Remove(GetCacheKey_SectionIDToGroupIDLookupTable());
            #endregion
        }

        /// <summary>
        /// Moves within the target's group; passes toGroupID 0, so a move to the root (toSectionID
        /// 0) keeps the section's group.
        /// </summary>
        public static void MoveSection(int fromSectionID, int toSectionID)
        {
            MoveSection(fromSectionID, toSectionID, 0);
        }

        /// <summary>
        /// Reparents fromSection under toSection, or to the root when toSectionID is 0, then moves
        /// its threads and fixes its subtree and caches.
        /// </summary>
        public static void MoveSection(int fromSectionID, int toSectionID, int toGroupID)
        {
            ForumSection fromSection = GetSection(fromSectionID, true);

            int fromGroupID = fromSection.GroupID;
            // The provider move runs before the in-memory fields are recomputed and saved below.
            ForumDataProvider.Instance().MoveSection(fromSectionID, toSectionID);

            ForumSection toSection = null;
            // Under a section, the group always follows the target's group and toGroupID is
            // replaced with it.
            if (toSectionID > 0)
            {
                toSection = GetSection(toSectionID, true);
                fromSection.ParentID = toSectionID;
                fromSection.Depth = toSection.Depth + 1;
                if (fromSection.Depth == 1)
                    fromSection.ParentIDList = fromSection.ParentID.ToString();
                else
                    fromSection.ParentIDList = toSection.ParentIDList + "," + fromSection.ParentID;

                toGroupID = toSection.GroupID;

                if (fromSection.GroupID != toGroupID)
                    fromSection.GroupID = toGroupID;
            }
            else
            {
                // At the root the group changes only when a positive toGroupID is given.
                if (toGroupID > 0)
                    fromSection.GroupID = toGroupID;
                fromSection.Depth = 0;
                fromSection.ParentIDList = string.Empty;
                fromSection.ParentID = 0;
            }

            ForumDataProvider.Instance().CreateUpdateSection(fromSection, DataProviderAction.Update);
            // Threads of the moved section and of every descendant are sent to the target group;
            // unlike MergeSection, fromSectionID is included.
            if (toGroupID > 0)
            {
                List<ForumSection> allChildSections = GetAllChilds(fromSectionID, true);
                List<int> fromSectionIDs = new List<int>();
                fromSectionIDs.Add(fromSectionID);
                foreach (ForumSection child in allChildSections)
                {
                    fromSectionIDs.Add(child.SectionID);
                }
                ForumDataProvider.Instance().MergeThreads(fromSectionIDs, toGroupID);
            }

            //update child SectionIDList and Depth
            foreach (ForumSection child in fromSection.Childs)
            {
                child.Depth = fromSection.Depth + 1;
                // For a section moved to the root its ParentIDList is empty, so section 12's
                // children get ",12".
                child.ParentIDList = fromSection.ParentIDList + "," + fromSection.SectionID;
                child.GroupID = fromSection.GroupID;
                RecursiveUpdateDepthAndParentIDListAndGroupID(child);
            }

            #region Set Cache
            CacheRepository.Remove(GetCacheKey_SectionsOfGroup(fromGroupID));
            CacheRepository.Remove(GetCacheKey_RootSections(fromGroupID));
            CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(fromGroupID, fromSection.IsActive));
            // Caches of the new group and the lookup table are dropped only when the group
            // actually changed.
            if (fromGroupID != fromSection.GroupID)
            {
                CacheRepository.Remove(GetCacheKey_SectionsOfGroup(fromSection.GroupID));
                CacheRepository.Remove(GetCacheKey_RootSections(fromSection.GroupID));
                CacheRepository.Remove(GetCacheKey_ForumSections_Indented_IsActive(fromSection.GroupID, fromSection.IsActive));
                CacheRepository.Remove(GetCacheKey_SectionIDToGroupIDLookupTable());
            }
            #endregion
        }

        /// <summary>
        /// Saves the given section, then for each child sets ParentID, Depth, ParentIDList and
        /// GroupID from it, saves it and recurses; with parent 9 at Depth 2 and list ",1,4", a
        /// child becomes Depth 3 with ",1,4,9".
        /// </summary>
        private static void RecursiveUpdateDepthAndParentIDListAndGroupID(ForumSection parentSection)
        {
            ForumDataProvider.Instance().CreateUpdateSection(parentSection, DataProviderAction.Update);
            foreach (ForumSection child in parentSection.Childs)
            {
                child.ParentID = parentSection.SectionID;
                child.Depth = parentSection.Depth + 1;
                child.ParentIDList = parentSection.ParentIDList + "," + parentSection.SectionID;
                child.GroupID = parentSection.GroupID;
                ForumDataProvider.Instance().CreateUpdateSection(child, DataProviderAction.Update);
                RecursiveUpdateDepthAndParentIDListAndGroupID(child);
            }
        }

        #region Photo

        /// <summary>
        /// Splits the ID into three folder levels: 1234 pads to "000001234" and gives "000", "001",
        /// "234"; an ID with more than nine digits is not padded, so only its first nine characters
        /// choose the folders.
        /// </summary>
        static string GetStorageRelativePath(int ownerID)
        {
            string relativePath = ownerID.ToString().PadLeft(9, '0');
            return FileStorageProvider.Instance(ForumSections.StorageProviderName).MakeDirectory(relativePath.Substring(0, 3), relativePath.Substring(3, 3), relativePath.Substring(6, 3));
        }


        /// <summary>
        /// Builds the logo URL from the section's folder and its stored LogoUrl file name.
        /// </summary>
        public static string GetSectionPhotoDirectlyUrl(ForumSection section)
        {
            string relativePath = GetStorageRelativePath(section.SectionID);
            string fileName = section.LogoUrl;
            return FileStorageProvider.Instance(ForumSections.StorageProviderName).GetDirectlyUrl(relativePath, fileName, DateTime.MinValue);
        }

        /// <summary>
        /// Treats giftID as a section ID, uses the non-real-time lookup, and returns null when the
        /// section is not found.
        /// </summary>
        public static IFile GetSectionPhoto(int giftID)
        {
            ForumSection section = GetSection(giftID, false);

            if (section == null)
                return null;

            string relativePath = GetStorageRelativePath(section.SectionID);
            string fileName = section.LogoUrl;
            return FileStorageProvider.Instance(ForumSections.StorageProviderName).GetFile(relativePath, fileName);

        }

        #endregion
        /// <summary>
        /// Result is cached per group and isActive value; on a miss it lists the roots sorted by
        /// DisplayOrder, each followed depth first by its descendants.
        /// </summary>
        public static List<ForumSection> GetIndentedSectionsOfGroup(int groupID, bool? isActive)
        {
            string indentedCacheKey = GetCacheKey_ForumSections_Indented_IsActive(groupID, isActive);
            List<ForumSection> sections = CacheRepository.Get(indentedCacheKey, true) as List<ForumSection>;

            if (sections == null)
            {
                List<ForumSection> rootSections = GetActiveRootSectionsOfGroup(groupID, isActive);
                List<ForumSection> allSections = ForumSections.GetSectionsOfGroup(groupID, false);

                ForumSectionComparer comparer = new ForumSectionComparer(ForumSectionSortBy.DisplayOrder, SortOrder.Ascending);
                rootSections.Sort(comparer);

                sections = new List<ForumSection>();
                foreach (ForumSection rootSection in rootSections)
                {
                    sections.Add(rootSection);
                    // The returned list holds the same section objects as the group cache.
                    OrganizeForIndented(rootSection, allSections, isActive, sections, comparer);
                }

                CacheRepository.Add(indentedCacheKey, sections, CachingExpirationTypes.UntilServerRestarts);
            }

            return sections;
        }

        /// <summary>
        /// Returns only active roots, in group-list order, and caches them until the caches are
        /// cleared by a write.
        /// </summary>
        public static List<ForumSection> GetRootSectionsOfGroup(int groupID, bool isRealTime)
        {
            string rootSectionsCacheKey = GetCacheKey_RootSections(groupID);
            List<ForumSection> rootSections = CacheRepository.Get(rootSectionsCacheKey, isRealTime) as List<ForumSection>;

            if (rootSections == null)
            {
                rootSections = GetActiveRootSectionsOfGroup(groupID, true);
                CacheRepository.Add(rootSectionsCacheKey, rootSections, CachingExpirationTypes.UntilServerRestarts);
            }

            return rootSections;
        }

        /// <summary>
        /// Selects the Depth 0 sections; a null isActive returns every root, otherwise only those
        /// whose IsActive matches.
        /// </summary>
        static List<ForumSection> GetActiveRootSectionsOfGroup(int groupID, bool? isActive)
        {
            List<ForumSection> allSections = ForumSections.GetSectionsOfGroup(groupID, false);
            List<ForumSection> rootSections = new List<ForumSection>();
            foreach (ForumSection n in allSections)
            {
                if (n.Depth == 0)
                {
                    if (!isActive.HasValue || isActive.Value == n.IsActive)
                        rootSections.Add(n);
                }
            }
            return rootSections;
        }

        /// <summary>
        /// Loads and links the group's sections on a cache miss; the cached list keeps every row,
        /// but callers get a new list without those flagged IsDeletedInDataBase.
        /// </summary>
        static List<ForumSection> GetSectionsOfGroup(int groupID, bool isRealTime)
        {
            string cacheKey = GetCacheKey_SectionsOfGroup(groupID);
            List<ForumSection> resultSections = CacheRepository.Get(cacheKey, isRealTime) as List<ForumSection>;

            if (resultSections == null)
            {
                int maxDepth;
                resultSections = ForumDataProvider.Instance().GetSectionsOfGroup(groupID, out maxDepth, false);

                OrganizeForCalculateChilds(ref resultSections, maxDepth);

                CacheRepository.Add(cacheKey, resultSections, CachingExpirationTypes.UntilServerRestarts);
            }
            // The filtered list is new, yet its items are the cached objects, so changing a
            // returned section changes the cache.
            return resultSections == null ? null : resultSections.Where(n => ! n.IsDeletedInDataBase).ToList();
        }

        /// <summary>
        /// Same depth-first listing as GetIndentedSectionsOfGroup, built on every call from the
        /// admin read and never cached here.
        /// </summary>
        public static List<ForumSection> GetIndentedSectionsOfGroupForAdmin(int groupID, bool? isActive)
        {
            List<ForumSection> result = new List<ForumSection>();

            List<ForumSection> rootSections = GetRootSectionsOfGroupForAdmin(groupID, isActive);
            List<ForumSection> allSections = ForumSections.GetSectionsOfGroupForAdmin(groupID);
            ForumSectionComparer comparer = new ForumSectionComparer(ForumSectionSortBy.DisplayOrder, SortOrder.Ascending);
            rootSections.Sort(comparer);

            foreach (ForumSection rootSection in rootSections)
            {
                result.Add(rootSection);
                OrganizeForIndented(rootSection, allSections, isActive, result, comparer);
            }

            return result;
        }

        static List<ForumSection> GetRootSectionsOfGroupForAdmin(int groupID, bool? isActive)
        {
            List<ForumSection> allSections = ForumSections.GetSectionsOfGroupForAdmin(groupID);
            List<ForumSection> rootSections = new List<ForumSection>();
            foreach (ForumSection n in allSections)
            {
                if (n.Depth == 0)
                {
                    if (!isActive.HasValue || isActive.Value == n.IsActive)
                        rootSections.Add(n);
                }
            }
            return rootSections;
        }

        /// <summary>
        /// Reads with the provider's flag set to true and links the result; nothing is stored in
        /// the cache.
        /// </summary>
        static List<ForumSection> GetSectionsOfGroupForAdmin(int groupID)
        {
            int maxDepth;
            List<ForumSection> resultSections = ForumDataProvider.Instance().GetSectionsOfGroup(groupID, out maxDepth, true);
            OrganizeForCalculateChilds(ref resultSections, maxDepth);

            return resultSections;
        }


        /// <summary>
        /// Appends the descendants of parentSection depth first, sorting each Childs list in place,
        /// which also reorders the lists held in the cache.
        /// </summary>
        static void OrganizeForIndented(ForumSection parentSection, IList<ForumSection> allFilteredSections, bool? isActive, List<ForumSection> organizedSections, ForumSectionComparer forumSectionComparer)
        {
            if (parentSection.ChildCount > 0)
            {
                parentSection.Childs.Sort(forumSectionComparer);
                foreach (ForumSection child in parentSection.Childs)
                {

                    // A child that fails the filter is left out, but its subtree is still walked:
                    // with isActive true, an active root A, an inactive child B and an active
                    // grandchild C give A, C.
                    if (!isActive.HasValue || (isActive.HasValue && child.IsActive == isActive.Value))
                        organizedSections.Add(child);

                    OrganizeForIndented(child, allFilteredSections, isActive, organizedSections, forumSectionComparer);
                }
            }
        }

        /// <summary>
        /// Rebuilds Childs, ActivedChilds and cumulative counts for a flat list; every section's
        /// Depth must lie between 0 and maxDepth or the array index throws.
        /// </summary>
        static void OrganizeForCalculateChilds(ref List<ForumSection> sections, int maxDepth)
        {
            // One dictionary per depth level maps SectionID to section, so a parent is found by ID
            // one level up.
            SynchronizedDictionary<int, ForumSection>[] dicDepths = new SynchronizedDictionary<int, ForumSection>[maxDepth + 1];
            for (int x = 0; x <= maxDepth; x++)
            {
                dicDepths[x] = new SynchronizedDictionary<int, ForumSection>(); // This arrary contains  ( SectionID, ForumSecetion) pairs per depth
            }

            ForumSection currentSection;
            foreach (ForumSection section in sections)
            {
                currentSection = section;
                dicDepths[currentSection.Depth][currentSection.SectionID] = currentSection;
            }

            // Earlier contributions from the current Childs are subtracted and the links cleared,
            // so running this again on an already linked list does not double count.
            foreach (ForumSection section in sections)
            {
                foreach (ForumSection child in section.Childs)
                {
                    section.CumulateThreadCount -= child.ThreadCount;
                    section.CumulatePostCount -= child.PostCount;
                    section.CumulateChildCount -= child.ChildCount;
                }
                section.Childs.Clear();
                section.ActivedChilds.Clear();
            }

            // Levels are processed from the deepest up to 1; a section whose ParentID is not found
            // one level up stays unattached.
            for (int currentDepth = maxDepth; currentDepth > 0; currentDepth--)
            {
                foreach (KeyValuePair<int, ForumSection> pair in dicDepths[currentDepth])
                {
                    currentSection = pair.Value;
                    // Calculate childs
                    if (dicDepths[currentDepth - 1].ContainsKey(currentSection.ParentID))
                    {
                        ForumSection parentSection = dicDepths[currentDepth - 1][currentSection.ParentID];
                        parentSection.Childs.Add(currentSection);
                        if (currentSection.IsActive)
                            parentSection.ActivedChilds.Add(currentSection);

                        // Update  Parents
                        parentSection.CumulateThreadCount += currentSection.ThreadCount;
                        // The child's own counts are added, not its cumulative ones: children with
                        // ThreadCount 3 and 5 raise their parent's CumulateThreadCount by 8.
                        parentSection.CumulatePostCount += currentSection.PostCount;
                        parentSection.CumulateChildCount += currentSection.ChildCount;
                    }
                }
            }
        }

        /// <summary>
        /// Adds the children of parentSection and their subtrees to allChilds in pre-order,
        /// following the Childs lists.
        /// </summary>
        static void RecursiveGetAllChilds(ForumSection parentSection, ref List<ForumSection> allChilds)
        {
            if (parentSection.ChildCount > 0)
            {
                foreach (ForumSection child in parentSection.Childs)
                {
                    allChilds.Add(child);
                    ForumSections.RecursiveGetAllChilds(child, ref allChilds);
                }
            }
        }

        /// <summary>
        /// Finds the section's group through the shared lookup table, creating the table empty if
        /// absent, then searches that group's list.
        /// </summary>
        public static ForumSection GetSection(int sectionID, bool isRealTime)
        {
            SynchronizedDictionary<int, int> dictionary = CacheRepository.Get(GetCacheKey_SectionIDToGroupIDLookupTable(), isRealTime) as SynchronizedDictionary<int, int>;
            if (dictionary == null)
            {
                dictionary = new SynchronizedDictionary<int, int>();
                CacheRepository.Add(GetCacheKey_SectionIDToGroupIDLookupTable(), dictionary, CachingExpirationTypes.UntilServerRestarts);
            }
            int groupID = 0;
            // On a miss TryGetValue leaves groupID at 0, which sends the lookup to the data
            // provider.
            dictionary.TryGetValue(sectionID, out groupID);
            if (groupID <= 0)
            {
                groupID = ForumDataProvider.Instance().GetGroupIDBySectionID(sectionID);
                // Only a positive group ID is remembered; otherwise the search below runs against
                // group 0's list.
                if (groupID > 0)
                {
                    dictionary[sectionID] = groupID;
                }
            }
            return ForumSections.GetSection(sectionID, groupID, isRealTime);
        }

        /// <summary>
        /// Linear search of the group's list; null when the list is null or the ID is absent.
        /// </summary>
        public static ForumSection GetSection(int sectionID, int groupID, bool isRealTime)
        {
            List<ForumSection> sections = ForumSections.GetSectionsOfGroup(groupID, isRealTime);
            if (sections != null)
                return sections.Find(n => n.SectionID == sectionID);
            else
                return null;
        }

        /// <summary>
        /// Returns fromSection's descendants in pre-order using the links from the group cache.
        /// </summary>
        public static List<ForumSection> GetAllChilds(int sectionID, bool isRealTime)
        {
            ForumSection section = ForumSections.GetSection(sectionID, isRealTime);

            List<ForumSection> allChilds = new List<ForumSection>();
            RecursiveGetAllChilds(section, ref allChilds);
            return allChilds;
        }

        #region Moderator

        /// <summary>
        /// Answers from a per-user cache entry, or scans every site group's sections for the name,
        /// matching names case-insensitively; userName must not be null because ToLower is called
        /// on it.
        /// </summary>
        public static bool IsModeratorOfAnySection(string userName)
        {
            string key = string.Format("IsModeratorOfAnySection:{0}", userName.ToLower());
            bool? result = null;
            object obj = CacheRepository.Get(key, true);
            if (obj != null)
            {
                bool tmp;
                // The cached value is read back through its string form, so a value that does not
                // parse counts as false.
                bool.TryParse(obj.ToString(), out tmp);
                result = tmp;
            }

            if (!result.HasValue)
            {
                IList<ForumSectionGroup> siteGroups = ForumSectionGroups.GetSiteGroups(true);
                List<ForumSection> sections;
                foreach (ForumSectionGroup group in siteGroups)
                {
                    sections = ForumSections.GetSectionsOfGroup(group.GroupID, true);
                    foreach (ForumSection section in sections)
                    {
                        if (section.ImmediateModeratorUserNames != null && section.ImmediateModeratorUserNames.Count > 0)
                        {
                            foreach (string moderatorUserName in section.ImmediateModeratorUserNames)
                            {
                                if (string.Equals(moderatorUserName, userName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    // The first match caches true and returns without scanning
                                    // further.
                                    result = true;
                                    CacheRepository.Add(key, result, CachingExpirationTypes.UntilOwnerIsChanged);
                                    return true;
                                }
                            }
                        }
                    }
                }
                // A miss across all groups caches false, so later calls skip the scan.
                result = false;
                CacheRepository.AddOrReplace(key, result, CachingExpirationTypes.UntilOwnerIsChanged);
            }
            return result.Value;
        }

        /// <summary>
        /// Collects the ID of each section that lists the user as an immediate moderator, cached
        /// per lower-cased user name until server restart.
        /// </summary>
        public static IList<int> CanModerateSectionIDs(string userName)
        {
            string key = string.Format("CanModerateSectionIDs:{0}", userName.ToLower());
            List<int> result = CacheRepository.Get(key, true) as List<int>;
            if (result == null)
            {
                result = new List<int>();
                IList<ForumSectionGroup> siteGroups = ForumSectionGroups.GetSiteGroups(true);
                List<ForumSection> sections;
                ForumSection section;
                foreach (ForumSectionGroup group in siteGroups)
                {
                    sections = ForumSections.GetSectionsOfGroup(group.GroupID, true);
                    foreach (ForumSection n in sections)
                    {
                        section = n;
                        if (section.ImmediateModeratorUserNames != null && section.ImmediateModeratorUserNames.Count > 0)
                        {
                            foreach (string moderatorUserName in section.ImmediateModeratorUserNames)
                            {
                                if (string.Equals(moderatorUserName, userName, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    result.Add(section.SectionID);
                                    // The break stops after the first matching name, so each
                                    // section ID is added at most once.
                                    break;
                                }
                            }
                        }
                    }
                }
                // An empty list is cached too, so a user moderating nothing is not rescanned.
                CacheRepository.AddOrReplace(key, result, CachingExpirationTypes.UntilServerRestarts);
            }
            return result;
        }

        /// <summary>
        /// Turns the moderated IDs into sections with the non-real-time lookup, skipping IDs that
        /// no longer resolve.
        /// </summary>
        public static IList<ForumSection> CanModerateSections(string userName)
        {
            IList<int> sectionIDs = ForumSections.CanModerateSectionIDs(userName);
            IList<ForumSection> result = new List<ForumSection>();
            ForumSection section;
            foreach (int sectionID in sectionIDs)
            {
                section = ForumSections.GetSection(sectionID, false);
                if (section != null)
                    result.Add(section);
            }
            return result;
        }

        /// <summary>
        /// Returns the distinct groups of the moderated sections; groups that resolve to null are
        /// left out.
        /// </summary>
        public static IList<ForumSectionGroup> CanModerateGroups(string userName)
        {
            IList<ForumSection> sections = ForumSections.CanModerateSections(userName);
            Dictionary<int, ForumSectionGroup> dic = new Dictionary<int, ForumSectionGroup>();
            ForumSectionGroup group;
            foreach (ForumSection section in sections)
            {
                if (!dic.ContainsKey(section.GroupID))
                {
                    group = ForumSectionGroups.GetGroup(section.GroupID, false);
                    if (group != null)
                        dic[section.GroupID] = group;
                }
            }
            return new List<ForumSectionGroup>(dic.Values);
        }

        #endregion

        #region Cache Key
        static private string GetCacheKey_SectionsOfGroup(int groupID)
        {
            // For group 5 the key is "ForumSections::GID:5".
            return "ForumSections::GID:" + groupID.ToString();
        }
        static private string GetCacheKey_SectionIDToGroupIDLookupTable()
        {
            // A single key shared by all groups for the section-to-group table.
            return "SectionIDToGroupIDLookupTable";
        }
        static private string GetCacheKey_ForumSections_Indented_IsActive(int groupID, bool? isActive)
        {
            // A null isActive formats as empty, so group 5 gives "...IsActive:" for all and
            // "...IsActive:True" for active only, two separate entries.
            return string.Format("ForumSections::GroupID:{0}-Indented-IsActive:{1}", groupID, isActive);
        }
        static private string GetCacheKey_RootSections(int groupID)
        {
            return "ForumRootSections::GroupID:" + groupID.ToString();
        }
        #endregion
    }
}
