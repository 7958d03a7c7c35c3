/*
 * Describes one theme's settings: its optional parent theme and whether print CSS is enabled.
 * Create loads these from a Theme.config file in the theme's folder under a given theme location.
 * ThemeManagerBase caches these objects and follows Parent to walk from a theme to its ancestors.
 */
using System;
using System.Web;
using System.Xml;
using System.IO;

namespace DalroNia.Web
{
    using File = System.IO.File;
    public class ThemeConfiguration
    {
        private string _name;
        private string _parent = null;
        private bool _enablePrintCSS = false;

        public ThemeConfiguration(string name)
        {
            _name = name;
        }

        public string Name { get { return _name; } }

        public string Parent { get { return _parent; } }

        public bool EnablePrintCSS { get { return _enablePrintCSS; } }

        public bool HasParent
        {
            get { return !String.IsNullOrEmpty(Parent); }
        }

        public static ThemeConfiguration Create(string themeName, string themeLocation)
        {
            ThemeConfiguration c = new ThemeConfiguration(themeName);

            // themeLocation is joined directly to the name, so it must end with '/'. When the file
            // does not exist, the object keeps its defaults of no parent and print CSS off.
            string themeConfigPath = HttpContext.Current.Server.MapPath(themeLocation + themeName + "/Theme.config");

            if (File.Exists(themeConfigPath))
            {
                XmlDocument configXml = new XmlDocument();
                configXml.XmlResolver = null;

                configXml.Load(themeConfigPath);

                // The document's root element must be named theme; the attributes are read from
                // it.
                XmlAttributeCollection props = configXml.SelectSingleNode("theme").Attributes;

                XmlAttribute parent = props["parent"];
                if (parent != null)
                    c._parent = parent.Value;

                XmlAttribute enablePrintCSS = props["enablePrintCSS"];
                if (enablePrintCSS != null)
                    c._enablePrintCSS = bool.Parse(enablePrintCSS.Value);
            }
            return c;
        }
    }
}
