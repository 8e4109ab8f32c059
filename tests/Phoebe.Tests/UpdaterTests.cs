/*
 * Tests that apply program update packages inside a throwaway folder tree. The constructor builds
 * a unique temporary root with an install folder and a public folder, and points
 * PhoebeGlobalUtil's private static path fields at them through reflection. Each test writes the
 * current install files, builds packages with MakeZip and lists them in ProgramDownloaded.xml with
 * WriteDownloadedXml. It then runs UpdateProcess.Update and inspects the install folder and the
 * download status. Dispose removes the whole root.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using ICSharpCode.SharpZipLib.Zip;
using UpdatePhoebe;
using Xunit;

namespace Phoebe.Tests
{
    /// <summary>
    /// Applies program update packages the way UpdateInterpreter.UpdateProgramThread does, with the
    /// install folder and the public data folder pointed at a temporary folder.
    /// </summary>
    public class UpdaterTests : IDisposable
    {
        private string m_sRoot;
        private string m_sInstall;
        private string m_sPublic;

        public UpdaterTests()
        {
            // The "N" format gives 32 hex digits without hyphens, so each test instance gets its
            // own root and tests never share files.
            m_sRoot = Path.Combine(Path.GetTempPath(), "UpdaterTests_" + Guid.NewGuid().ToString("N"));
            m_sInstall = Path.Combine(m_sRoot, "install");
            m_sPublic = Path.Combine(m_sRoot, "public");
            Directory.CreateDirectory(m_sInstall);
            // Creating Update\Program here lets MakeZip write packages straight into it; the first
            // test later asserts that this folder is gone.
            Directory.CreateDirectory(Path.Combine(m_sPublic, "Update", "Program"));
            // PhoebeGlobalUtil caches both folders on first use; fill the caches with ours.
            SetStatic("s_AppPath", m_sInstall);
            SetStatic("s_PublicAppDataPath", m_sPublic);
        }

        public void Dispose()
        {
            try
            {
                // The delete is recursive, and any error is swallowed so a cleanup problem never
                // turns a passing test into a failure.
                Directory.Delete(m_sRoot, true);
            }
            catch (Exception)
            {
            }
        }

        private static void SetStatic(string name, string value)
        {
            // The target is null because the field is static; a misspelled name makes GetField
            // return null, and SetValue then throws.
            typeof(PhoebeGlobalUtil).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
        }

        private void MakeZip(string name, params string[] nameAndText)
        {
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(m_sPublic, "Update", "Program", name))))
            {
                // The arguments alternate entry name and text, so ("a", "x", "b", "y") makes two
                // entries; an odd count indexes past the end on the last pair.
                for (int i = 0; i < nameAndText.Length; i += 2)
                {
                    zip.PutNextEntry(new ZipEntry(nameAndText[i]));
                    // Encoding.UTF8.GetBytes writes no byte order mark, so File.ReadAllText on the
                    // extracted file returns exactly this text.
                    byte[] data = System.Text.Encoding.UTF8.GetBytes(nameAndText[i + 1]);
                    zip.Write(data, 0, data.Length);
                    zip.CloseEntry();
                }
            }
        }

        // Each file is a Path (under the install folder) and a Source (package under the public folder).
        private void WriteDownloadedXml(params string[] pathAndSource)
        {
            string files = "";
            for (int i = 0; i < pathAndSource.Length; i += 2)
            {
                // Values are concatenated without XML escaping, so names must not contain
                // characters such as < or &; the Source is relative to the public folder.
                files += "<File><Path>" + pathAndSource[i] + "</Path><Source>Update\\Program\\" + pathAndSource[i + 1] + "</Source><Version>2.1.0.0</Version></File>";
            }
            // The DownloadCompleted status is the value the first test checks before calling
            // Update.
            File.WriteAllText(Path.Combine(m_sPublic, "Update", "ProgramDownloaded.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><Downloaded><Status>DownloadCompleted</Status><Program><Version>2.1.0.0</Version>" +
                "<ForceUpdate>yes</ForceUpdate><Descs><Desc>Fixes</Desc></Descs><Files>" + files + "</Files></Program></Downloaded>");
        }

        private string Read(string name)
        {
            return File.ReadAllText(Path.Combine(m_sInstall, name));
        }

        [Fact]
        public void ProgramPackage_ReplacesFilesAndWritesVersion()
        {
            File.WriteAllText(Path.Combine(m_sInstall, "Phoebe.exe"), "old exe");
            File.WriteAllText(Path.Combine(m_sInstall, "PhotoEdit.dll"), "old dll");
            File.WriteAllText(Path.Combine(m_sInstall, "Keep.txt"), "keep");
            MakeZip("Package.zip", "Phoebe.exe", "new exe", "PhotoEdit.dll", "new dll");
            WriteDownloadedXml("Phoebe.exe", "Package.zip", "PhotoEdit.dll", "Package.zip");

            UpdateProcess process = new UpdateProcess();
            Assert.Equal("DownloadCompleted", process.GetDownloadedXmlStatus("Program"));
            UpdateInterpreter.StartProgram startProgram;
            process.Update(true, out startProgram);

            Assert.Equal("new exe", Read("Phoebe.exe"));
            Assert.Equal("new dll", Read("PhotoEdit.dll"));
            // Keep.txt is not listed in the XML, so files outside the package must stay as they
            // were.
            Assert.Equal("keep", Read("Keep.txt"));
            XmlDocument version = new XmlDocument();
            version.Load(Path.Combine(m_sInstall, "Update", "Version.xml"));
            Assert.Equal("2.1.0.0", version["Phoebe"]["Program"]["Version"].InnerText);
            // Both listed files come from one zip, yet Version.xml records one File entry for each
            // Path.
            Assert.Equal(2, version["Phoebe"]["Program"]["Files"].ChildNodes.Count);
            // The backup and the downloaded package are cleaned away and the client is started next.
            Assert.False(Directory.Exists(Path.Combine(m_sInstall, "ProgramBackup")));
            Assert.False(Directory.Exists(Path.Combine(m_sPublic, "Update", "Program")));
            Assert.Equal("DeleteCompleted", process.GetDownloadedXmlStatus("Program"));
            Assert.Equal(UpdateInterpreter.StartProgram.Phoebe, startProgram);
        }

        [Fact]
        public void BrokenPackage_RestoresInstallFolderFromBackup()
        {
            File.WriteAllText(Path.Combine(m_sInstall, "Phoebe.exe"), "old exe");
            File.WriteAllText(Path.Combine(m_sInstall, "PhotoEdit.dll"), "old dll");
            // The first package is applied before the second turns out not to be a zip.
            MakeZip("Phoebe.zip", "Phoebe.exe", "new exe");
            // The name ends in .zip but the contents are plain text, so reading it as a zip fails
            // after Phoebe.zip has already been applied.
            File.WriteAllText(Path.Combine(m_sPublic, "Update", "Program", "PhotoEdit.zip"), "not a zip file");
            WriteDownloadedXml("Phoebe.exe", "Phoebe.zip", "PhotoEdit.dll", "PhotoEdit.zip");

            UpdateProcess process = new UpdateProcess();
            UpdateInterpreter.StartProgram startProgram;
            process.Update(true, out startProgram);

            Assert.Equal("old exe", Read("Phoebe.exe"));
            Assert.Equal("old dll", Read("PhotoEdit.dll"));
            // Exactly two entries means only the original files remain: no backup folder, no
            // Update folder and no extra extracted files.
            Assert.Equal(2, Directory.GetFileSystemEntries(m_sInstall).Length);
            // The status reaches DeleteCompleted even after the failed install, so the downloaded
            // packages are discarded.
            Assert.Equal("DeleteCompleted", process.GetDownloadedXmlStatus("Program"));
        }
    }
}
