/*
 * Holds search index locations and merge settings, built on the first Instance() call from the
 * attributes of DalroNia/Search, with the field initializers as defaults. Directories are stored
 * as configured and mapped to physical paths by WebUtils.GetPhysicalFilePath on each property
 * read, while the numbers are returned as read.
 */
using System.Xml;

using DalroNia.Utils;

namespace DalroNia.Configuration
{
    /// <summary>
    /// 全文检索的配置：索引目录（物理路径）与索引合并参数。
    /// 读取 PRIBENIX.config 中 DalroNia/Search 的属性，未设置时索引位于 ~/IndexFiles/ 下
    /// </summary>
    public class SearchConfiguration
    {
        private static SearchConfiguration _instance = null;
        private static readonly object sync = new object();

        /// <summary>
        /// Defaults are app-relative paths. Each attribute is read on its own, so setting only
        /// globalIndexDirectory leaves the other two under ~/IndexFiles/.
        /// </summary>
        private readonly string globalIndexDirectory = "~/IndexFiles/";
        private readonly string personUserIndexDirectory = "~/IndexFiles/PersonUser/";
        private readonly string postIndexDirectory = "~/IndexFiles/Post/";
        private readonly int mergeFactor = 10;
        private readonly int maxMergeDocs = 1000;
        private readonly int minMergeDocs = 100;

        private SearchConfiguration()
        {
            XmlNode node = PRIBENIXConfig.Instance().GetConfigSection("DalroNia/Search");
            if (node == null || node.Attributes == null)
                return;

            XmlAttributeCollection attributes = node.Attributes;
            if (attributes["globalIndexDirectory"] != null)
                globalIndexDirectory = attributes["globalIndexDirectory"].Value;
            if (attributes["personUserIndexDirectory"] != null)
                personUserIndexDirectory = attributes["personUserIndexDirectory"].Value;
            if (attributes["postIndexDirectory"] != null)
                postIndexDirectory = attributes["postIndexDirectory"].Value;
            // Readonly fields can be passed as out arguments here because this is the constructor.
            // A value that fails to parse sets the field to 0, replacing the default, e.g.
            // mergeFactor="ten" gives 0.
            if (attributes["mergeFactor"] != null)
                int.TryParse(attributes["mergeFactor"].Value, out mergeFactor);
            if (attributes["maxMergeDocs"] != null)
                int.TryParse(attributes["maxMergeDocs"].Value, out maxMergeDocs);
            if (attributes["minMergeDocs"] != null)
                int.TryParse(attributes["minMergeDocs"].Value, out minMergeDocs);
        }

        public static SearchConfiguration Instance()
        {
            if (_instance == null)
            {
                lock (sync)
                {
                    // Created under the lock on first use; after that the same instance, with the
                    // values read at that time, is returned for the rest of the process.
                    if (_instance == null)
                        _instance = new SearchConfiguration();
                }
            }
            return _instance;
        }

        /// <summary>
        /// 各应用索引目录的上级目录
        /// </summary>
        public string GlobalIndexDirectory
        {
            get { return WebUtils.GetPhysicalFilePath(globalIndexDirectory); }
        }

        /// <summary>
        /// 会员（个人用户）索引的目录
        /// </summary>
        public string PersonUserIndexDirectory
        {
            get { return WebUtils.GetPhysicalFilePath(personUserIndexDirectory); }
        }

        /// <summary>
        /// 帖子（内容）索引的目录
        /// </summary>
        public string PostIndexDirectory
        {
            get { return WebUtils.GetPhysicalFilePath(postIndexDirectory); }
        }

        /// <summary>
        /// 索引的合并因子
        /// </summary>
        public int MergeFactor
        {
            get { return mergeFactor; }
        }

        /// <summary>
        /// 一个索引段最多的文档数
        /// </summary>
        public int MaxMergeDocs
        {
            get { return maxMergeDocs; }
        }

        /// <summary>
        /// 写入磁盘前在内存中缓存的文档数
        /// </summary>
        public int MinMergeDocs
        {
            get { return minMergeDocs; }
        }
    }
}
