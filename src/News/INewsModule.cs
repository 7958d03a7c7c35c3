/*
 * Modules implement Init, receiving a NewsEventManager and an XElement.
 */
using System.Xml.Linq;


namespace DalroNia.News
{
    public interface INewsModule
    {
        void Init( NewsEventManager em, XElement element );
    }
}
