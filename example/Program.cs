/*
 * Exercises fblib's flash, logo and server managers in sequence against the board in the current
 * directory, printing each result. SaveBios produces backup.bin, and the checksum, flash and both
 * logo calls all read that file, so the save has to come first. The part number from GetBiosInfo
 * is then reused for the FTP model lookup and for the download, which links the board to the
 * server's bios.ini.
 */
using System;
using System.Collections.Generic;
using System.IO;

using fblib;

namespace example
{
    /// <summary>
    /// Calls fblib as the flash utility would, printing what each call returns. run.sh sets up the
    /// board (fbios.ini and chip.bin in the current directory), new.bmp, and the FTP site.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            FlashMgr flashMgr = new FlashMgr();

            flashMgr.GetFlashInfo(out string szFlashType, out string szFlashSize);
            flashMgr.GetBiosSize(out uint dwBiosSize);
            Console.WriteLine("Flash: {0}, {1} ({2} bytes)", szFlashType, szFlashSize, dwBiosSize);

            flashMgr.GetBiosInfo(out string szModel, out string szPartNumber, out string szVendor);
            Console.WriteLine("BIOS: {0}, part number {1}, {2}", szModel, szPartNumber, szVendor);

            // Any failure here leaves the later calls working on a missing or stale backup.bin.
            Console.WriteLine("SaveBios to backup.bin: {0}", flashMgr.SaveBios(0, "backup.bin"));
            // The file is rewritten in place; FlashMgrTests expect its bytes to sum to 0 modulo
            // 256 afterwards.
            Console.WriteLine("ReCalculateChecksumInFile backup.bin: {0}", flashMgr.ReCalculateChecksumInFile("backup.bin"));

            Console.WriteLine("FlashBios backup.bin: {0}", flashMgr.FlashBios(0, "backup.bin", false, 0));
            int iAction = 0, iProgress = 0, iFlag = 0;
            // The parameters are ref, so the three locals must be initialised first; FlashMgrTests
            // expect action 1, 100% and flag 1 after a finished flash.
            flashMgr.GetProgressStatus(ref iAction, ref iProgress, ref iFlag);
            Console.WriteLine("Progress: action {0}, {1}%, done {2}", iAction, iProgress, iFlag);

            // FlashMgrTests show the exception status holding a refused call's code, with a later
            // successful call resetting it to 0.
            Console.WriteLine("Exception status: {0}, dual BIOS: {1}, utility active: {2}, 9 series: {3}",
                flashMgr.GetExceptionStatus(), flashMgr.GetIsDualBIOSFlag(), flashMgr.GetIsUtilityActiveFlag(), flashMgr.GetIs9SeriesMotherBoard());

            // Per FlashMgrTests, these two calls record SpecialVersion and ConditionFlag in
            // fbios.ini before GetSpecialCaseInfo reads the board back.
            flashMgr.CheckBiosSpecialCase(true, "F2");
            flashMgr.SetBiosConditionFlag(1);
            flashMgr.GetSpecialCaseInfo(out byte bUpdateMethod, out uint dwSegment, out byte bSpecialCase);
            Console.WriteLine("Special case: update method {0}, segment {1}, special case {2}", bUpdateMethod, dwSegment, bSpecialCase);

            ChangeLogoMgr logoMgr = new ChangeLogoMgr();
            // Arguments are evaluated left to right, so ExtractLogo has already written logo.bmp
            // when FileInfo reads its length; if no file was written, Length throws.
            Console.WriteLine("ExtractLogo to logo.bmp: {0} ({1} bytes)", logoMgr.ExtractLogo("backup.bin", "logo.bmp"), new FileInfo("logo.bmp").Length);
            // ChangeLogoMgrTests show a logo longer than the old one being refused with the tool's
            // code 11.
            Console.WriteLine("SaveLogo new.bmp to newlogo.bin: {0}", logoMgr.SaveLogo("backup.bin", "new.bmp", "newlogo.bin"));

            ServerInfo serverInfo = new ServerInfo();
            serverInfo.GetServerInfoFromFtp(out List<string> szServerInfo, out int iDefault);
            Console.WriteLine("Server sites: {0}; default {1}", string.Join(", ", szServerInfo), iDefault);
            // This brings bios.ini beside the assemblies and resets config.ini's default to site
            // 0, so it must precede GetModelInfoEx.
            Console.WriteLine("ConnectServerFromFtp 0: {0}", serverInfo.ConnectServerFromFtp(0));

            serverInfo.GetModelInfoEx(szPartNumber, out string szName, out List<string> szVersions,
                out Dictionary<string, string> daWarnInfo, out Dictionary<string, string> daWarnInfoTitle, out string szBiosVer);
            // The indexers throw KeyNotFoundException when the key is absent, and Trim removes the
            // trailing newline that joins the warning lines.
            Console.WriteLine("Model {0}: versions {1}; latest {2}; {3}: {4}", szName, string.Join(", ", szVersions), szBiosVer,
                daWarnInfoTitle["0"], daWarnInfo["0"].Trim());

            // Without this flag, ServerInfoTests show the download skipping the ME zip.
            serverInfo.SetDownloadMeFlashFlag(true);
            serverInfo.DownloadBiosFromInternet(szPartNumber, 0);
            // The download lands beside the assemblies as the lowercased part number with ".0"; if
            // it is missing, FileInfo.Length throws.
            string szBiosFile = Path.Combine(AppContext.BaseDirectory, szPartNumber.ToLower() + ".0");
            Console.WriteLine("Downloaded {0}: {1} bytes, and the ME zip: {2}", szBiosFile, new FileInfo(szBiosFile).Length,
                File.Exists(Path.Combine(Path.GetTempPath(), "IntelMeFlash.zip")));
        }
    }
}
