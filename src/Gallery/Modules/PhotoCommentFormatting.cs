/*
 * Prepares a photo comment before it is created or updated. On create it can record the request
 * IP. It then HTML-encodes the author and formats the body as a plain-text comment. Censoring of
 * both fields and emoticon conversion in the body follow, each switched on by site settings or
 * configuration. Other states pass through untouched.
 */
using DalroNia.Common;
using DalroNia.Configuration;
using System.Xml;
using DalroNia.Utils;

namespace DalroNia.Gallery.Modules
{
    public class PhotoCommentFormatting : IPhotoModule
    {
        #region IPhotoModule Members

        public void Init(PhotoEventManager em, XmlNode node)
        {
            em.BeforePhotoCommentChange += this.em_BeforePhotoCommentChange;
        }

        private void em_BeforePhotoCommentChange(PhotoComment photoComment, GlobalEventArgs e)
        {
            if (e.State == ObjectState.Create || e.State == ObjectState.Update)
            {
                // The IP is written only on create, so an update does not replace it here.
                if (e.State == ObjectState.Create && SiteSettingsManager.GetSiteSettings().EnableTrackPostsByIP) { photoComment.UserHostAddress = WebUtils.IPAddress; }
                
                // Encoding runs before censoring, so censor rules are applied to the encoded
                // author text.
                photoComment.Author = WebUtils.HtmlEncode(photoComment.Author);

                photoComment.Body = Formatter.FormatPlainTextComment(photoComment.Body);

                if (SiteSettingsManager.GetSiteSettings().EnableCensorship)
                {
                    photoComment.Author = Censors.CensorPost(photoComment.Author);
                    photoComment.Body = Censors.CensorPost(photoComment.Body);
                }
                if (PRIBENIXConfig.Instance().EnableEmoticon)
                {
                    photoComment.Body = Smilies.EmoticonTransforms(photoComment.Body);
                }
            }

        }

        #endregion
    }
}
