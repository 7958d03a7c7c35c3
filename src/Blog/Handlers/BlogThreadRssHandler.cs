/*
 * Builds an RSS feed of the posts in one owner's blog, optionally limited to a tag. ProcessFeed
 * resolves the owner, first from OwnerUserID and then from UserDomainName, and reads TagName
 * before it calls the base ProcessFeed; CacheKey and BuildFeed read these values. BuildFeed loads
 * the first page of threads and maps each to an item with its title, link, body, reply count and
 * an optional one-pixel image. When there is no blog or no threads, the feed body is an empty
 * string.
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
    public class BlogThreadRssHandler : DalroNia.Common.Handlers.BaseRssHandler
    {
        /// <summary>
        /// Null or empty means no tag filter; the cache key includes the tag only when it has a
        /// value.
        /// </summary>
        string tagName = null;
        public string TagName
        {
            get { return tagName; }
            set { tagName = value; }
        }

        User blogOwner = null;
        public User BlogOwner
        {
            get { return blogOwner; }
            set { blogOwner = value; }
        }

        /// <summary>
        /// Fetched again on each access; null when no owner is set.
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
                // Example: owner 5 with tag "news" gives "Rss_BlogThreads:5:TagName:news", and
                // owner 5 without a tag gives "Rss_BlogThreads:5". A missing owner is written as
                // 0.
                if (!string.IsNullOrEmpty(TagName))
                    return string.Format("Rss_BlogThreads:{0}:TagName:{1}", BlogOwner == null ? 0 : BlogOwner.UserID, TagName);
                else
                    return string.Format("Rss_BlogThreads:{0}", BlogOwner == null ? 0 : BlogOwner.UserID);
            }
        }

        protected override void ProcessFeed()
        {
            int userId = Context.Request.QueryString.GetInt("OwnerUserID", 0);
            if (userId > 0)
            {
                BlogOwner = DalroNia.Common.Users.GetUser(userId, false);
            }

            // The name lookup runs only when the numeric id was absent, not positive, or matched
            // no user.
            if (BlogOwner == null)
            {
                BlogOwner = DalroNia.Common.Users.GetUser(WebUtils.UrlDecode(Context.Request.QueryString.GetString("UserDomainName", string.Empty)), false);
            }

            // Null when the parameter is absent, which leaves the feed unfiltered.
            TagName = Context.Request.QueryString["TagName"];

            base.ProcessFeed();
        }

        protected override DalroNia.Rss.CachedFeed BuildFeed()
        {

            if (CurrentBlog == null)
                return new DalroNia.Rss.CachedFeed(DateTime.Now, null, string.Empty);


            // The owner is loaded again from the section's OwnerUserID and is used for every link
            // below.
            User user = DalroNia.Common.Users.GetUser(CurrentBlog.OwnerUserID, false);

            // Only page index 1 of the owner's threads, filtered by TagName, is read.
            PagingDataSet<BlogThread> dataSet = BlogThreads.GetThreads(user.UserID, TagName, null, 1);


            IList<BlogThread> posts = (dataSet.TotalRecords > BlogSectionConfiguration.Instance().RssDefaultThreadsPerFeed) ? dataSet.Records : dataSet.Records;
            // Unlike the comment feed, an empty list gives an empty body instead of a channel with
            // no items.
            if (posts == null || posts.Count == 0)
                return new DalroNia.Rss.CachedFeed(DateTime.Now, null, string.Empty);


            DalroNia.Rss.RssDocument rssDoc = new DalroNia.Rss.RssDocument();
            rssDoc.UseExternalNamespaces = true;

            if (!string.IsNullOrEmpty(StyleSheet))
                rssDoc.StyleSheet = FormatUrl(WebUtils.ResolveUrl(StyleSheet));

            DalroNia.Rss.RssChannel channel = new DalroNia.Rss.RssChannel();
            channel.Title = CurrentBlog.SectionName;
            channel.Link = FormatUrl(SiteUrls.Instance().UserChannelHome(user, ApplicationIDs.Instance().Blog()));
            channel.Description = CurrentBlog.Description;
            channel.Generator = DalroNia.Configuration.PRIBENIXConfig.Instance().DalroNiaVersionInfo;


            System.Collections.Generic.List<DalroNia.Rss.RssItem> rssItems = new System.Collections.Generic.List<DalroNia.Rss.RssItem>();
            foreach (BlogThread post in posts)
            {
                DalroNia.Rss.RssItem rssItem = new DalroNia.Rss.RssItem();

                rssItem.Title = WebUtils.HtmlDecode(post.Subject);
                rssItem.Link = FormatUrl(SiteUrls.Instance().ShowBlogThread(user.UserName, post));
                rssItem.Author = post.Author;
                rssItem.PubDate = post.PostDate;

                DalroNia.Rss.RssGuid guid = new DalroNia.Rss.RssGuid();
                guid.IsPermaLink = false;
                // The id is not a permalink; it joins the site key and ThreadID.
                guid.Text = SiteSettingsManager.GetSiteSettings().SiteKey
                    + ":BlogSection:" + post.ThreadID;

                rssItem.Guid = guid;

                rssItem.Comments = FormatUrl(SiteUrls.Instance().ShowBlogThread(user.UserName, post));
                // With TruncateAggregatePost set, HtmlUtils.TrimHtml shortens the body to
                // AggregatePostSize; otherwise the whole body is used.
                if (BlogSectionConfiguration.Instance().TruncateAggregatePost)
                    rssItem.Description = Utils.HtmlUtils.TrimHtml(post.GetBody(false), BlogSectionConfiguration.Instance().AggregatePostSize);
                else
                    rssItem.Description = post.GetBody(false);
                // When the blog has EnableAggBugs, a 1x1 image pointing at the AggView URL for
                // BlogThreadCounter and this thread id is appended. A reader that loads images
                // then requests that URL.
                if (CurrentBlog.EnableAggBugs)
                {            
                    rssItem.Description = string.Format(
                        "{0}<img src=\"{1}\" width=\"1\" height=\"1\">"
                        , rssItem.Description
                        , FormatUrl(SiteUrls.Instance().AggView(typeof(BlogThreadCounter), post.ThreadID)));
                } 

                // The reply count comes from the thread's CommentCount.
                rssItem.ReplyCount = post.CommentCount;

                rssItems.Add(rssItem);
            }

            rssDoc.Channel = channel;
            channel.Items = rssItems;

            // The list is non-empty at this point, so the feed date is the PostDate of the first
            // thread in the returned order.
            DateTime dt = posts.Count > 0 ? posts[0].PostDate : DateTime.Now;
            return new DalroNia.Rss.CachedFeed(dt, null, rssDoc.ToXml());
        }
    }
}
