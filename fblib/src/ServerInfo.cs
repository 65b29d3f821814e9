/*
 * Reads server and model settings from INI files in the application's base directory and downloads
 * files over FTP. The public methods are thin wrappers over private workers. The server list and
 * default index come from the SERVER section of config.ini. ConnectServerFromFtp then loads one
 * numbered section's address, directory and credentials into static fields shared by every
 * instance, and fetches bios.ini. The model lookups read a part-number section of that bios.ini,
 * and the Ex variants also store the ME file name. So downloads only act after a connect, and the
 * ME archive only after an Ex lookup and SetDownloadMeFlashFlag(true).
 */
using Interop.belrizo;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;

namespace fblib
{
    /// <summary>
    /// Retrieve and parse models' information.
    /// </summary>
    public class ServerInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ServerInfo"/> class.
        /// </summary>
        public ServerInfo()
        {
            // The ME archive download stays off until SetDownloadMeFlashFlag(true) is called on
            // this instance.
            m_bDownloadMe = false;
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="ServerInfo"/> class.
        /// </summary>
        ~ServerInfo()
        {
        }

        /// <summary>
        /// Reads only the local config.ini; no network access happens here.
        /// </summary>
        public void GetServerInfoFromFtp(out List<string> szServerInfo, out int iDefault)
        {
            GetServerInfoFromConfigIni(out szServerInfo, out iDefault);
        }

        /// <summary>
        /// Connects to the server from FTP.
        /// </summary>
        /// <param name="iServerSiteIndex">The index of the server site.</param>
        /// <returns>TRUE for success, FALSE for failure</returns>
        public bool ConnectServerFromFtp(int iServerSiteIndex)
        {
            // A negative index, such as the -1 returned by GetServerInfoFromFtp when no default is
            // set, is rejected before any INI read or network call.
            if (iServerSiteIndex < 0)
            {
                return false;
            }

            // Exceptions from ConnectFtpServer, such as a WebException from the FTP download,
            // reach the caller unchanged. True only means the call did not throw, and it is also
            // returned when ConnectFtpServer returns early on a non-FTP URI.
            try
            {
                ConnectFtpServer(iServerSiteIndex);
            }
            catch (Exception)
            {
                throw;
            }

            return true;
        }

        public void GetServerInfoFromHttps()
        {
        }

        public bool ConnectServerFromHttps()
        {
            return false;
        }

        public void GetModelInfo(string szPartNumber, out string szModel, out List<string> szModelVerInfo)
        {
            // Unlike the Ex variants, this does not update the stored ME file name, so a later ME
            // download still uses whatever an earlier Ex lookup stored.
            GetModelInfoFromBiosIni(szPartNumber, out szModel, out szModelVerInfo);
        }

        public void GetModelInfoEx(string szPartNumber, out string szModel, out List<string> szModelVerInfo,
                                   out Dictionary<string, string> daWarnInfo, out Dictionary<string, string> daWarnInfoTitle, out string szBiosVer)
        {
            GetModelInfoFromBiosIniEx(szPartNumber, out szModel, out szModelVerInfo, out daWarnInfo, out daWarnInfoTitle, out szBiosVer);
        }

        public void GetModelInfoEx1(string szPartNumber, string szBiosIniFilePath, out string szModel, out List<string> szModelVerInfo,
                                   out Dictionary<string, string> daWarnInfo, out Dictionary<string, string> daWarnInfoTitle, out string szMeFileName, out string szBiosVer)
        {
            // A null or empty szBiosIniFilePath makes the lookup fall back to bios.ini in the base
            // directory.
            GetModelInfoFromBiosIniEx1(szPartNumber, szBiosIniFilePath, out szModel, out szModelVerInfo, out daWarnInfo, out daWarnInfoTitle, out szMeFileName, out szBiosVer);
        }

        public void DownloadBiosFromInternet(string szPartNumber, int iServerSiteIndex)
        {
            // Both downloads rely on the static server settings set by an earlier
            // ConnectServerFromFtp; without them each returns without doing anything. The BIOS
            // file is fetched first, and an exception from it skips the ME download.
            RetrieveBiosFromInternet(szPartNumber, iServerSiteIndex);

            if (m_bDownloadMe)
            {
                RetrieveMeFlashFromInternet();
            }
        }

        public void SetDownloadMeFlashFlag(bool flag)
        {
            m_bDownloadMe = flag;
        }

        #region Private Function
        private void GetCurrentPath(out string currPath)
        {
            // Every INI and download path is built by plain concatenation onto this value, so all
            // of them assume it ends with a directory separator.
            currPath = AppDomain.CurrentDomain.BaseDirectory;
        }

        private void GetServerInfoFromConfigIni(out List<string> szServerInfo, out int iDefault)
        {
            int i = 0;
            string szCurrentMainFilePath = string.Empty;
            string str = string.Empty;
            // One buffer of MAX_PATH characters is reused for every read. Each
            // GetPrivateProfileString call replaces its contents, and values longer than the
            // buffer come back truncated.
            StringBuilder strBuilder = new StringBuilder(MAX_PATH);
            List<string> serverInfo = new List<string>();

            GetCurrentPath(out szCurrentMainFilePath);
            szCurrentMainFilePath += FB_CONFIG_INI_FILE;

            // Keys are read as 0, 1, 2, ... and the loop stops at the first missing or empty one.
            // With keys 0 and 1 present and 2 absent, the list holds two entries, and any key
            // after such a gap is never read.
            while (true)
            {
                str = i.ToString();
                NativeKernel32Api.GetPrivateProfileString("SERVER", str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                if (strBuilder.Length == 0)
                {
                    break;
                }

                serverInfo.Add(strBuilder.ToString());
                ++i;
            }

            NativeKernel32Api.GetPrivateProfileString("SERVER", "Default", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            if (strBuilder.Length != 0)
            {
                // int.Parse throws FormatException if the Default value is not a number.
                i = int.Parse(strBuilder.ToString());
            }
            else
            {
                // -1 signals that no default server is set; ConnectServerFromFtp rejects it.
                i = -1;
            }

            szServerInfo = serverInfo;
            iDefault = i;
        }

        private void RetrieveBiosFromInternet(string szPartNumber, int iServerSiteIndex)
        {
            string szCurrentMainFilePath = string.Empty;
            string szFileName = string.Empty;

            GetCurrentPath(out szCurrentMainFilePath);

            // Both values are set only by ConnectFtpServer, so before a connect this returns
            // without downloading.
            if ((string.IsNullOrEmpty(m_szAddress)) || (string.IsNullOrEmpty(m_szDirectory)))
            {
                return;
            }

            // For example, part number "ABC12" with site index 2 gives "abc12.2", used both as the
            // remote file name and as the local file name in the base directory. A null part
            // number throws here.
            szFileName = szPartNumber.ToLower() + "." + iServerSiteIndex.ToString();
            string szUri = "ftp://" + m_szAddress + m_szDirectory + "//" + szFileName;

            Uri downloadFileUrl = new Uri(szUri);
            // The scheme check returns quietly instead of throwing, so the caller cannot tell this
            // case from a completed download.
            if (downloadFileUrl.Scheme != Uri.UriSchemeFtp)
            {
                return;
            }

            FtpWebRequest ftpReq = (FtpWebRequest)FtpWebRequest.Create(szUri);
            // Binary mode keeps the file byte-exact, Proxy null bypasses any default proxy, and
            // UsePassive false asks for an active-mode data connection.
            ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpReq.Credentials = new NetworkCredential(m_szUserName, m_szPassword);
            ftpReq.KeepAlive = true;
            ftpReq.UseBinary = true;
            ftpReq.Proxy = null;
            ftpReq.UsePassive = false;

            try
            {
                using FtpWebResponse ftpresp = (FtpWebResponse)ftpReq.GetResponse();
                Stream reader = ftpresp.GetResponseStream();
                using FileStream writer = new FileStream(szCurrentMainFilePath + szFileName, FileMode.Create);
                // The response is copied in 2048-byte chunks until Read returns 0. FileMode.Create
                // overwrites any earlier file of the same name.
                int nbuffSize = 2048;
                byte[] buffer = new byte[nbuffSize];
                int readCount = reader.Read(buffer, 0, nbuffSize);

                while (readCount > 0)
                {
                    writer.Write(buffer, 0, readCount);
                    readCount = reader.Read(buffer, 0, nbuffSize);
                }

                writer.Close();
                ftpresp.Close();
            }
            catch (WebException)
            {
                // A WebException, such as a missing remote file or a failed login, goes on to the
                // caller. The using declarations still close the response and the file.
                throw;
            }
        }

        private void RetrieveMeFlashFromInternet()
        {
            // m_szMeZipFile is set only by the Ex lookups, from the ME key of bios.ini. It stays
            // empty until one of them has run for a part number that has that key.
            if ((string.IsNullOrEmpty(m_szAddress)) || (string.IsNullOrEmpty(m_szDirectory)) || (string.IsNullOrEmpty(m_szMeZipFile)))
            {
                return;
            }

            // The archive is always saved in the temp folder under the fixed RENAME_ME_ZIP name,
            // whatever the remote file is called, and it replaces any previous copy.
            string szMeFlashZip = Path.Combine(Path.GetTempPath(), RENAME_ME_ZIP);

            string szUri = "ftp://" + m_szAddress + m_szDirectory + "//" + m_szMeZipFile;

            Uri downloadFileUrl = new Uri(szUri);
            if (downloadFileUrl.Scheme != Uri.UriSchemeFtp)
            {
                return;
            }

            FtpWebRequest ftpReq = (FtpWebRequest)FtpWebRequest.Create(szUri);
            ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpReq.Credentials = new NetworkCredential(m_szUserName, m_szPassword);
            ftpReq.KeepAlive = true;
            ftpReq.UseBinary = true;
            ftpReq.Proxy = null;
            ftpReq.UsePassive = false;

            try
            {
                using FtpWebResponse ftpresp = (FtpWebResponse)ftpReq.GetResponse();
                Stream reader = ftpresp.GetResponseStream();
                using FileStream writer = new FileStream(szMeFlashZip, FileMode.Create);
                int nbuffSize = 2048;
                byte[] buffer = new byte[nbuffSize];
                int readCount = reader.Read(buffer, 0, nbuffSize);

                while (readCount > 0)
                {
                    writer.Write(buffer, 0, readCount);
                    readCount = reader.Read(buffer, 0, nbuffSize);
                }

                writer.Close();
                ftpresp.Close();
            }
            catch (WebException)
            {
                throw;
            }
        }

        private void ConnectFtpServer(int iServerSiteIndex)
        {
            string szCurrentMainFilePath = string.Empty;
            string szConfigIniFile = string.Empty;
            string szSection = string.Empty;

            StringBuilder szAddress = new StringBuilder(MAX_PATH);
            StringBuilder szDirectory = new StringBuilder(MAX_PATH);
            StringBuilder szUserName = new StringBuilder(MAX_PATH);
            StringBuilder szPassword = new StringBuilder(MAX_PATH);

            GetCurrentPath(out szCurrentMainFilePath);
            szConfigIniFile = szCurrentMainFilePath + FB_CONFIG_INI_FILE;
            // The site index doubles as the INI section name, so index 1 reads the Address,
            // Directory, Username and Password keys of section [1].
            szSection = iServerSiteIndex.ToString();

            NativeKernel32Api.GetPrivateProfileString(szSection, "Address", "", szAddress, MAX_PATH, szConfigIniFile);
            NativeKernel32Api.GetPrivateProfileString(szSection, "Directory", "", szDirectory, MAX_PATH, szConfigIniFile);
            NativeKernel32Api.GetPrivateProfileString(szSection, "Username", "", szUserName, MAX_PATH, szConfigIniFile);
            NativeKernel32Api.GetPrivateProfileString(szSection, "Password", "", szPassword, MAX_PATH, szConfigIniFile);

            // The chosen index is written back as the default before any download. It therefore
            // becomes the default returned by GetServerInfoFromFtp even if the download below
            // fails.
            NativeKernel32Api.WritePrivateProfileString("SERVER", "Default", szSection, szConfigIniFile);

            // These static fields are shared by every instance and are updated before the
            // download. A connect whose download throws still leaves its settings in place for
            // later downloads.
            m_szAddress = szAddress.ToString();
            m_szDirectory = szDirectory.ToString();
            m_szUserName = szUserName.ToString();
            m_szPassword = szPassword.ToString();

            // The remote path is the address, then the directory, then a double slash and
            // bios.ini. The copy below replaces the local bios.ini that the model lookups read.
            string szUri = "ftp://" + szAddress.ToString() + szDirectory.ToString() + "//" + FB_BIOS_INI_FILE;

            Uri downloadFileUrl = new Uri(szUri);
            if (downloadFileUrl.Scheme != Uri.UriSchemeFtp)
            {
                return;
            }

            FtpWebRequest ftpReq = (FtpWebRequest)FtpWebRequest.Create(szUri);
            ftpReq.Method = WebRequestMethods.Ftp.DownloadFile;
            ftpReq.Credentials = new NetworkCredential(szUserName.ToString(), szPassword.ToString());
            ftpReq.KeepAlive = true;
            ftpReq.UseBinary = true;
            ftpReq.Proxy = null;
            ftpReq.UsePassive = false;

            try
            {
                using FtpWebResponse ftpresp = (FtpWebResponse)ftpReq.GetResponse();
                Stream reader = ftpresp.GetResponseStream();
                using FileStream writer = new FileStream(szCurrentMainFilePath + FB_BIOS_INI_FILE, FileMode.Create);
                int nbuffSize = 2048;
                byte[] buffer = new byte[nbuffSize];
                int readCount = reader.Read(buffer, 0, nbuffSize);

                while (readCount > 0)
                {
                    writer.Write(buffer, 0, readCount);
                    readCount = reader.Read(buffer, 0, nbuffSize);
                }

                writer.Close();
                ftpresp.Close();
            }
            catch (WebException)
            {
                throw;
            }
        }

        private void GetModelInfoFromBiosIni(string szPartNumber, out string szModel, out List<string> szModelVerInfo)
        {
            int i = 0;
            string szCurrentMainFilePath = string.Empty;
            string str;
            StringBuilder strBuilder = new StringBuilder(MAX_PATH);
            List<string> biosInfo = new List<string>();

            GetCurrentPath(out szCurrentMainFilePath);
            szCurrentMainFilePath += FB_BIOS_INI_FILE;

            // The section name is the part number itself; its NAME key gives the model name.
            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "NAME", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            szModel = strBuilder.ToString();

            while (true)
            {
                str = i.ToString();
                NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                if (strBuilder.Length == 0)
                {
                    break;
                }

                biosInfo.Add(strBuilder.ToString());
                ++i;
            }

            // Without any numbered version entry the model counts as unknown: the list is null and
            // the name is cleared, even when NAME was present.
            if (biosInfo.Count() <= 0)
            {
                szModelVerInfo = null;
                szModel = string.Empty;
                return;
            }

            szModelVerInfo = biosInfo;
        }

        private void GetModelInfoFromBiosIniEx(string szPartNumber, out string szModel, out List<string> szModelVerInfo,
                                   out Dictionary<string, string> daWarnInfo, out Dictionary<string, string> daWarnInfoTitle, out string szBIOSVer)
        {
            int i = 0;

            string szCurrentMainFilePath = string.Empty;

            int j;
            string str;
            StringBuilder strBuilder = new StringBuilder(MAX_PATH);

            List<string> biosInfo = new List<string>();

            Dictionary<string, string> daInfo = new Dictionary<string, string>();

            GetCurrentPath(out szCurrentMainFilePath);
            szCurrentMainFilePath += FB_BIOS_INI_FILE;

            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "NAME", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            szModel = strBuilder.ToString();

            while (true)
            {
                str = i.ToString();
                NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                if (strBuilder.Length == 0)
                {
                    break;
                }

                biosInfo.Add(strBuilder.ToString());
                ++i;
            }

            // Unlike GetModelInfoFromBiosIni, this does not return early, so the dictionaries, ME
            // name and version below are still filled. With no versions, i is 0 and both
            // dictionaries come back empty.
            if (biosInfo.Count() <= 0)
            {
                szModelVerInfo = null;
                szModel = string.Empty;
            }
            else
            {
                szModelVerInfo = biosInfo;
            }

            j = 0;

            // For each version index j, the values of INFO{j}0, INFO{j}1, ... up to the first
            // missing key are joined, each followed by a newline. For example, INFO10 = a, INFO11
            // = b and INFO12 absent gives key "1" the value "a\nb\n". A version with no lines maps
            // to an empty string.
            while (j < i)
            {
                int k = 0;
                string str1 = string.Empty;

                while (true)
                {
                    // KEY: INFO00, INFO01, INFO02, ....
                    str = string.Format("INFO{0}{1}", j, k);
                    NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                    if (strBuilder.Length == 0)
                    {
                        break;
                    }

                    str1 += string.Format("{0}\n", strBuilder.ToString());
                    ++k;
                }

                // Value
                daInfo.Add(j.ToString(), str1);
                ++j;
            }

            // The copy is needed because daInfo is cleared and reused for the titles right after.
            // Returning daInfo itself would hand back the titles instead of the warning text.
            daWarnInfo = new Dictionary<string, string>(daInfo);
            daInfo.Clear();

            j = 0;
            while (j < i)
            {
                // KEY: INFO0TITLE, INFO1TITLE, INFO2TITLE, ....
                str = string.Format("INFO{0}TITLE", j);
                NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                // Value
                if (strBuilder.Length == 0)
                {
                    // Every version index gets a title entry, empty when its INFO{j}TITLE key is
                    // absent, so both dictionaries have the same keys "0" to i-1.
                    daInfo.Add(j.ToString(), "");
                }
                else
                {
                    daInfo.Add(j.ToString(), strBuilder.ToString());
                }

                ++j;
            }

            daWarnInfoTitle = new Dictionary<string, string>(daInfo);

            // Get ME Info
            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "ME", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            // Stored for RetrieveMeFlashFromInternet. A missing ME key clears it, which makes a
            // later ME download return without doing anything.
            m_szMeZipFile = strBuilder.ToString();

            // Get BIOS Version
            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "BIOSVer0", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            // Only BIOSVer0 is read, however many version entries exist.
            szBIOSVer = strBuilder.ToString();
        }

        private void GetModelInfoFromBiosIniEx1(string szPartNumber, string szBiosIniFilePath, out string szModel, out List<string> szModelVerInfo,
                            out Dictionary<string, string> daWarnInfo, out Dictionary<string, string> daWarnInfoTitle, out string szMeFileName, out string szBiosVer)
        {
            int i = 0;

            string szCurrentMainFilePath = string.Empty;

            int j;
            string str;
            StringBuilder strBuilder = new StringBuilder(MAX_PATH);

            List<string> biosInfo = new List<string>();

            Dictionary<string, string> daInfo = new Dictionary<string, string>();

            // A supplied path is used as the full INI file path, not as a directory.
            if (!string.IsNullOrEmpty(szBiosIniFilePath))
            {
                szCurrentMainFilePath = szBiosIniFilePath;
            }
            else
            {
                GetCurrentPath(out szCurrentMainFilePath);
                szCurrentMainFilePath += FB_BIOS_INI_FILE;
            }

            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "NAME", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            szModel = strBuilder.ToString();

            while (true)
            {
                str = i.ToString();
                NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                if (strBuilder.Length == 0)
                {
                    break;
                }

                biosInfo.Add(strBuilder.ToString());
                ++i;
            }

            if (biosInfo.Count() <= 0)
            {
                szModelVerInfo = null;
                szModel = string.Empty;
            }
            else
            {
                szModelVerInfo = biosInfo;
            }

            j = 0;

            while (j < i)
            {
                int k = 0;
                string str1 = string.Empty;

                while (true)
                {
                    // KEY: INFO00, INFO01, INFO02, ....
                    str = string.Format("INFO{0}{1}", j, k);
                    NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                    if (strBuilder.Length == 0)
                    {
                        break;
                    }

                    str1 += string.Format("{0}\n", strBuilder.ToString());
                    ++k;
                }

                // Value
                daInfo.Add(j.ToString(), str1);
                ++j;
            }

            daWarnInfo = new Dictionary<string, string>(daInfo);
            daInfo.Clear();

            j = 0;
            while (j < i)
            {
                // KEY: INFO0TITLE, INFO1TITLE, INFO2TITLE, ....
                str = string.Format("INFO{0}TITLE", j);
                NativeKernel32Api.GetPrivateProfileString(szPartNumber, str, "", strBuilder, MAX_PATH, szCurrentMainFilePath);

                // Value
                if (strBuilder.Length == 0)
                {
                    daInfo.Add(j.ToString(), "");
                }
                else
                {
                    daInfo.Add(j.ToString(), strBuilder.ToString());
                }

                ++j;
            }

            daWarnInfoTitle = new Dictionary<string, string>(daInfo);

            // Get ME Info
            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "ME", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            m_szMeZipFile = strBuilder.ToString();
            // The same name is stored for a later ME download and also returned to the caller.
            szMeFileName = m_szMeZipFile;

            // Get BIOS Version
            NativeKernel32Api.GetPrivateProfileString(szPartNumber, "BIOSVer0", "", strBuilder, MAX_PATH, szCurrentMainFilePath);
            szBiosVer = strBuilder.ToString();
        }
        #endregion

        #region Private
        /// <summary>
        /// Used as the buffer capacity for every INI read, so longer values are cut short.
        /// </summary>
        private const int MAX_PATH = 255;
        private const string FB_CONFIG_INI_FILE = "config.ini";
        private const string FB_BIOS_INI_FILE = "bios.ini";
        private const string RENAME_ME_ZIP = "IntelMeFlash.zip";

        /// <summary>
        /// Instance state, unlike the static server settings below, so the ME name and the flag
        /// must be set on the same instance that downloads.
        /// </summary>
        private string m_szMeZipFile { get; set; }
        private bool m_bDownloadMe { get; set; }

        // Private Static
        static private string m_szAddress = string.Empty;
        /// <summary>
        /// Static, so a ConnectServerFromFtp on any instance changes the address, directory and
        /// credentials used for downloads on all instances.
        /// </summary>
        static private string m_szDirectory = string.Empty;
        static private string m_szUserName = string.Empty;
        static private string m_szPassword = string.Empty;
        #endregion
    }

    enum BIOS_VENDOR_TYPE
    {
        /// <summary>
        /// The values run from 1 to 4: AWARD is 1, AMI is 2, AMI_UEFI is 3 and MAX_FIELD is 4.
        /// </summary>
        BVT_AWARD = 1,
        BVT_AMI,
        BVT_AMI_UEFI,
        BVT_MAX_FIELD
    }
}
