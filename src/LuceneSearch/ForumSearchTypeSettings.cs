/*
 * Describes the forum search type to the Lucene search framework. It supplies the type code, the
 * forum application ID and the route of the forum search page, and hands the index directory and
 * index setup to ForumSearchManager.
 */
using DalroNia.Common;
using DalroNia.Forum;
using Lucene.Net.Index;
using Lucene.Net;
using DalroNia.Web;
using DalroNia.Utils;

namespace DalroNia.LuceneSearch
{
    public class ForumSearchTypeSettings : SearchTypeSettingsBase
    {
        /// <summary>
        /// Fixed code identifying this search type, returned by SearchTypeCode.
        /// </summary>
        public static readonly string CODE = "021101";

        public override string SearchTypeCode
        {
            get { return CODE; }
        }
        public override string IndexFileDirectory
        {
            get { return ForumSearchManager.Instance().IndexFileDirectory; }
        }
        /// <summary>
        /// Never assigned in this class, so IsSimulated always returns false.
        /// </summary>
        bool isSimulated = false;
        public override bool IsSimulated
        {
            get { return isSimulated; }
        }
        public override int ApplicationID
        {
            get { return DalroNia.Forum.ApplicationIDsExtensions.Forum(DalroNia.Configuration.ApplicationIDs.Instance()); }
        }
        public override void InitializeIndex(string indexPath)
        {
            ForumSearchManager.Instance().InitializeIndex(indexPath);
        }
        public override string SearchAtionUrl
        {
            get { return PRIBENIXUrlHelper.RouteUrl("Channel_Forum_Search"); }
        }
    }
}
