/*
 * Plain data object for a link: its owner, category, title, image, link text and target, type,
 * enabled flag and display order. Each property wraps a backing field. The defaults are 0 for IDs
 * and order, empty strings for text, LinkTypes.Text for the type and true for IsEnabled, so a new
 * Link is an enabled text link with no content.
 */
using DalroNia.Common;
using DalroNia.Caching;
using DalroNia.Configuration;
using DalroNia.Utils;
using System.Web;

namespace DalroNia.Application
{
    public class Link
    {
        private int ownerID = 0;
        public int OwnerID
        {
            get { return ownerID; }
            set { ownerID = value; }
        }

        private int linkID = 0;
        public int LinkID
        {
            get { return linkID; }
            set { linkID = value; }
        }

        private int categoryID = 0;
        public int CategoryID
        {
            get { return categoryID; }
            set { categoryID = value; }
        }

        private string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        private string imageUrl = string.Empty;
        public string ImageUrl
        {
            get { return imageUrl; }
            set { imageUrl = value; }
        }

        private string linkTitle = string.Empty;
        public string LinkTitle
        {
            get { return linkTitle; }
            set { linkTitle = value; }
        }

        private string linkHref = string.Empty;
        public string LinkHref
        {
            get { return linkHref; }
            set { linkHref = value; }
        }

        private LinkTypes linkType = LinkTypes.Text;
        public LinkTypes LinkType
        {
            get { return linkType; }
            set { linkType = value; }
        }

        private bool isEnabled = true;
        public bool IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }

        /// <summary>
        /// No ordering rule is enforced here; the value is stored as given.
        /// </summary>
        private int displayOrder = 0;
        public int DisplayOrder
        {
            get { return displayOrder; }
            set { displayOrder = value; }
        }

        /// <summary>
        /// Starts empty; the class does not derive it from ImageUrl.
        /// </summary>
        public string fullImageUrl = string.Empty;
        public string FullImageUrl
        {
            get { return fullImageUrl; }
            set { fullImageUrl = value; }
        }

        #region Custom Projection

        /// <summary>
        /// Extra display value carried with the link. Nothing here keeps it in step with
        /// CategoryID.
        /// </summary>
        string categoryName = string.Empty;
        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        #endregion
    }
}
