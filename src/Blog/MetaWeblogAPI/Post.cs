/*
 * XML-RPC struct for a MetaWeblog post. Its field names are the member names on the wire, and the
 * Ignore mapping lets members be missing without an error.
 */
using System;

namespace DalroNia.Blog.MetaWeblogAPI
{
    /// <summary>
    /// MetaWeblog 日志
    /// </summary>
    [CookComputing.XmlRpc.XmlRpcMissingMapping(CookComputing.XmlRpc.MappingAction.Ignore)]
    public struct Post
    {
        public string[] categories;
        public DateTime dateCreated;
        public string description;
        public string title;
        public string link;
        public string permalink;
        public string postid;
        public string mt_keywords;
        public string mt_excerpt;
    }
}
