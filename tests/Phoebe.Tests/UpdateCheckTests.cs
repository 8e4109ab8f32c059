/*
 * Runs the update check against the fixture's server. Each test writes a version.txt and a zipped
 * package into a temp folder that the server publishes. It then starts PhoebeUpdate with the
 * static state and delegates of the automatic or the menu check, and waits on an Outcome that
 * those delegates signal. On a newer version, the automatic path downloads the package and records
 * it in ProgramDownloaded.xml under the temp public data folder. The test then points the
 * updater's static paths at its own install folder and runs UpdateProcess.Update. Dispose resets
 * the static update state and deletes the temp root.
 */
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Xml;
using Com.Zenvalor.Phoebe.NetLink;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.Update;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;
using UpdaterUtil = UpdatePhoebe.PhoebeGlobalUtil;

namespace Phoebe.Tests
{
    /// <summary>
    /// The update check through PhoebeUpdate, set up as MainWindow.AutoUpdate and
    /// UpdatePhoebeProcess.Start set it up (those two and the update window are WPF), against the
    /// update the stand-in publishes; then UpdatePhoebe.exe's UpdateProcess applies the download.
    /// </summary>
    [Collection("Network")]
    public class UpdateCheckTests : IDisposable
    {
        private readonly NetworkFixture m_fixture;
        /// <summary>
        /// The root holds both the published folder and the install folder, so a single delete in
        /// Dispose removes both.
        /// </summary>
        private readonly string m_sRoot;
        /// <summary>
        /// The temp public data folder from UseTempDataFolders. Its Update subfolder is where the
        /// download and ProgramDownloaded.xml appear.
        /// </summary>
        private readonly string m_sPublic;
        private readonly string m_sPublished;

        public UpdateCheckTests(NetworkFixture fixture)
        {
            m_fixture = fixture;
            m_sRoot = Path.Combine(Path.GetTempPath(), "UpdateCheckTests_" + Guid.NewGuid().ToString("N"));
            m_sPublished = Path.Combine(m_sRoot, "published");
            Directory.CreateDirectory(m_sPublished);
            // Makes the server answer update requests from the files this test publishes.
            m_fixture.Server.UpdateFolder = m_sPublished;
            m_sPublic = PhoebeGlobalTests.UseTempDataFolders();
        }

