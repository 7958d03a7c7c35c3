/*
 * Blogger API user details sent to clients. With the Ignore mapping, members that are left out
 * don't raise a mapping error.
 */
namespace DalroNia.Blog.MetaWeblogAPI
{
    /// <summary>
    /// Blogger API 的用户信息
    /// </summary>
    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct UserInfo
    {
        public string blogid;
        public string blogName;
        public string firstname;
        public string lastname;
        public string email;
        public string nickname;
        public string url;
    }
}
