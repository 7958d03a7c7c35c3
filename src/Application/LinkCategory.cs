/*
 * Plain data holder for a link category, giving owner, ID, name, description and display order as
 * get/set properties over private fields, with no checks on the values.
 */
namespace DalroNia.Application
{
    public class LinkCategory
    {
        private int ownerID;

        public int OwnerID
        {
            get { return ownerID; }
            set { ownerID = value; }
        }

        public int CategoryID
        {
            get { return this.categoryID; }
            set { this.categoryID = value; }
        }

        public string CategoryName
        {
            get { return this.categoryName; }
            set { this.categoryName = value; }
        }

        public string Description
        {
            get { return this.description; }
            set { this.description = value; }
        }

        public int DisplayOrder
        {
            get { return this.displayOrder; }
            set { this.displayOrder = value; }
        }

        /// <summary>
        /// These defaults mean a new category has ID 0 and display order 0, and its strings start
        /// empty rather than null.
        /// </summary>
        private int categoryID = 0;
        private string categoryName = string.Empty;
        private string description = string.Empty;
        private int displayOrder = 0;
    }
}
