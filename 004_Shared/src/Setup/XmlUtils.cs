/*
 * Helpers that insert or replace child nodes, set attributes, and read attribute or child-text
 * values from XML nodes. The readers share one pattern: a missing attribute or child returns the
 * caller's default, while a present value is parsed and throws if it is not a valid Guid or int.
 */
using System;
using System.Xml;

namespace Shared.Setup
{
    public class XmlUtils
    {
        public static void setNode(XmlDocument document, string parentXPath, XmlNode valueNode)
        {
            // The value node's own name serves as the child XPath, so setting an "identity"
            // element replaces the first existing identity child.
            setNode(document, parentXPath, valueNode.Name, valueNode);
        }

        public static void setNode(XmlDocument document, string parentXPath, string childXPath, XmlNode valueNode)
        {
            // parentXPath must match a node, or the next line throws on null; valueNode must come
            // from this document for AppendChild or ReplaceChild to accept it.
            XmlNode parent = document.SelectSingleNode(parentXPath);
            XmlNode child = parent.SelectSingleNode(childXPath);
            // Only the first match of childXPath is replaced; other matching children stay.
            if (child == null)
                parent.AppendChild(valueNode);
            else
                parent.ReplaceChild(valueNode, child);
        }

        public static void setNodeAttribute(XmlDocument document, string nodeXPath, string attributeName, string attributeValue)
        {
            XmlNode node = document.SelectSingleNode(nodeXPath);
            if (node != null)
            {
                // The attribute is only updated, never created, so a missing node or attribute
                // raises an exception.
                if (node.Attributes[attributeName] != null)
                    node.Attributes[attributeName].Value = attributeValue;
                else
                    throw new Exception("Cannot find this attribute");
            }
            else
                throw new Exception("Cannot find node to modify");
        }


        public static string getNodeAttributeAsString(XmlNode node, string attributeName, string defaulValue)
        {
            if (node.Attributes[attributeName] != null)
                return node.Attributes[attributeName].Value;
            else
                return defaulValue;
        }

        public static Guid getNodeAttributeAsGuid(XmlNode node, string attributeName, Guid defaulValue)
        {
            // new Guid throws a FormatException if the text is not a GUID.
            if (node.Attributes[attributeName] != null)
                return new Guid(node.Attributes[attributeName].Value);
            else
                return defaulValue;
        }

        public static int getNodeAttributeAsInt(XmlNode node, string attributeName, int defaulValue)
        {
            if (node.Attributes[attributeName] != null)
                return int.Parse(node.Attributes[attributeName].Value);
            else
                return defaulValue;
        }

        public static Guid getChildNodeInnerGuid(XmlNode node, string childName, Guid defaulValue)
        {
            XmlNode childNode = node.SelectSingleNode(childName);
            // Empty inner text counts as absent here and yields the default, unlike
            // getChildNodeInnerInt, where empty text makes int.Parse throw.
            if ((childNode != null) && (childNode.InnerText != ""))
                return new Guid(childNode.InnerText);
            else
                return defaulValue;
        }

        public static int getChildNodeInnerInt(XmlNode node, string childName, int defaulValue)
        {
            XmlNode childNode = node.SelectSingleNode(childName);
            if (childNode != null)
                return int.Parse(childNode.InnerText);
            else
                return defaulValue;
        }

        public static string getChildNodeInnerText(XmlNode node, string childName, string defaulValue)
        {
            XmlNode childNode = node.SelectSingleNode(childName);
            // InnerText of the first matching child includes the text of all its descendants.
            if (childNode != null)
                return childNode.InnerText;
            else
                return defaulValue;
        }

        public static int getChildNodeInnerInt(XmlNode node, string childName, int defaulValue, XmlNamespaceManager nsmgr)
        {
            // The namespace manager resolves any prefix used in childName; otherwise this matches
            // the overload above.
            XmlNode childNode = node.SelectSingleNode(childName, nsmgr);
            if ( childNode != null )
                return int.Parse(childNode.InnerText);
            else
                return defaulValue;
        }

        public static string getChildNodeInnerText(XmlNode node, string childName, string defaulValue, XmlNamespaceManager nsmgr)
        {
            XmlNode childNode = node.SelectSingleNode(childName, nsmgr);
            if ( childNode != null )
                return childNode.InnerText;
            else
                return defaulValue;
        }

        public static string getElementAttributeAsString(XmlElement element, string attributeName, string defaulValue)
        {
            // Same as the XmlNode attribute readers but typed to XmlElement.
            if (element.Attributes[attributeName] != null)
                return element.Attributes[attributeName].Value;
            else
                return defaulValue;
        }

        public static Guid getElementAttributeAsGuid(XmlElement element, string attributeName, Guid defaulValue)
        {
            if (element.Attributes[attributeName] != null)
                return new Guid(element.Attributes[attributeName].Value);
            else
                return defaulValue;
        }

        public static int getElementAttributeAsInt(XmlElement element, string attributeName, int defaulValue)
        {
            if (element.Attributes[attributeName] != null)
                return int.Parse(element.Attributes[attributeName].Value);
            else
                return defaulValue;
        }
    }
}
