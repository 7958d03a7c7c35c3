/*
 * Declares the XML-RPC methods offered to blog clients. Each XmlRpcMethod attribute maps a wire
 * method name, such as metaWeblog.newPost, to a C# method. Every call passes the user name and
 * password as plain parameters.
 */
using CookComputing.XmlRpc;

namespace DalroNia.Blog.MetaWeblogAPI
{
    /// <summary>
    /// MetaWeblog API（含 Blogger API 的 getUsersBlogs、getUserInfo、deletePost）
    /// </summary>
    public interface IMetaWeblog
    {
        /// <summary>
        /// Returns the new post's ID as a string, which later editPost, getPost and deletePost
        /// calls pass back as postid.
        /// </summary>
        [XmlRpcMethod("metaWeblog.newPost")]
        string newPost(string blogid, string username, string password, Post post, bool publish);

        [XmlRpcMethod("metaWeblog.editPost")]
        object editPost(string postid, string username, string password, Post post, bool publish);

        [XmlRpcMethod("metaWeblog.getCategories")]
        CategoryInfo[] getCategories(string blogid, string username, string password);

        [XmlRpcMethod("metaWeblog.getPost")]
        Post getPost(string postid, string username, string password);

        /// <summary>
        /// numberOfPosts sets how many recent posts the client asks for.
        /// </summary>
        [XmlRpcMethod("metaWeblog.getRecentPosts")]
        Post[] getRecentPosts(string blogid, string username, string password, int numberOfPosts);

        /// <summary>
        /// The Blogger-style methods take an appKey as their first argument, ahead of the
        /// credentials.
        /// </summary>
        [XmlRpcMethod("blogger.getUsersBlogs")]
        UserBlog[] getUsersBlogs(string appKey, string username, string password);

        [XmlRpcMethod("blogger.getUserInfo")]
        UserInfo getUserInfo(string appKey, string username, string password);

        [XmlRpcMethod("blogger.deletePost")]
        bool deletePost(string appKey, string postid, string username, string password, bool publish);
    }
}
