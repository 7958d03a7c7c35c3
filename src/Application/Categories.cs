/*
 * Keeps each application's site categories as a cached tree and passes changes to storage,
 * clearing that cache after every write. Instance returns one manager per application ID; each
 * manager reads and writes through the shared SiteCategoryDataProvider. Reads go through GetAll or
 * GetAll<T>, which load flat rows with a maximum depth on a cache miss. Organize then links each
 * row under its parent, sums item counts up the tree and flattens the result in pre-order. Get,
 * GetRoots and GetAllChilds all search that cached list. Create, Update, Delete, Merge and Move
 * write first and then call ClearCache, so the next read rebuilds the tree.
 */
using System.Collections.Generic;

using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Caching;
namespace DalroNia.Application
{
	public class SiteCategories
	{
        protected static readonly PRIBENIXCacheManager CacheManager = PRIBENIXCacheManagerFactory.GetCacheManager(CacheManagerNames.Instance().ApplicationService());

        /// <summary>
        /// One manager per application ID. It is created on first request and then kept in this
        /// dictionary, which is read and written only under lockObject.
        /// </summary>
        private static Dictionary<int, SiteCategories> siteCategoryManagers = new Dictionary<int, SiteCategories>();

        private SiteCategoryDataProvider dataProvider;

        private int applicationID;
        public int ApplicationID
        {
            get { return applicationID; }
        }

        private static object lockObject = new object();
        public static SiteCategories Instance(int applicationID)
        {
            // The check and the insert happen under one lock, so concurrent first calls for the
            // same ID get the same instance. Later calls for that ID return the stored manager.
            lock (lockObject)
            {
                if (siteCategoryManagers.ContainsKey(applicationID)) return siteCategoryManagers[applicationID];

                SiteCategories siteCategories = new SiteCategories(applicationID);
                siteCategoryManagers[applicationID] = siteCategories;

                return siteCategories;
            }
        }

        private SiteCategories(int applicationID)
        {
             this.applicationID = applicationID;
             dataProvider = SiteCategoryDataProvider.Instance();
        }

        public SiteCategory Create(SiteCategory siteCategory)
        {
            dataProvider.CreateUpdate(siteCategory, DataProviderAction.Create);
            // Clearing after the write makes the next read rebuild the tree with the new category
            // in it.
            ClearCache();

            return siteCategory;
        }

        public SiteCategory Update(SiteCategory siteCategory)
        {
            dataProvider.CreateUpdate(siteCategory, DataProviderAction.Update);

            ClearCache();
            return siteCategory;
        }

        public void Delete(int categoryID)
        {
            // The category and its descendants are found in the cached tree, and their IDs go to
            // the provider in a single call. If the ID is not found, nothing is deleted, but the
            // cache is still cleared.
            SiteCategory siteCategory = Get(categoryID);
            if (siteCategory != null)
            {
                List<SiteCategory> allChildSiteCategories = GetAllChilds(categoryID);

                List<int> allChildCategoryIDs = new List<int>();
                foreach (SiteCategory category in allChildSiteCategories)
                {
                    allChildCategoryIDs.Add(category.CategoryID);
                }

                dataProvider.Delete(categoryID, allChildCategoryIDs);
            }

            ClearCache();
        }

        public void Merge(int fromCategoryID, int toCategoryID)
        {
            SiteCategory fromCategory = Get(fromCategoryID);
            // Both categories must exist in the cached tree. If either is missing, the method
            // returns before the event is raised or storage is touched.
            if (fromCategory == null) return;

            SiteCategory toCategory = Get(toCategoryID);
            if (toCategory == null) return;

            //Raise events
            ApplicationSupportEvents.BeforeSiteCategoryMerge(fromCategory, toCategory);

            //更新分类因为从一级变成二级后，所有下面的分类所跨越的深度加一
            foreach (SiteCategory category in fromCategory.Childs)
            {
                // The children of the source category become children of the target, so they sit
                // one level below it. For a target at depth 1, the children get depth 2 and the
                // recursion gives their children depth 3. These depths are set on the cached
                // objects and written through the provider before the merge call.
                category.Depth = toCategory.Depth + 1;
                RecursiveUpdateSiteCategoryDepth(category);
            }

            dataProvider.Merge(fromCategoryID, toCategoryID);
            ClearCache();
        }

