/*
 * Runs ServerInfo against a live FTP server on the loopback interface. FtpSite starts that server
 * once per test class as a pyftpdlib process on a free port, serving a temporary folder whose bios
 * subfolder holds bios.ini, a BIOS file and an ME zip. Each test's constructor writes config.ini
 * beside the assemblies, naming that port as site 0. ConnectServerFromFtp brings bios.ini next to
 * the assemblies, so it runs before every model lookup and download. It also rewrites config.ini's
 * default, which is why config.ini is rewritten for each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace fblib.Tests
{
    /// <summary>
    /// An FTP site on Debian's pyftpdlib at 127.0.0.1, serving a folder with bios.ini and a BIOS
    /// file, and the config.ini beside the assemblies that names it as site 0.
    /// </summary>
    public sealed class FtpSite : IDisposable
    {
        public const string PartNumber = "DEMO0001";

        /// <summary>
        /// INFO00 and INFO01 become warning 0, INFO1TITLE titles warning 1, ME names the zip, and
        /// the numbered keys list the versions.
        /// </summary>
        public const string BiosIni =
            "[DEMO0001]\nNAME=Demo Board\n0=F1\n1=F2\nINFO00=Back up the BIOS first.\nINFO01=Do not power off.\n"
            + "INFO1TITLE=Warning\nME=me.zip\nBIOSVer0=F2\n";

        /// <summary>
        /// Field initialisers run before the constructor body, so Folder already exists when the
        /// bios subfolder is created inside it.
        /// </summary>
        public readonly string Folder = Directory.CreateTempSubdirectory("fblib-ftp").FullName;

        private readonly Process m_Server;

        private readonly int m_iPort;

        public FtpSite()
        {
            string szSiteFolder = Directory.CreateDirectory(Path.Combine(Folder, "bios")).FullName;
            File.WriteAllText(Path.Combine(szSiteFolder, "bios.ini"), BiosIni);
            File.WriteAllText(Path.Combine(szSiteFolder, "demo0001.0"), "BIOS F2");
            File.WriteAllText(Path.Combine(szSiteFolder, "me.zip"), "ME");

            // Port 0 lets the OS choose a free port; the listener is stopped again so the server
            // can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            m_iPort = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            ProcessStartInfo startInfo = new ProcessStartInfo("/usr/bin/python3");
            // -d makes Folder the FTP root, so the Directory=/bios in config.ini reaches the bios
            // subfolder.
            foreach (string argument in new[] { "-m", "pyftpdlib", "-i", "127.0.0.1", "-p", m_iPort.ToString(), "-u", "fblib", "-P", "secret", "-d", Folder })
            {
                startInfo.ArgumentList.Add(argument);
            }
            // Standard error is redirected and read asynchronously so the server's log output
            // cannot fill the pipe and stall the process.
            startInfo.RedirectStandardError = true;
            m_Server = Process.Start(startInfo);
            m_Server.BeginErrorReadLine();
            WaitForPort(m_iPort);
        }

        /// <summary>
        /// Writes config.ini beside the assemblies, with site 0 on this server and default 1.
        /// </summary>
        public void WriteConfigIni()
        {
            File.WriteAllText(Path.Combine(AppContext.BaseDirectory, "config.ini"),
                "[SERVER]\n0=Local\n1=Spare\nDefault=1\n\n[0]\nAddress=127.0.0.1:" + m_iPort
                + "\nDirectory=/bios\nUsername=fblib\nPassword=secret\n");
        }

        private static void WaitForPort(int iPort)
        {
            // The filter catches failures only while i is below 100, giving 101 attempts 100 ms
            // apart, about 10 seconds; the last failure propagates and fails the fixture.
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", iPort))
                    {
                        return;
                    }
                }
                catch (SocketException) when (i < 100)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            // Waiting for the process to exit before deleting the folder means the server no
            // longer holds it open.
            m_Server.Kill();
            m_Server.WaitForExit();
            Directory.Delete(Folder, true);
        }
    }

    public class ServerInfoTests : IClassFixture<FtpSite>
    {
        private readonly ServerInfo m_ServerInfo = new ServerInfo();

        public ServerInfoTests(FtpSite site)
        {
            // Connect tests change the default in config.ini, so every test starts from Default=1
            // again.
            site.WriteConfigIni();
        }

        private static string Beside(string szFileName)
        {
            return Path.Combine(AppContext.BaseDirectory, szFileName);
        }

        [Fact]
        public void ServerListAndDefaultComeFromConfigIni()
        {
            m_ServerInfo.GetServerInfoFromFtp(out List<string> szServerInfo, out int iDefault);

            Assert.Equal(new[] { "Local", "Spare" }, szServerInfo);
            Assert.Equal(1, iDefault);
        }

        [Fact]
        public void ConnectDownloadsBiosIniAndWritesTheDefault()
        {
            // Deleting it first proves that this connect call downloaded it.
            File.Delete(Beside("bios.ini"));

            Assert.True(m_ServerInfo.ConnectServerFromFtp(0));

            Assert.Equal(FtpSite.BiosIni, File.ReadAllText(Beside("bios.ini")));
            m_ServerInfo.GetServerInfoFromFtp(out List<string> szServerInfo, out int iDefault);
            Assert.Equal(2, szServerInfo.Count);
            // The default was 1 before the connect call; connecting to site 0 rewrote it to 0.
            Assert.Equal(0, iDefault);
        }

        [Fact]
        public void ModelInfoComesFromBiosIni()
        {
            m_ServerInfo.ConnectServerFromFtp(0);

            m_ServerInfo.GetModelInfo(FtpSite.PartNumber, out string szModel, out List<string> szVersions);
            Assert.Equal("Demo Board", szModel);
            Assert.Equal(new[] { "F1", "F2" }, szVersions);

            m_ServerInfo.GetModelInfoEx(FtpSite.PartNumber, out _, out _, out Dictionary<string, string> daWarnInfo,
                                        out Dictionary<string, string> daWarnInfoTitle, out string szBiosVer);
            // INFO00 and INFO01 join into warning 0, each ending in a newline; warning 1 has no
            // INFO lines and is empty, and title 0 is empty because no INFO0TITLE key exists.
            Assert.Equal("Back up the BIOS first.\nDo not power off.\n", daWarnInfo["0"]);
            Assert.Equal("", daWarnInfo["1"]);
            Assert.Equal(new Dictionary<string, string> { { "0", "" }, { "1", "Warning" } }, daWarnInfoTitle);
            Assert.Equal("F2", szBiosVer);

            // The own-bios.ini in the current directory is read in place of the downloaded
            // bios.ini; its ME key comes back as the ME file name.
            File.WriteAllText("own-bios.ini", "[DEMO0001]\nNAME=Own Board\n0=F9\nME=own-me.zip\nBIOSVer0=F9\n");
            m_ServerInfo.GetModelInfoEx1(FtpSite.PartNumber, "own-bios.ini", out szModel, out szVersions, out _, out _,
                                         out string szMeFileName, out szBiosVer);
            Assert.Equal(new[] { "Own Board", "F9", "own-me.zip", "F9" }, new[] { szModel, szVersions[0], szMeFileName, szBiosVer });
        }

        [Fact]
        public void DownloadBringsTheBiosFileAndTheMeZipWhenAsked()
        {
            // Deleting both targets first makes sure the asserts see only this test's downloads.
            string szMeZip = Path.Combine(Path.GetTempPath(), "IntelMeFlash.zip");
            File.Delete(szMeZip);
            File.Delete(Beside("demo0001.0"));
            m_ServerInfo.ConnectServerFromFtp(0);
            m_ServerInfo.GetModelInfoEx(FtpSite.PartNumber, out _, out _, out _, out _, out _);

            m_ServerInfo.DownloadBiosFromInternet(FtpSite.PartNumber, 0);
            Assert.Equal("BIOS F2", File.ReadAllText(Beside("demo0001.0")));
            // Without the flag, only the BIOS file is fetched; after SetDownloadMeFlashFlag(true),
            // me.zip arrives under the temp-folder name.
            Assert.False(File.Exists(szMeZip));

            m_ServerInfo.SetDownloadMeFlashFlag(true);
            m_ServerInfo.DownloadBiosFromInternet(FtpSite.PartNumber, 0);
            Assert.Equal("ME", File.ReadAllText(szMeZip));
        }

        [Fact]
        public void ANegativeSiteIndexIsRefused()
        {
            Assert.False(m_ServerInfo.ConnectServerFromFtp(-1));
        }

        [Fact]
        public void APartNumberThatBiosIniLacksHasNoModel()
        {
            m_ServerInfo.ConnectServerFromFtp(0);

            m_ServerInfo.GetModelInfo("NOSUCH01", out string szModel, out List<string> szVersions);

            Assert.Equal("", szModel);
            // An unknown part number gives an empty model but a null version list rather than an
            // empty one, so callers must check for null.
            Assert.Null(szVersions);
        }
    }
}
