/*
 * Link manager for site-owned links, with cache prefix "Site". Images are stored under
 * LinkImagesPath + "Site/". The owner ID is padded to nine digits and split into three folders, so
 * 12345 gives "000", "012", "345".
 */
using DalroNia.Common;
using DalroNia.Configuration;
namespace DalroNia.Application
{
    public class SiteLinkManager : LinkManager
    {
        public override LinkDataProvider DataProvider
        {
            get { return SiteLinkDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "Site"; }
        }

        protected override string MakeDirectory(int ownerID)
        {
            string paddedUserID = ownerID.ToString().PadLeft(9, '0');

            string directory = FileStorageProvider.Instance().MakeDirectory(paddedUserID.Substring(0, 3), paddedUserID.Substring(3, 3), paddedUserID.Substring(6, 3));

            return PRIBENIXConfig.Instance().LinkImagesPath + "Site/" + directory;
        }

        public SiteLinkManager() : base()
        {
        }
    }
}
