/*
 * Contract for a module initialised with an event manager and its XML configuration node.
 */
#region using

using System.Web;
using System.Xml;

#endregion

namespace DalroNia.Application
{
    public interface IApplicationSupportModule
    {
        void Init(ApplicationSupportEventManager em, XmlNode node);
    }
}
