/*
 * Global module that turns PRIBENIXException events into redirects to the exception message page.
 * Init subscribes the handler to the event manager. The handler passes the exception type, and the
 * message only for Custom exceptions, then ends the response; with no current HttpContext it does
 * nothing.
 */
using System.Web;
using System.Xml;


namespace DalroNia.Common.Modules
{
    public class ExceptionModule : IGlobalModule
    {
        public void Init(GlobalEventManager em, XmlNode node)
        {
            em.PRIBENIXException += new PRIBENIXExceptionHandler(em_PRIBENIXException);

        }

        private void em_PRIBENIXException(PRIBENIXException exception, GlobalEventArgs e)
        {
            HttpContext context = HttpContext.Current;
            if (context != null)
            {
                if (exception.ExceptionType != ExceptionType.Custom)
                {
                    context.Response.Redirect(Configuration.SiteUrls.Instance().ShowExceptionMessage(exception.ExceptionType), true);
                }
                else 
                {
                    context.Response.Redirect(Configuration.SiteUrls.Instance().ShowExceptionMessage(exception.ExceptionType, exception.Message), true);
                }
            }
        }


    }
}