        public void Dispose()
        {
            // sm_UpdateState is static and shared between tests, so it is set back to NoUpdate
            // before the next one runs.
            PhoebeUpdate.sm_UpdateState = UpdateState.NoUpdate;
            try
            {
                Directory.Delete(m_sRoot, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// What the update module reported.
        /// </summary>
        private class Outcome
        {
            public ManualResetEvent Done = new ManualResetEvent(false);
            public UpdateState State = UpdateState.NoUpdate;
            public bool NeedUpdate;
            public string[] Descs;
            /// <summary>
            /// -1 stays here unless m_CheckVersionError runs, so tests can compare against -1 to
            /// show no error was reported.
            /// </summary>
            public int Error = -1;
        }

        private void Publish(Version version, string sPackage, string sEntry, string sText)
        {
            // The first line is the version and the second is the description. The description
            // later shows up as Descs in ProgramDownloaded.xml.
            File.WriteAllLines(Path.Combine(m_sPublished, "version.txt"), new string[] { version.ToString(), "Faster import" });
            // The package is a zip with one entry, sEntry, whose content is sText in UTF-8.
            using (ZipOutputStream zip = new ZipOutputStream(File.Create(Path.Combine(m_sPublished, sPackage))))
            {
                zip.PutNextEntry(new ZipEntry(sEntry));
                byte[] data = System.Text.Encoding.UTF8.GetBytes(sText);
                zip.Write(data, 0, data.Length);
                zip.CloseEntry();
            }
        }

        // The check at start, as MainWindow.AutoUpdate starts it.
        private Outcome AutoCheck()
        {
            Outcome outcome = new Outcome();
            PhoebeUpdate update = new PhoebeUpdate();
            // The static state is set before UpdateManager runs, since it marks this as the
            // automatic check.
            PhoebeUpdate.sm_UpdateState = UpdateState.AUTOCHECK;
            // Both automatic delegates record the state and signal, so either one ends a wait.
            update.m_AutoUpdateDownloadedCompletedDelegate = delegate (UpdateState state, byte[] sRootxml) { outcome.State = state; outcome.Done.Set(); };
            update.m_AutoUpdateMustbeUpdatedDelegate = delegate (UpdateState state, byte[] sRootxml) { outcome.State = state; outcome.Done.Set(); };
            update.UpdateManager();
            // Returns without waiting: the newer-version test expects a signal, while the
            // same-version test expects none.
            return outcome;
        }

        // The check from the menu, as UpdatePhoebeProcess.Start starts it.
        private Outcome MenuCheck()
        {
            Outcome outcome = new Outcome();
            PhoebeUpdate update = new PhoebeUpdate();
            PhoebeUpdate.sm_UpdateState = UpdateState.CheckUpdate;
            update.m_CheckUpdateDelegate = delegate (bool bNeedUpdate, byte[] sRootxml, string[] sDesList) { outcome.NeedUpdate = bNeedUpdate; outcome.Descs = sDesList; outcome.Done.Set(); };
            update.m_CheckVersionError = delegate (int res, string error) { outcome.Error = res; outcome.Done.Set(); };
            update.UpdateManager();
            // The menu check always answers through one of its two delegates, so this waits here
            // and fails after 30 seconds.
            Assert.True(outcome.Done.WaitOne(30000), "no answer");
            return outcome;
        }

        private string DownloadedXml
        {
            get { return Path.Combine(m_sPublic, "Update", "ProgramDownloaded.xml"); }
        }

        [Fact]
        public void NewerVersion_IsDownloadedAndThenAppliedByTheUpdater()
        {
            Version installed = GetVersionfromFile.m_clVersionLocalProgram;
            Version newer = new Version(installed.Major, installed.Minor + 1, 0, 0);
            Publish(newer, "Phoebe.exe.zip", "Phoebe.exe", "new exe");

            Outcome outcome = AutoCheck();
            Assert.True(outcome.Done.WaitOne(30000), "no update offered");
            Assert.Equal(UpdateState.TipUpdate, outcome.State);

            XmlDocument downloaded = new XmlDocument();
            downloaded.Load(DownloadedXml);
            // The download record has status DownloadCompleted, and its Program entry carries the
            // published version, "no" for forced update, the description and the single file path.
            Assert.Equal("DownloadCompleted", downloaded["Downloaded"]["Status"].InnerText);
            XmlNode program = downloaded["Downloaded"]["Program"];
            Assert.Equal(newer.ToString(), program["Version"].InnerText);
            Assert.Equal("no", program["ForceUpdate"].InnerText);
            Assert.Equal("Faster import", program["Descs"].InnerText);
            Assert.Equal("Phoebe.exe", program["Files"]["File"]["Path"].InnerText);

            // UpdatePhoebe.exe /ZenvaLor163 /Phoebe, on an install folder of its own.
            string sInstall = Path.Combine(m_sRoot, "install");
            Directory.CreateDirectory(sInstall);
            File.WriteAllText(Path.Combine(sInstall, "Phoebe.exe"), "old exe");
            // The updater's private static paths are replaced by reflection, so it installs into
            // the test's own folder and reads the download from the temp public folder.
            typeof(UpdaterUtil).GetField("s_AppPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, sInstall);
            typeof(UpdaterUtil).GetField("s_PublicAppDataPath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, m_sPublic);
            UpdatePhoebe.UpdateProcess process = new UpdatePhoebe.UpdateProcess();
            UpdatePhoebe.UpdateInterpreter.StartProgram startProgram;
            process.Update(true, out startProgram);

            // The zip entry has overwritten the old file in the install folder.
            Assert.Equal("new exe", File.ReadAllText(Path.Combine(sInstall, "Phoebe.exe")));
            XmlDocument version = new XmlDocument();
            version.Load(Path.Combine(sInstall, "Update", "Version.xml"));
            Assert.Equal(newer.ToString(), version["Phoebe"]["Program"]["Version"].InnerText);
            // After applying the update, the download record moves on to DeleteCompleted.
            Assert.Equal("DeleteCompleted", process.GetDownloadedXmlStatus("Program"));
            // The downloaded package is cleaned away with the updater's Update\Program folder.
            Assert.Empty(Directory.GetFiles(Path.Combine(m_sPublic, "Update"), "*.zip", SearchOption.AllDirectories));
        }

        [Fact]
        public void SameVersion_NothingToDo()
        {
            Publish(GetVersionfromFile.m_clVersionLocalProgram, "Phoebe.exe.zip", "Phoebe.exe", "same exe");

            // At start: no offer and no download.
            Outcome outcome = AutoCheck();
            // Polls every 100 ms, up to 300 times (30 seconds), while the check is still running
            // in AUTOCHECK.
            for (int i = 0; i < 300 && PhoebeUpdate.sm_UpdateState == UpdateState.AUTOCHECK; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Equal(UpdateState.NoUpdate, PhoebeUpdate.sm_UpdateState);
            // Neither automatic delegate fires for a version equal to the installed one.
            Assert.False(outcome.Done.WaitOne(500));
            Assert.False(File.Exists(DownloadedXml));

            // From the menu: told it is the latest version.
            outcome = MenuCheck();
            // The menu check answers through m_CheckUpdateDelegate with no update needed and no
            // descriptions, rather than through the error delegate.
            Assert.Equal(-1, outcome.Error);
            Assert.False(outcome.NeedUpdate);
            Assert.Null(outcome.Descs);
        }

        [Fact]
        public void UnreachableServer_GivesTheConnectError()
        {
            string sServer = NetLinkManager.ServerAddress;
            // Port 0 lets the system pick a free port. Stopping the listener leaves that port with
            // nothing listening, so connections to it fail.
            System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int nClosedPort = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            NetLinkManager.ServerAddress = "http://127.0.0.1:" + nClosedPort + "/";
            try
            {
                Outcome outcome = MenuCheck();
                // The failed connection is reported as UpdateErrorConnect, and nothing is
                // downloaded.
                Assert.Equal((int)UpdateConnectError.UpdateErrorConnect, outcome.Error);
                Assert.False(File.Exists(DownloadedXml));
            }
            finally
            {
                // ServerAddress is static, so it is restored even when an assertion fails, keeping
                // later tests pointed at the fixture's server.
                NetLinkManager.ServerAddress = sServer;
            }
        }
    }
}
