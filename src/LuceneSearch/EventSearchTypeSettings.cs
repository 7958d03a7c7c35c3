/*
 * Describes the event search type to the search framework. It supplies the fixed CODE, the Event
 * application ID and the routed search action URL. IsSimulated is reported as true, with no index
 * directory and an index initializer that does nothing.
 */
using System.Web.Configuration;
using DalroNia.Common;
using DalroNia.Configuration;
using DalroNia.Event;
using DalroNia.Framework;
using DalroNia.Web;

namespace DalroNia.LuceneSearch
{
    /// <summary>
    /// 活动搜索的配置信息
    /// </summary>
    public class EventSearchTypeSettings : SearchTypeSettingsBase
    {
        public static readonly string CODE = "022101";

        /// <summary>
        /// Nothing in this class changes this field, so IsSimulated always returns true.
        /// </summary>
        bool isSimulated = true;

        public override string SearchTypeCode
        {
            get { return CODE; }
        }

        public override string IndexFileDirectory
        {
            get { return string.Empty; }
        }

        public override bool IsSimulated
        {
            get { return isSimulated; }
        }

        public override int ApplicationID
        {
            get
            {
                return ApplicationIDs.Instance().Event();
            }
        }

        /// <summary>
        /// Left empty, so no index is built at indexPath for this search type.
        /// </summary>
        public override void InitializeIndex(string indexPath)
        {
        }

        public override string SearchAtionUrl
        {
            get { return PRIBENIXUrlHelper.RouteUrl("Channel_Event_Search"); }
        }
    }
}
