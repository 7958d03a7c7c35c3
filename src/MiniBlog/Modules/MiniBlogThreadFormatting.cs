/*
 * Before a mini-blog thread is created or updated, HTML-encodes its body. When site censorship is
 * enabled, it then passes the encoded text through Censors.CensorPost. Threads in any other state
 * are left unchanged.
 */
using System.Xml;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Utils;

namespace DalroNia.MiniBlog.Modules
{
    /// <summary>
    /// 格式化迷你博客内容
    /// </summary>
    public class MiniBlogThreadFormatting : IMiniBlogModule
    {

        /// <summary>
        /// 该模块的初始化方法
        /// </summary>
        /// <param name="em"></param>
        /// <param name="node"></param>
        public void Init(MiniBlogEventManager em, XmlNode node)
        {
            em.BeforMiniBlogThreadChange += new MiniBlogThreadEventHandler(em_BeforMiniBlogThreadChange);
        }

        private void em_BeforMiniBlogThreadChange(MiniBlogThread thread, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                // Encoding runs first, so CensorPost receives the encoded text and its result
                // replaces the body.
                thread.Body = WebUtils.HtmlEncode(thread.Body);

                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    thread.Body = Censors.CensorPost(thread.Body);
                }

            }

        }

    }
}
