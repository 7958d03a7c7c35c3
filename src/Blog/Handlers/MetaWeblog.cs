/*
 * Serves the MetaWeblog XML-RPC API over the site's blog threads, with XmlRpcService dispatching
 * each remote call to one of the public methods. Every method first checks the credentials with
 * ValidateUser and loads the user. The post methods then find the target blog section and call
 * PostPermissionCheck, which admits only the section owner or a content administrator. Failures
 * reach the client as XmlRpcFaultException. newPost and editPost turn the client's categories and
 * keywords into user tags through SafeTags, and ConvertToPost builds the reverse view for getPost
 * and getRecentPosts.
 */
using CookComputing.XmlRpc;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Web;

namespace DalroNia.Blog.Handlers
{
    /// <summary>
    /// Implements IMetaWeblog. Errors go back to the client as faults with code 0 and a short
    /// message.
    /// </summary>
    public class MetaWeblog : XmlRpcService, DalroNia.Blog.MetaWeblogAPI.IMetaWeblog
    {
        /// <summary>
        /// blogid is the id the client got from getUsersBlogs, which is the owner's user id. The
        /// new thread's id is returned as a string.
        /// </summary>
        public string newPost(string blogid, string username, string password, DalroNia.Blog.MetaWeblogAPI.Post post, bool publish)
        {
            if ((ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                // int.TryParse writes 0 on failure, so a non-numeric blogid such as "abc" looks up
                // section 0, not -1.
                int _bid = -1;
                int.TryParse(blogid, out _bid);
                BlogSection _sec = BlogSections.GetSection(_bid, false);
                // This must run before the section's settings are read below: a null section makes
                // it throw a permission fault instead of a null reference.
                this.PostPermissionCheck(_sec, user);
                BlogThread blog = new BlogThread();
                blog.OwnerUserID = user.UserID;
                blog.Author = user.DisplayName;
                // The thread takes the section's defaults, and comments disabled on the section
                // become a locked thread.
                blog.EnableRatings = _sec.EnableRating;
                blog.EnableTrackBacks = _sec.EnableTrackback;
                blog.ModerationType = _sec.ModerationType;
                blog.IsLocked = !_sec.EnableComments;
                if (publish)
                    blog.PrivacyStatus = DalroNia.Common.PrivacyStatuses.Public;
                else
                    blog.PrivacyStatus = DalroNia.Common.PrivacyStatuses.Draft;
                // The title is decoded before storing, so "A &amp; B" is saved as "A & B".
                blog.BodyForDataTransmission = post.description;
                blog.Subject = DalroNia.Utils.WebUtils.HtmlDecode(post.title);
                // Tags are resolved, and missing ones created, before the thread is saved.
                var _tags = SafeTags(user, post.categories, post.mt_keywords);
                try
                {
                    // DateTime.MinValue means the client sent no date. Any other value goes
                    // through GetSafeSqlDateTime, and an exception there falls back to the current
                    // time.
                    if ((post.dateCreated != DateTime.MinValue))
                        blog.PostDate = DalroNia.Utils.ValueHelper.GetSafeSqlDateTime(post.dateCreated);
                    else
                        blog.PostDate = DateTime.Now;
                }
                catch
                {
                    blog.PostDate = DateTime.Now;
                }
                if ((string.IsNullOrEmpty(post.mt_excerpt) == false))
                    blog.Excerpt = post.mt_excerpt;
                // CreateThread returns the stored thread, and a ThreadID of 0 or less is treated
                // as a failed insert.
                blog = BlogThreads.CreateThread(blog, _tags);
                if ((blog.ThreadID > 0))
                {
                    return blog.ThreadID.ToString();
                }
                else
                {
                    throw new XmlRpcFaultException(0, "The post could not be added");
                }
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }

        /// <summary>
        /// Overwrites the body, title, privacy, excerpt, date and tags of an existing thread, then
        /// returns true or throws a fault.
        /// </summary>
        public object editPost(string postid, string username, string password, DalroNia.Blog.MetaWeblogAPI.Post post, bool publish)
        {
            if ((ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                int _postID = 0;
                // A postid that doesn't parse becomes 0 and fails the positive check below.
                int.TryParse(postid, out _postID);
                BlogThread blog = null;
                if ((_postID > 0))
                    blog = BlogThreads.GetThread(_postID, null, true);
                else
                    throw new XmlRpcFaultException(0, "BlogThead does not exist");
                BlogSection _sec = null;
                // A missing thread leaves _sec null, so PostPermissionCheck reports a permission
                // fault rather than a not-found one.
                if ((blog != null))
                    _sec = BlogSections.GetSection(blog.OwnerUserID, false);
                this.PostPermissionCheck(_sec, user);
                var _tags = SafeTags(user, post.categories, post.mt_keywords);
                blog.BodyForDataTransmission = post.description;
                blog.Subject = DalroNia.Utils.WebUtils.HtmlDecode(post.title);
                if (publish)
                    blog.PrivacyStatus = DalroNia.Common.PrivacyStatuses.Public;
                else
                    blog.PrivacyStatus = DalroNia.Common.PrivacyStatuses.Draft;
                // Unlike newPost, an empty excerpt here clears any stored excerpt.
                if (string.IsNullOrEmpty(post.mt_excerpt))
                    blog.Excerpt = string.Empty;
                else
                    blog.Excerpt = post.mt_excerpt;
                try
                {
                    // The date is replaced only when the client sent one, and without the
                    // SQL-range adjustment that newPost applies.
                    if ((post.dateCreated != DateTime.MinValue))
                        blog.PostDate = post.dateCreated;
                }
                catch
                {
                }
                // The item's user-tag links are updated by tag name before the thread itself is
                // saved. The category id is passed back unchanged.
                BlogThreadTagManager.Instance().UpdateUserTagsOfItem(blog.ThreadID, blog.OwnerUserID, _tags == null ? new List<string>() : _tags.Select(n => n.TagName).ToList());
                BlogThreads.UpdateThread(blog, blog.UserCategoryID, _tags);
                return true;
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }


        /// <summary>
        /// Lists every tag of the authenticated user as a category, with the tag name serving as
        /// id, title and description.
        /// </summary>
        public DalroNia.Blog.MetaWeblogAPI.CategoryInfo[] getCategories(string blogid, string username, string password)
        {
            if ((ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                var _rawTages = BlogThreadTagManager.Instance().GetUserTags(user.UserID, false);
                var _tags = new DalroNia.Blog.MetaWeblogAPI.CategoryInfo[_rawTages.Count];
                int index = 0;
                foreach (var _tag in _rawTages)
                {
                    MetaWeblogAPI.CategoryInfo _info = new MetaWeblogAPI.CategoryInfo();
                    _info.categoryid = _tag.TagName;
                    _info.title = _tag.TagName;
                    _info.description = _tag.TagName;
                    _info.htmlUrl = DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().ListBlogThreadsByUserTag(user.UserName, _tag.TagName));
                    // The RSS link points at the user's whole blog feed, so it is the same for
                    // every tag.
                    _info.rssUrl = DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().BlogRss(user.UserName));
                    _tags[index] = _info;
                    index++;
                }
                return _tags;
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }

        /// <summary>
        /// The thread is loaded before the user, so an unknown postid gives a not-found fault even
        /// for a valid login. The permission check uses the section of the thread's owner.
        /// </summary>
        public DalroNia.Blog.MetaWeblogAPI.Post getPost(string postid, string username, string password)
        {
            if ((ValidateUser(username, password)))
            {
                int _postID = 0;
                int.TryParse(postid, out _postID);
                BlogThread blog = BlogThreads.GetThread(_postID, null, false);
                if ((blog == null))
                    throw new XmlRpcFaultException(0, "BlogThead does not exist");
                BlogSection _sec = BlogSections.GetSection(blog.OwnerUserID, false);
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                PostPermissionCheck(_sec, user);
                return this.ConvertToPost(blog);
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }

        /// <summary>
        /// Reads the authenticated user's own section and returns every record of the thread list
        /// fetched for it, each converted with ConvertToPost.
        /// </summary>
        public DalroNia.Blog.MetaWeblogAPI.Post[] getRecentPosts(string blogid, string username, string password, int numberOfPosts)
        {
            if ((this.ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                var _sec = BlogSections.GetSection(user.UserID, false);
                this.PostPermissionCheck(_sec, user);
                var _threads = BlogThreads.GetMyThreads(_sec.OwnerUserID, null, null, 1);
                var _posts = new DalroNia.Blog.MetaWeblogAPI.Post[_threads.Records.Count];
                for (int _i = 0; (_i < _threads.Records.Count); _i++)
                {
                    _posts[_i] = this.ConvertToPost(_threads.Records[_i]);
                }
                return _posts;
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }

        /// <summary>
        /// Returns a single blog per user, whose blogid is the user's id; newPost later parses it
        /// to find the section. A user without a section gets the same fault as a failed login.
        /// </summary>
        public DalroNia.Blog.MetaWeblogAPI.UserBlog[] getUsersBlogs(string appKey, string username, string password)
        {
            if ((this.ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user != null))
                {
                    BlogSection blogSection = BlogSections.GetSection(user.UserID, false);
                    if ((blogSection != null))
                    {
                        DalroNia.Blog.MetaWeblogAPI.UserBlog _blog = new DalroNia.Blog.MetaWeblogAPI.UserBlog();
                        _blog.blogid = user.UserID.ToString();
                        _blog.blogName = blogSection.SectionName;
                        _blog.url = DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().UserChannelHome(blogSection.Owner, DalroNia.Configuration.ApplicationIDs.Instance().Blog()));
                        return new DalroNia.Blog.MetaWeblogAPI.UserBlog[] { _blog };
                    }
                }
            }
            throw new XmlRpcFaultException(0, "User does not exist");
        }

        /// <summary>
        /// Succeeds even without a blog section, leaving blogid and blogName unset. CommonName
        /// fills firstname and lastname is always empty.
        /// </summary>
        public DalroNia.Blog.MetaWeblogAPI.UserInfo getUserInfo(string appKey, string username, string password)
        {
            if ((ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user != null))
                {
                    BlogSection blogSection = BlogSections.GetSection(user.UserID, false);
                    var _result = new DalroNia.Blog.MetaWeblogAPI.UserInfo();
                    if ((blogSection != null))
                    {
                        _result.blogid = blogSection.OwnerUserID.ToString();
                        _result.blogName = blogSection.SectionName;
                    }
                    _result.firstname = user.CommonName;
                    _result.lastname = "";
                    // A missing email or nickname becomes an empty string rather than null.
                    if (!string.IsNullOrEmpty(user.PublicEmail))
                        _result.email = user.PublicEmail;
                    else
                        _result.email = "";
                    if (!string.IsNullOrEmpty(user.NickName))
                        _result.nickname = user.NickName;
                    else
                        _result.nickname = "";
                    _result.url = DalroNia.Utils.WebUtils.FullPath(DalroNia.Configuration.SiteUrls.Instance().UserDomainHome(user));
                    return _result;
                }
            }
            throw new XmlRpcFaultException(0, "User does not exist");
        }

        /// <summary>
        /// Deletes a thread after checking permission against the section of the thread's owner,
        /// then returns true or throws a fault.
        /// </summary>
        public bool deletePost(string appKey, string postid, string username, string password, [XmlRpcParameter(Description = "Where applicable, this specifies whether the blogSection should be republished after the post has been deleted.")] bool publish)
        {
            if ((this.ValidateUser(username, password)))
            {
                Common.User user = Common.Users.GetUser(username, false);
                if ((user == null))
                {
                    throw new XmlRpcFaultException(0, "User does not exist");
                }
                int _postID = 0;
                int.TryParse(postid, out _postID);
                BlogThread blog = BlogThreads.GetThread(_postID, null, false);
                if ((blog == null))
                    throw new XmlRpcFaultException(0, "blogSection post does not exist");
                BlogSection section = BlogSections.GetSection(blog.OwnerUserID, false);
                this.PostPermissionCheck(section, user);
                BlogThreads.DeleteThread(blog.ThreadID);
                return true;
            }
            else
            {
                throw new XmlRpcFaultException(0, "User does not exist");
            }
        }

        /// <summary>
        /// Only LoginUserStatuses.Successful counts. Any other status, or any exception from the
        /// lookup, yields false, which callers turn into a "User does not exist" fault.
        /// </summary>
        protected bool ValidateUser(string userName, string password)
        {
            try
            {
                Common.LoginUserStatuses loginStatus = Common.Users.ValidUser(userName, password);
                if ((loginStatus == Common.LoginUserStatuses.Successful))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Returns true or throws, never false, so callers ignore the result. Content
        /// administrators pass for any section; other users pass only when their UserID equals the
        /// section's OwnerUserID.
        /// </summary>
        protected bool PostPermissionCheck(BlogSection blogSection, Common.User currentUser)
        {
            if ((blogSection == null || currentUser == null))
            {
                throw new XmlRpcFaultException(0, "User no permission");
            }
            if ((currentUser.IsContentAdministrator || (currentUser.UserID == blogSection.OwnerUserID)))
                return true;
            throw new XmlRpcFaultException(0, "User no permission");
        }

        /// <summary>
        /// Maps a thread to the wire Post, with the thread's tag names as categories, or null when
        /// it has no tags.
        /// </summary>
        protected DalroNia.Blog.MetaWeblogAPI.Post ConvertToPost(BlogThread blogThread)
        {
            DalroNia.Blog.MetaWeblogAPI.Post item = new DalroNia.Blog.MetaWeblogAPI.Post();
            if ((blogThread.Tags != null && blogThread.Tags.Count > 0))
            {
                string[] categories = new string[blogThread.Tags.Count];
                for (int index = 0; (index < blogThread.Tags.Count); index++)
                {
                    categories[index] = blogThread.Tags[index].TagName;
                }
                item.categories = categories;
            }
            else
            {
                item.categories = null;
            }
            item.dateCreated = blogThread.PostDate;
            item.description = blogThread.GetBody(true);
            // The link is built from the owner's user name, looked up by id, and also serves as
            // the permalink.
            item.link = Configuration.SiteUrls.Instance().ShowBlogThread(Common.UserID2UserNameDictionary.GetUserName(blogThread.OwnerUserID), blogThread);
            item.permalink = item.link;
            item.postid = blogThread.ThreadID.ToString();
            item.title = blogThread.Subject;
            return item;
        }

        /// <summary>
        /// 只创建用户的分类，其他的分类不创建
        /// </summary>
        private static List<Application.UserTag> SafeTags(Common.User currentUser, string[] existingTags, string keywords)
        {
            // NameValueCollection compares keys case-insensitively by default, so trimmed names
            // from categories and keywords merge: [" News ", "news"] yields one key.
            NameValueCollection _collections = new NameValueCollection();
            if ((existingTags != null && existingTags.Length > 0))
            {
                foreach (string tag in existingTags)
                {
                    _collections[tag.Trim()] = tag.Trim();
                }
            }
            if ((string.IsNullOrEmpty(keywords) == false))
            {
                // Keywords are split on UserTagManager.SplitCharacters, with empty pieces dropped.
                foreach (string tag in keywords.Split(Application.UserTagManager.SplitCharacters, StringSplitOptions.RemoveEmptyEntries))
                {
                    _collections[tag.Trim()] = tag.Trim();
                }
            }
            List<Application.UserTag> results = new List<Application.UserTag>();
            if (_collections.AllKeys.Length > 0)
            {
                // Existing user tags are loaded once, and each name is matched against them
                // ignoring case under the current culture, so "NEWS" reuses a stored "News" tag.
                var _existTags = BlogThreadTagManager.Instance().GetUserTags(currentUser.UserID, false);
                foreach (string _name in _collections.AllKeys)
                {
                    bool isExisted = false;
                    foreach (var t in _existTags)
                    {
                        if (_name.Equals(t.TagName, StringComparison.CurrentCultureIgnoreCase))
                        {
                            results.Add(t);
                            isExisted = true;
                            break;
                        }
                    }
                    // A name with no match is created as a new tag for this user. It joins the
                    // result only when CreateUserTag returns a positive value, so failed creations
                    // are left out.
                    if (isExisted == false)
                    {
                        Application.UserTag _tag = new Application.UserTag();
                        _tag.UserID = currentUser.UserID;
                        _tag.TagName = _name;
                        bool _isCreated = BlogThreadTagManager.Instance().CreateUserTag(_tag) > 0;
                        if (_isCreated)
                            results.Add(_tag);
                    }
                }

            }
            // When no names were given, the result is an empty list, not null.
            return results;
        }
    }
}
