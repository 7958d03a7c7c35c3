/*
 * Defines the value types that XML-RPC.NET maps to and from the structs in MetaWeblog calls, with
 * the lowercase field names serving as member names on the wire. Structs marked
 * XmlRpcMissingMapping with MappingAction.Ignore accept incoming structs that omit members,
 * leaving those fields at their defaults. getCategories returns CategoryInfo values and
 * getUsersBlogs returns UserBlog values.
 */
using System;

namespace DalroNia.Blog.MetaWeblogAPI
{
    public struct Category
    {
        public string categoryId;
        public string categoryName;
    }

    public struct CategoryInfo
    {
        public string description;
        public string htmlUrl;
        public string rssUrl;
        public string title;
        public string categoryid;
    }

    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct Enclosure
    {
        public int length;
        public string type;
        public string url;
    }

    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct MediaObject
    {
        public byte[] bits;
        public string name;
        public string type;
    }
    [Serializable()]
    public struct MediaObjectInfo
    {
        public string url;
    }

    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct Source
    {
        public string name;
        public string url;
    }

    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct UserBlog
    {
        public string url;
        public string blogid;
        public string blogName;
    }

}
