using System;
using System.IO;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.FManager
{
    /// <summary>
    /// What the catalogues under the data folder (LocalFolder.xml, ChoseAlbum.xml) share: the
    /// document and its lock, load-or-create, save, the root's attributes and the lookup of a
    /// File element by its FullPath. Every access takes the document lock.
    /// </summary>
    public class CatalogueXMLManage
    {
        public const string sFileElement = "File";

        protected readonly object m_Lock = new object();
        protected XmlDocument m_XmlDoc = null;
        private string m_sXmlPath = string.Empty;

        /// <summary>
        /// Loads the catalogue from the data folder, or starts an empty one (version 1).
        /// </summary>
        protected void Load(string dataPath, string fileName, string rootElement)
        {
            lock (m_Lock)
            {
                m_sXmlPath = Path.Combine(dataPath, fileName);
                m_XmlDoc = XmlHelper.LoadOrCreateXmlDocument(m_sXmlPath, rootElement, XmlConstStringDefine.sVersionAttribute, "1");
            }
        }

        protected void Save()
        {
            lock (m_Lock)
            {
                if (m_XmlDoc != null && !string.IsNullOrEmpty(m_sXmlPath))
                {
                    PhoebeGlobalUtil.SaveXml_s(m_XmlDoc, m_sXmlPath);
                }
            }
        }

        public string GetRootAttribute(string name)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc == null)
                {
                    return string.Empty;
                }
                return XmlHelper.GetAttributeValue(m_XmlDoc.DocumentElement, name);
            }
        }

        public void SetRootAttribute(string name, string value)
        {
            lock (m_Lock)
            {
                if (m_XmlDoc != null)
                {
                    XmlHelper.SetAttributeValue(m_XmlDoc.DocumentElement, name, value);
                }
            }
        }

        /// <summary>
        /// The File child of parent with that path (any case); both catalogues name it FullPath.
        /// </summary>
        protected static XmlElement FindFile(XmlElement parent, string filePath)
        {
            if (parent == null || string.IsNullOrEmpty(filePath))
            {
                return null;
            }
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child.Name == sFileElement
                    && string.Equals(XmlHelper.GetAttributeValue(child, XmlConstStringDefine.sLocal_FileElement_FullPathAttribute), filePath, StringComparison.OrdinalIgnoreCase))
                {
                    return (XmlElement)child;
                }
            }
            return null;
        }
    }
}