        public void Move(int fromCategoryID, int toCategoryID)
        {
            SiteCategory fromCategory = Get(fromCategoryID);
            if (fromCategory == null) return;

            // A target ID of 0 means the top level, which matches GetRoots treating ParentID 0 as
            // a root.
            if (toCategoryID == 0)
            {
                fromCategory.Depth = 0; //移动要变成顶级分类
            }
            else
            {
                //常规移动
                SiteCategory toCategory = Get(toCategoryID);
                // An unknown target stops the move before any depth is written.
                if (toCategory == null) return;

                fromCategory.Depth = toCategory.Depth + 1;
            }

            // The new depths of the moved subtree are written before the provider's Move.
            // ClearCache afterwards discards the cached objects that were changed, so the next
            // read reloads them.
            RecursiveUpdateSiteCategoryDepth(fromCategory);

            dataProvider.Move(fromCategoryID, toCategoryID);
            ClearCache();
        }

        //Private method
        private void RecursiveUpdateSiteCategoryDepth(SiteCategory parentCategory)
        {
            //当前分类的深度改变
            dataProvider.UpdateSiteCategoryDepth(parentCategory.CategoryID, parentCategory.Depth);
            if(parentCategory.ChildCount > 0)
            {
                foreach (SiteCategory category in parentCategory.Childs)
                {
                    // Each child's Depth is set to its parent's depth plus one before the
                    // recursion descends, so the new depths cascade through the whole subtree.
                    category.Depth = parentCategory.Depth + 1;  //子分类的深度是当前分类加一

                    dataProvider.UpdateSiteCategoryDepth(parentCategory.CategoryID, parentCategory.Depth);
                    RecursiveUpdateSiteCategoryDepth(category);
                }
            }
        }

        //Query methods
        public SiteCategory Get(int categoryID) //根据ID得到分类
        {
            // Scans the cached flat list in order and returns the first match, or null if there is
            // none. The first call after a cache clear loads and builds the tree.
            SiteCategory returnSiteCategory = null;

            List<SiteCategory> allSiteCategories = GetAll();
            foreach (SiteCategory siteCategory in allSiteCategories)
            {
                if (siteCategory.CategoryID == categoryID)
                {
                    returnSiteCategory = siteCategory;
                    break;
                }
            }

            return returnSiteCategory;
        }

        public T Get<T>(int categoryID) where T : SiteCategory, new()
        {
            T returnSiteCategory = null;

            // Searches the typed list, which is cached under its own key, so the object returned
            // was built as T by Organize<T>.
            List<T> allSiteCategories = GetAll<T>();
            foreach (T siteCategory in allSiteCategories)
            {
                if (siteCategory.CategoryID == categoryID)
                {
                    returnSiteCategory = siteCategory;
                    break;
                }
            }

            return returnSiteCategory;
        }

        public List<SiteCategory> GetAllChilds(int parentCategoryID)    //可根据parentCategoryID 来获取从属于它的所有子节点
        {
            SiteCategory siteCategory = Get(parentCategoryID);
            // An unknown parent gives null rather than an empty list. A known leaf gives an empty
            // list. Descendants come back in pre-order.
            if (siteCategory == null) return null;

            List<SiteCategory> allChildSiteCategories = new List<SiteCategory>();

            if(siteCategory != null) RecursiveGetAllSiteCategories(siteCategory, ref allChildSiteCategories);

            return allChildSiteCategories;
        }

        public List<T> GetAllChilds<T>(int parentCategoryID) where T : SiteCategory, new()
        {
            T siteCategory = Get<T>(parentCategoryID);
            if (siteCategory == null) return null;

            List<T> allChildSiteCategories = new List<T>();

            if (siteCategory != null) RecursiveGetAllSiteCategories<T>(siteCategory, ref allChildSiteCategories);

            return allChildSiteCategories;
        }

        public List<SiteCategory> GetRoots()
        {
            List<SiteCategory> allSiteCategories = GetAll();
            if (allSiteCategories == null)
            {
                return null;
            }

            List<SiteCategory> rootSiteCategories = new List<SiteCategory>();
            foreach (SiteCategory category in allSiteCategories)
            {
                // A category counts as a root only when its ParentID is 0, whatever its Depth is.
                if (category.ParentID == 0) rootSiteCategories.Add(category);
            }
            return rootSiteCategories;
        }

