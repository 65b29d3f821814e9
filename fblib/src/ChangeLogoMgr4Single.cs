using System;
using System.Diagnostics;
using System.IO;

namespace fblib
{
    /// <summary>
    /// Changes the logo of a ROM file that holds one BIOS image, through the logo tool in the
    /// program's folder.
    /// </summary>
    public class ChangeLogoMgr4Single
    {
        public ChangeLogoMgr4Single()
        {
        }

        /// <summary>
        /// Save the logo
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">new logo</param>
        /// <param name="szTempFilePath">output temp file: the rom with the new logo</param>
        /// <returns>The logo tool's exit code, 0 when done</returns>
        public int SaveLogo(string szRomFilePath, string picFilePath, string szTempFilePath)
        {
            return this.ReplaceLogo(szRomFilePath, picFilePath, szTempFilePath);
        }

        /// <summary>
        /// Extract the logo to the file
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">output the logo file</param>
        /// <returns>The logo tool's exit code, 0 when done</returns>
        public int ExtractLogo(string szRomFilePath, string picFilePath)
        {
            return this.RetrieveLogo(szRomFilePath, picFilePath);
        }

        /// <summary>
        /// Replace the logo of the rom file, writing the new rom to the temp file
        /// </summary>
        private int ReplaceLogo(string szRomFilePath, string picFilePath, string szTempFilePath)
        {
            return RunChangeLogoTool("/i", szRomFilePath, "/o", szTempFilePath, "/r", picFilePath, "/f");
        }

        /// <summary>
        /// Write the logo of the rom file to the picture file
        /// </summary>
        private int RetrieveLogo(string szRomFilePath, string picFilePath)
        {
            return RunChangeLogoTool("/i", szRomFilePath, "/e", picFilePath, "/f");
        }

        /// <summary>
        /// Run the logo tool, the 64-bit one on a 64-bit OS, and wait for it
        /// </summary>
        /// <param name="arguments">its command line</param>
        /// <returns>its exit code</returns>
        private static int RunChangeLogoTool(params string[] arguments)
        {
            string szToolName = Environment.Is64BitOperatingSystem
                ? ChangeLogoMgr.FB_CHANGE_LOGO_64_EXE
                : ChangeLogoMgr.FB_CHANGE_LOGO_32_EXE;
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, szToolName));
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;

            foreach (string argument in arguments)
            {
                startInfo.ArgumentList.Add(argument);
            }

            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }
    }
}
