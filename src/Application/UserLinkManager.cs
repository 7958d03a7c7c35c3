/*
 * Link manager for user-owned links, with cache prefix "User". It uses the same nine-digit,
 * three-folder split under LinkImagesPath + "User/", then turns backslashes into forward slashes
 * so the path can be used in URLs.
 */
using System;

using DalroNia.Common;
using DalroNia.Configuration;
namespace DalroNia.Application
{
    public class UserLinkManager : LinkManager
    {
        public override LinkDataProvider DataProvider
        {
            get { return UserLinkDataProvider.Instance(); }
        }

        public override string CacheKeyPrefix
        {
            get { return "User"; }
        }

        protected override string MakeDirectory(int ownerID)
        {
            string paddedUserID = ownerID.ToString().PadLeft(9, '0');

            string directory = FileStorageProvider.Instance().MakeDirectory(paddedUserID.Substring(0, 3), paddedUserID.Substring(3, 3), paddedUserID.Substring(6, 3));

            return (PRIBENIXConfig.Instance().LinkImagesPath + "User/" + directory).Replace('\\', '/');
        }

        public UserLinkManager() : base()
        {
        }
    }
}