        public List<T> GetRoots<T>() where T : SiteCategory, new()
        {
            List<T> allSiteCategories = GetAll<T>();
            if (allSiteCategories == null)
            {
                return null;
            }

            List<T> rootSiteCategories = new List<T>();
            foreach (T category in allSiteCategories)
            {
                if (category.ParentID == 0) rootSiteCategories.Add(category);
            }
            return rootSiteCategories;
        }

        //Get all site categories which has been cached, and related items count has been calculated.
        public List<SiteCategory> GetAll()
        {
            List<SiteCategory> allSiteCategories = null;
            // For application 5 the key is "5_SiteCategories". Typed lists add "_" and the type's
            // full name, so every list for an application shares the prefix that ClearCache
            // removes.
            string key = ApplicationID + "_SiteCategories";

            allSiteCategories = CacheManager.Get(key) as List<SiteCategory>;

            // On a cache miss, the provider returns the flat rows and the deepest level. Organize
            // builds the tree, and the result is cached as relatively stable data.
            if (allSiteCategories == null)
            {
                int maxDepth;

                List<SiteCategory> originalSiteCategories = dataProvider.GetSiteCategories(ApplicationID, out maxDepth);
                allSiteCategories = Organize(originalSiteCategories, maxDepth);

                CacheManager.Add(key, allSiteCategories, PRIBENIXCacheManager.CachingExpirationType.RelativelyStable);
            }
 
            return allSiteCategories;
        }

        public List<T> GetAll<T>() where T : SiteCategory, new()
        {
            List<T> allSiteCategories = null;
            // The key carries the type's full name, so each T gets its own cached list beside the
            // untyped one.
            string key = ApplicationID + "_SiteCategories_" + typeof(T).FullName;

            allSiteCategories = CacheManager.Get(key) as List<T>;

            if (allSiteCategories == null)
            {
                int maxDepth;

                List<T> originalSiteCategories = dataProvider.GetSiteCategories<T>(out maxDepth);
                allSiteCategories = Organize<T>(originalSiteCategories, maxDepth);

                CacheManager.Add(key, allSiteCategories, PRIBENIXCacheManager.CachingExpirationType.RelativelyStable);
            }

            return allSiteCategories;
        }

        //Private Methods
        private static void RecursiveGetAllSiteCategories(SiteCategory parentSiteCategory, ref List<SiteCategory> allChildSiteCategories)
        {
            // Walks in pre-order: each child is appended before its own descendants.
            if (parentSiteCategory.Childs.Count > 0)
            {
                foreach (SiteCategory category in parentSiteCategory.Childs)
                {
                    allChildSiteCategories.Add(category);
                    RecursiveGetAllSiteCategories(category, ref allChildSiteCategories);
                }
            }
        }

        private static void RecursiveGetAllSiteCategories<T>(T parentSiteCategory, ref List<T> allChildSiteCategories) where T : SiteCategory
        {
            if (parentSiteCategory.Childs.Count > 0)
            {
                T c;
                foreach (SiteCategory category in parentSiteCategory.Childs)
                {
                    // The cast holds for trees built by Organize<T>, because every child added
                    // there was a T.
                    c = (T)category;
                    allChildSiteCategories.Add(c);
                    RecursiveGetAllSiteCategories<T>(c, ref allChildSiteCategories);
                }
            }
        }

