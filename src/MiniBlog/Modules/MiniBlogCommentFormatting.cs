/*
 * Before a mini-blog comment is created or updated, HTML-encodes its body. When site censorship is
 * enabled, it then passes the encoded text through Censors.CensorPost. Comments in any other state
 * are left unchanged.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.MiniBlog.Modules
{
    /// <summary>
    /// 格式化迷你博客评论
    /// </summary>
    public class MiniBlogCommentFormatting : IMiniBlogModule
    {

        /// <summary>
        /// 该模块的初始化方法
        /// </summary>
        /// <param name="em"></param>
        /// <param name="node"></param>
        public void Init(MiniBlogEventManager em, XmlNode node)
        {
            em.BeforMiniBlogCommentChange += new MiniBlogCommentEventHandler(em_BeforMiniBlogCommentChange);
        }

        private void em_BeforMiniBlogCommentChange(MiniBlogComment comment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                // Encoding runs first, so CensorPost receives the encoded text and its result
                // replaces the body.
                comment.Body = WebUtils.HtmlEncode(comment.Body);

                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    comment.Body = Censors.CensorPost(comment.Body);
                }
            }
        }
    }
}
