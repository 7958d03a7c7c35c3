/*
 * Builds an RSS feed of the comments in one owner's blog. ProcessFeed fills BlogOwner and ThreadID
 * from the query string and then calls the base ProcessFeed; CacheKey and BuildFeed both read
 * those two values, so they have to be set first. BuildFeed takes the first page of one thread's
 * comments when ThreadID is positive, and otherwise the owner's top comments. It turns each
 * comment into an item whose title and links come from the comment's thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using DalroNia.Common;
using DalroNia.Utils;
using DalroNia.Configuration;
using DalroNia.Web;

namespace DalroNia.Blog.Handlers
{
    public class BlogCommentRssHandler : DalroNia.Common.Handlers.BaseRssHandler
    {
        User blogOwner = null;
        public User BlogOwner
        {
            get { return blogOwner; }
            set { blogOwner = value; }
        }

        /// <summary>
        /// -1 is the default; any value that is not above zero makes the key and the feed use the
        /// most-recent-comments mode.
        /// </summary>
        int threadID = -1;
        public int ThreadID
        {
            get { return threadID; }
            set { threadID = value; }
        }

        /// <summary>
        /// Looked up again on every access instead of being stored; null when no owner was
        /// resolved.
        /// </summary>
        public BlogSection CurrentBlog
        {
            get
            {
                return BlogOwner == null ? null : BlogSections.GetSection(BlogOwner.UserID, false);
            }
        }

        protected override string BaseUrl
        {
            get { return WebUtils.HostPath(Context.Request.Url); }
        }

        protected override int CacheTime
        {
            get { return BlogSectionConfiguration.Instance().RssCacheWindowInSeconds; }
        }

        protected override string CacheKey
        {
            get
            {
                // The owner is written as 0 when none is set. Example: owner 5 and thread 12 give
                // "Rss_BlogComments:5:ThreadID:12"; owner 5 with no thread gives
                // "Rss_BlogComments:5:MostRecent".
                if (ThreadID > 0)
                    return string.Format("Rss_BlogComments:{0}:ThreadID:{1}", BlogOwner == null ? 0 : BlogOwner.UserID, ThreadID);
                else
                    return string.Format("Rss_BlogComments:{0}:MostRecent", BlogOwner == null ? 0 : BlogOwner.UserID);
            }
        }

        protected override void ProcessFeed()
        {
            int userId = Context.Request.QueryString.GetInt("OwnerUserID", 0);
            if (userId > 0)
            {
                BlogOwner = DalroNia.Common.Users.GetUser(userId, false);
            }

            // The name lookup runs only when OwnerUserID was missing, not positive, or matched no
            // user, so the numeric id takes precedence.
            if (BlogOwner == null)
            {
                BlogOwner = DalroNia.Common.Users.GetUser(WebUtils.UrlDecode(Context.Request.QueryString.GetString("UserDomainName", string.Empty)), false);
            }

            // TryParse writes straight into the field; text that does not parse leaves 0, which
            // BuildFeed handles the same as no thread.
            if (!string.IsNullOrEmpty((Context.Request.QueryString)["ThreadID"])) 
                int.TryParse(Context.Request.QueryString["ThreadID"], out threadID);

            base.ProcessFeed();
        }

        protected override DalroNia.Rss.CachedFeed BuildFeed()
        {
            // Without a blog the feed is an empty body stamped with the current time.
            if (CurrentBlog == null)
                return new DalroNia.Rss.CachedFeed(DateTime.Now, null, string.Empty);

            IList<BlogComment> posts;
            if (ThreadID > 0)
            {
                // Only page index 1 of the thread's comments goes into the feed.
                posts = BlogComments.GetCommentsOfThread(ThreadID, 1, false).Records;
            }
            else
            {
                posts = BlogComments.GetTopComments(CurrentBlog.OwnerUserID, BlogSectionConfiguration.Instance().RssDefaultThreadsPerFeed);
            }

            DalroNia.Rss.RssDocument rssDoc = new DalroNia.Rss.RssDocument();
            rssDoc.UseExternalNamespaces = true;

            if (!string.IsNullOrEmpty(StyleSheet))
                rssDoc.StyleSheet = FormatUrl(WebUtils.ResolveUrl(StyleSheet));

            DalroNia.Rss.RssChannel channel = new DalroNia.Rss.RssChannel();

            channel.Title = CurrentBlog.SectionName;
            channel.Link = FormatUrl(SiteUrls.Instance().UserChannelHome(blogOwner, ApplicationIDs.Instance().Blog()));
            channel.Description = CurrentBlog.Description;
            channel.Generator = DalroNia.Configuration.PRIBENIXConfig.Instance().DalroNiaVersionInfo;

            System.Collections.Generic.List<DalroNia.Rss.RssItem> rssItems = new System.Collections.Generic.List<DalroNia.Rss.RssItem>();
            foreach (BlogComment post in posts)
            {
                DalroNia.Rss.RssItem rssItem = new DalroNia.Rss.RssItem();

                rssItem.Author = post.Author;
                rssItem.PubDate = post.PostDate;
                
                DalroNia.Rss.RssGuid guid = new DalroNia.Rss.RssGuid();
                guid.IsPermaLink = false;
                // The id is not a permalink; it joins the site key and PostID, so each comment on
                // one site gets its own id.
                guid.Text = SiteSettingsManager.GetSiteSettings().SiteKey
                    + ":BlogSection:" + post.PostID;

                rssItem.Guid = guid;
                
                // The thread is fetched for every comment across all privacy statuses. If it is
                // missing, the item has no title, link or comments URL. The item link is anchored
                // on this comment, and the comments URL points to the thread itself.
                BlogThread tp = BlogThreads.GetThread(post.ThreadID, PrivacyStatuses.All, false);
                if (tp != null)
                {
                    rssItem.Title = WebUtils.HtmlDecode("re: " + tp.Subject);
                    rssItem.Link = FormatUrl(SiteUrls.Instance().ShowBlogThread(blogOwner.UserName, tp, post.PostID));
                    rssItem.Comments = FormatUrl(SiteUrls.Instance().ShowBlogThread(blogOwner.UserName, tp));
                }

                rssItem.Description = post.Body;
                rssItems.Add(rssItem);
            }

            rssDoc.Channel = channel;
            channel.Items = rssItems;

            // The feed date is the PostDate of the first comment in the returned order, or the
            // current time when there are no comments.
            DateTime dt = posts.Count > 0 ? posts[0].PostDate : DateTime.Now;
            return new DalroNia.Rss.CachedFeed(dt, null, rssDoc.ToXml());
        }

    }
}
