using System;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// Small helpers over XmlDocument used by the catalogues and by callers that read
    /// PrintParam.xml. A missing attribute reads as an empty string.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Loads path into xmlDoc; false when the file is missing or not well formed.
        /// </summary>
        public static bool LoadXmlDocument(XmlDocument xmlDoc, string path)
        {
            if (xmlDoc == null || string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }
            try
            {
                xmlDoc.Load(path);
                return true;
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog("[XmlHelper] " + path + ": " + ex.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Loads path; a missing or unreadable file gives a new document holding only its root.
        /// </summary>
        public static XmlDocument LoadOrCreateXmlDocument(string path, string rootName)
        {
            return LoadOrCreateXmlDocument(path, rootName, null, null);
        }

        /// <summary>
        /// As above; the root of a new document gets the version attribute when one is given.
        /// </summary>
        public static XmlDocument LoadOrCreateXmlDocument(string path, string rootName, string versionAttribute, string version)
        {
            XmlDocument doc = new XmlDocument();
            if (LoadXmlDocument(doc, path) && doc.DocumentElement != null)
            {
                return doc;
            }
            doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement(rootName);
            if (versionAttribute != null)
            {
                root.SetAttribute(versionAttribute, version);
            }
            doc.AppendChild(root);
            return doc;
        }

        public static string GetAttributeValue(XmlNode node, string name)
        {
            if (node == null || node.Attributes == null)
            {
                return string.Empty;
            }
            XmlAttribute attr = node.Attributes[name];
            if (attr == null)
            {
                return string.Empty;
            }
            return attr.Value;
        }

        public static void SetAttributeValue(XmlNode node, string name, string value)
        {
            XmlElement element = node as XmlElement;
            if (element == null)
            {
                return;
            }
            element.SetAttribute(name, value == null ? string.Empty : value);
        }

        public static XmlNodeList GetNodeList(XmlElement element, string name)
        {
            if (element == null)
            {
                return null;
            }
            return element.GetElementsByTagName(name);
        }
    }
}
