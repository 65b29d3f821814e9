using System;
using System.IO;

namespace fblib
{
    /// <summary>
    /// Changes the logo of a ROM file that holds several BIOS images back to back, each of the
    /// size FlashMgr.GetBiosSize reports. A ROM no longer than one image is handled as one image.
    /// </summary>
    public class ChangeLogoMgr4Multi
    {
        private FlashMgr m_FlashMgr = null;

        private ChangeLogoMgr4Single m_SingleMgr = null;

        public ChangeLogoMgr4Multi()
        {
            this.m_FlashMgr = new FlashMgr();
            this.m_SingleMgr = new ChangeLogoMgr4Single();
        }

        /// <summary>
        /// Save the logo in every image
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">new logo</param>
        /// <param name="szTempFilePath">output temp file: the joined images with the new logo</param>
        /// <returns>The first non-zero exit code of the logo tool, 0 when all are done</returns>
        public int SaveLogo(string szRomFilePath, string picFilePath, string szTempFilePath)
        {
            return this.ReplaceLogoInEveryImage(szRomFilePath, picFilePath, szTempFilePath);
        }

        /// <summary>
        /// Extract the logo of the first image to the file
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">output the logo file</param>
        /// <returns>The logo tool's exit code, 0 when done</returns>
        public int ExtractLogo(string szRomFilePath, string picFilePath)
        {
            return this.RetrieveLogoOfFirstImage(szRomFilePath, picFilePath);
        }

        /// <summary>
        /// Replace the logo in each image, and write the joined images to the temp file once all
        /// are done
        /// </summary>
        private int ReplaceLogoInEveryImage(string szRomFilePath, string picFilePath, string szTempFilePath)
        {
            int retVal = 0;
            byte[] arrRom = File.ReadAllBytes(szRomFilePath);
            int iImageSize = this.GetImageSize(arrRom.Length);

            if (iImageSize == 0)
            {
                return this.m_SingleMgr.SaveLogo(szRomFilePath, picFilePath, szTempFilePath);
            }

            string szImageFile = Path.GetTempFileName();
            string szNewImageFile = Path.GetTempFileName();

            try
            {
                using (MemoryStream newRom = new MemoryStream())
                {
                    for (int offset = 0; offset < arrRom.Length; offset += iImageSize)
                    {
                        WriteImage(arrRom, offset, iImageSize, szImageFile);
                        retVal = this.m_SingleMgr.SaveLogo(szImageFile, picFilePath, szNewImageFile);
                        if (retVal != 0)
                        {
                            return retVal;
                        }

                        byte[] arrNewImage = File.ReadAllBytes(szNewImageFile);
                        newRom.Write(arrNewImage, 0, arrNewImage.Length);
                    }

                    File.WriteAllBytes(szTempFilePath, newRom.ToArray());
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
            finally
            {
                File.Delete(szImageFile);
                File.Delete(szNewImageFile);
            }

            return retVal;
        }

        /// <summary>
        /// Extract the logo of the first image
        /// </summary>
        private int RetrieveLogoOfFirstImage(string szRomFilePath, string picFilePath)
        {
            byte[] arrRom = File.ReadAllBytes(szRomFilePath);
            int iImageSize = this.GetImageSize(arrRom.Length);

            if (iImageSize == 0)
            {
                return this.m_SingleMgr.ExtractLogo(szRomFilePath, picFilePath);
            }

            string szImageFile = Path.GetTempFileName();

            try
            {
                WriteImage(arrRom, 0, iImageSize, szImageFile);
                return this.m_SingleMgr.ExtractLogo(szImageFile, picFilePath);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
            finally
            {
                File.Delete(szImageFile);
            }
        }

        /// <summary>
        /// The size of one image, or 0 when the ROM is no longer than one image
        /// </summary>
        private int GetImageSize(int iRomSize)
        {
            uint dwImageSize;

            if (!this.m_FlashMgr.GetBiosSize(out dwImageSize) || iRomSize <= dwImageSize)
            {
                return 0;
            }

            return (int)dwImageSize;
        }

        /// <summary>
        /// Write the image that starts at offset, or what is left of the ROM there, to a file
        /// </summary>
        private static void WriteImage(byte[] arrRom, int offset, int iImageSize, string szImageFile)
        {
            using (FileStream writer = new FileStream(szImageFile, FileMode.Create))
            {
                writer.Write(arrRom, offset, Math.Min(iImageSize, arrRom.Length - offset));
            }
        }
    }
}
