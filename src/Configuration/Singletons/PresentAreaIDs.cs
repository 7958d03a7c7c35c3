/*
 * Returns numeric present area IDs through one shared instance. The domain areas use 1, 2 and 3,
 * while Channel() and Manage() use 11 and 12.
 */
namespace DalroNia.Configuration
{
    /// <summary>
    /// 呈现区域ID
    /// </summary>
    public class PresentAreaIDs
    {
        private static readonly PresentAreaIDs _instance = new PresentAreaIDs();

        private PresentAreaIDs()
        {
        }

        public static PresentAreaIDs Instance()
        {
            return _instance;
        }

        /// <summary>
        /// 个人空间
        /// </summary>
        public int UserDomain()
        {
            return 1;
        }

        /// <summary>
        /// 企业空间
        /// </summary>
        public int CompanyUserDomain()
        {
            return 2;
        }

        /// <summary>
        /// 群组
        /// </summary>
        public int ClubDomain()
        {
            return 3;
        }

        /// <summary>
        /// 频道
        /// </summary>
        public int Channel()
        {
            // The numbering jumps from 3 to 11, so code must not walk a continuous range to list
            // every area. A new area also cannot take "the next number" on the assumption that the
            // values are contiguous.
            return 11;
        }

        /// <summary>
        /// 后台管理
        /// </summary>
        public int Manage()
        {
            return 12;
        }
    }
}
