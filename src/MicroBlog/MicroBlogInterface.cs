/*
 * Defines the contract a module implements to initialize itself from an event manager and XML.
 */
using System.Xml.Linq;
using DalroNia.Common;

namespace DalroNia.MicroBlog
{
    #region Define Module

    public interface IMicroBlogModule
    {
        void Init(MicroBlogEventManager em, XElement xElement);
    }

    #endregion
}
