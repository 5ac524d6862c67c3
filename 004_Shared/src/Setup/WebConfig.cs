/*
 * Loads an XML configuration file into memory, edits appSettings add entries and system.web
 * elements, and saves back to the same path. Most editing methods call flush right away;
 * setImpersonation does not, so its change reaches disk only on a later flush or another saving
 * edit.
 */
using System.Xml;
using System.IO;

namespace Shared.Setup
{
    public class WebConfig
    {
        private string filePath;
        private XmlDocument document;

        public WebConfig(string filePath)
        {
            this.filePath = filePath;

            document = new XmlDocument();
            // With no resolver, external resources referenced by the file are not fetched during
            // Load.
            document.XmlResolver = null;
            document.Load(filePath);
        }

        public void flush()
        {
            // Resetting the attributes to Normal clears read-only so Save can overwrite the file.
            File.SetAttributes(filePath, FileAttributes.Normal);
            document.Save(filePath);
        }

        public void deleteWebConfigKey(string key)
        {
            XmlNode appSettings = document.SelectSingleNode("configuration/appSettings");
            // The key sits inside a single-quoted XPath literal, so it must not contain an
            // apostrophe; a file without an appSettings section throws here.
            XmlNode node = appSettings.SelectSingleNode("add[@key='" + key + "']");
            if (node != null)
                appSettings.RemoveChild(node);
            flush();
        }

        public void modifyWebConfigKey(string key, string value)
        {
            XmlElement element;
            element = document.CreateElement("add");
            element.SetAttribute("key", key);
            element.SetAttribute("value", value);

            // Replaces the first existing entry for the key or appends a new one.
            XmlUtils.setNode(document, "configuration/appSettings", "add[@key='" + key + "']", element);
            flush();
        }

        public string getWebConfigKey(string key, string defaultValue)
        {
            XmlNode node = document.SelectSingleNode("configuration/appSettings/add[@key='" + key + "']");
            if (node != null)
                return node.Attributes["value"].Value;
            else
                return defaultValue;
        }

        public void setImpersonation(string userName, string password)
        {
            XmlElement element;
            element = document.CreateElement("identity");
            element.SetAttribute("impersonate", "true");
            element.SetAttribute("userName", userName);
            element.SetAttribute("password", password);
            XmlUtils.setNode(document, "configuration/system.web", element);
        }

        public void setAuthentication(string authenticationMode)
        {
            XmlElement element;
            element = document.CreateElement("authentication");
            element.SetAttribute("mode", authenticationMode);
            XmlUtils.setNode(document, "configuration/system.web", element);
            flush();
        }
    }
}