        //将数据库中通过Select得到的列表整理成can see 分类列表格式
        private static List<SiteCategory> Organize(List<SiteCategory> allSiteCategories, int maxDepth)
        {
            //收集各个级别不同的站点分类以便迅速用相应的ID查找那个父站点分类时时有利
            Dictionary<int, SiteCategory>[] catagories = new Dictionary<int, SiteCategory>[maxDepth + 1];
            // There is one dictionary per depth from 0 to maxDepth, keyed by CategoryID. A row
            // whose Depth falls outside that range throws IndexOutOfRangeException. A repeated ID
            // at the same depth keeps the later row.
            for (int i = 0;i <= maxDepth; i++) catagories[i] = new Dictionary<int, SiteCategory>();

            foreach (SiteCategory siteCategory in allSiteCategories)
            {
                catagories[siteCategory.Depth][siteCategory.CategoryID] = siteCategory;
            }

            // Levels are processed from the deepest up, so a node's CumulateItemCount already
            // includes all its descendants when it is added to its parent. For example, 3 at depth
            // 2 plus 2 at its depth-1 parent gives 5, and adding that to a root holding 1 gives 6.
            // A node whose ParentID is not found exactly one level up stays unattached and never
            // reaches the result.
            for (int i = maxDepth; i > 0; i--) //从最低级开始累计到相应的父级去
			{
                foreach (KeyValuePair<int, SiteCategory> pair in catagories[i])
                {
                    var curSiteCategory = pair.Value;
                    if (catagories[i-1].ContainsKey(pair.Value.ParentID))
                    {
                        var parentSiteCategory = catagories[i-1][pair.Value.ParentID];
                        parentSiteCategory.Childs.Add(curSiteCategory);
                        parentSiteCategory.CumulateItemCount += curSiteCategory.CumulateItemCount;
                    }
                }
			}

            //从最上面级开始迭代建立基于当前结点的结果列表
            var siteCategories = new List<SiteCategory>();
            // The result lists each root followed by its subtree in pre-order. Root and sibling
            // order follow dictionary enumeration, not DisplayOrder.
            foreach (KeyValuePair<int, SiteCategory> pair in catagories[0])
            {
                siteCategories.Add(pair.Value);
                RecursiveGetAllSiteCategories(pair.Value, ref siteCategories);
            }

            return siteCategories;
        }

        private static List<T> Organize<T>(List<T> allSiteCategories, int maxDepth) where T : SiteCategory
        {
            //收集各个级别不同的站点分类以便迅速用相应的ID查找那个父站点分类时时有利
            Dictionary<int, T>[] catagories = new Dictionary<int, T>[maxDepth + 1];
            for (int i = 0; i <= maxDepth; i++) catagories[i] = new Dictionary<int, T>();

            foreach (T siteCategory in allSiteCategories)
            {
                // Same bucketing by depth as the untyped Organize, with the same range and
                // duplicate rules.
                catagories[siteCategory.Depth][siteCategory.CategoryID] = siteCategory;
            }

            for (int i = maxDepth; i > 0; i--) //从最低级开始累计到相应的父级去
            {
                foreach (KeyValuePair<int, T> pair in catagories[i])
                {
                    T curSiteCategory = pair.Value;
                    if (catagories[i - 1].ContainsKey(pair.Value.ParentID))
                    {
                        T parentSiteCategory = catagories[i - 1][pair.Value.ParentID];
                        parentSiteCategory.Childs.Add(curSiteCategory);
                        parentSiteCategory.CumulateItemCount += curSiteCategory.CumulateItemCount;
                    }
                }
            }

            //从最上面级开始迭代建立基于当前结点的结果列表
            List<T> siteCategories = new List<T>();
            foreach (KeyValuePair<int, T> pair in catagories[0])
            {
                siteCategories.Add(pair.Value);
                RecursiveGetAllSiteCategories<T>(pair.Value, ref siteCategories);
            }

            return siteCategories;
        }

        //各应用调用的重载：refresh 为 true 时先清除缓存，从数据库重新读取分类
        public SiteCategory Get(int categoryID, bool refresh)
        {
            // Passing true discards the cached tree so the lookup reloads it from the provider.
            if (refresh) ClearCache();
            return Get(categoryID);
        }

        public List<SiteCategory> GetRoots(bool refresh)
        {
            if (refresh) ClearCache();
            return GetRoots();
        }

        public List<SiteCategory> GetAllChilds(int parentCategoryID, bool refresh)
        {
            if (refresh) ClearCache();
            return GetAllChilds(parentCategoryID);
        }

        //Private methods
        private void ClearCache()
        {
            string key = ApplicationID + "_SiteCategories";
            // Removing by prefix drops the untyped list and every typed list for this application
            // in one call.
            CacheManager.RemoveItemsByStartsWith(key);
        }
	}
}
