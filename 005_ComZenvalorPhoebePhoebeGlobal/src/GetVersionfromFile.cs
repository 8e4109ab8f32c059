/*
 * Reads the local program and resource versions, plus their Files nodes, from an XML file under
 * the application path, once when the class is first used. If the file is missing, the versions
 * keep their defaults and the nodes stay null; if a read fails, fields set before the failure keep
 * their new values and the rest keep theirs.
 */
using System;
using System.IO;
using System.Xml;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
  public static class GetVersionfromFile
  {
    /// <summary>
    /// Relative path; Init rewrites it once by prefixing the application path.
    /// </summary>
    private static string m_sConfigFilePath = "Update\\Version.xml";
    public static Version m_clVersionLocalProgram = new Version("1.0.0.1");
    public static Version m_clVersionLocalResource = new Version("1.0.0.1");
    public static XmlNode m_clXmlDocLocalProgramNode;
    public static XmlNode m_clXmlDocLocalResourceNode;

    /// <summary>
    /// The static constructor runs Init before any field is first read.
    /// </summary>
    static GetVersionfromFile()
    {
      GetVersionfromFile.Init();
    }

    private static void Init()
    {
      XmlDocument xmlDocument1 = new XmlDocument();
      GetVersionfromFile.m_sConfigFilePath = Path.Combine(PhoebeGlobalUtil.GetAppPath(), GetVersionfromFile.m_sConfigFilePath);
      try
      {
        // A missing file is not logged.
        if (!File.Exists(GetVersionfromFile.m_sConfigFilePath))
          return;
        xmlDocument1.Load(GetVersionfromFile.m_sConfigFilePath);
        XmlNode programVersionNode = xmlDocument1.SelectSingleNode("/Phoebe/Program/Version");
        PhoebeGlobalTrace.WriteMsgLog(programVersionNode.InnerText, false);
        // Text such as "1" makes Version throw, and a missing node gives a null reference error;
        // the catch below logs both.
        GetVersionfromFile.m_clVersionLocalProgram = new Version(programVersionNode.InnerText);
        GetVersionfromFile.m_clXmlDocLocalProgramNode = xmlDocument1.SelectSingleNode("/Phoebe/Program/Files");
        XmlNode xmlNode = xmlDocument1.SelectSingleNode("/Phoebe/Resource/Version");
        GetVersionfromFile.m_clVersionLocalResource = new Version(xmlNode.InnerText);
        GetVersionfromFile.m_clXmlDocLocalResourceNode = xmlDocument1.SelectSingleNode("/Phoebe/Resource/Files");
      }
      catch (Exception ex)
      {
        PhoebeGlobalTrace.WriteMsgLog("Load VersionXml Error[" + GetVersionfromFile.m_sConfigFilePath + "]: " + ex.ToString(), true);
      }
    }
  }
}
