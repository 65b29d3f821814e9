/*
 * Picks a multi-BIOS or single-BIOS logo handler once, when the object is built, and sends every
 * later logo save or extract call to that handler. The constructor creates a FlashMgr and asks it
 * for the BIOS update method. An update method of 0x01 sets isMultiBiosFlag and creates
 * ChangeLogoMgr4Multi. Any other value, or a false result from the query, creates
 * ChangeLogoMgr4Single. Only the chosen handler is created, and the flag alone decides which one
 * SaveLogo and ExtractLogo call, so the handler that was not chosen stays null.
 */
using System;

namespace fblib
{
    public class ChangeLogoMgr
    {
        internal const string FB_CHANGE_LOGO_32_EXE = "ChangeLogo32.exe";
        internal const string FB_CHANGE_LOGO_64_EXE = "ChangeLogo64.exe";

        /// <summary>
        /// Used only by the constructor to run the special-case query; no other member reads it.
        /// </summary>
        private FlashMgr m_FlashMgr = null;

        /// <summary>
        /// Set once in the constructor and true exactly when mMultiMgr was created, so it must stay
        /// in step with which handler field is non-null.
        /// </summary>
        private Boolean isMultiBiosFlag { get; set; }

        ChangeLogoMgr4Multi mMultiMgr { get; set; }
        
        ChangeLogoMgr4Single mSingleMgr { get; set; }

        public ChangeLogoMgr()
        {
            byte updateMethod = 0x00;
            byte bSpecialCaseInfo;
            uint dwBiosSeg = 0;
            bSpecialCaseInfo = 0x00;
            isMultiBiosFlag = false;

            this.m_FlashMgr = new FlashMgr();

            // Exceptions from the query are not caught here, so they leave the constructor and no
            // handler is created.
            if (!m_FlashMgr.GetSpecialCaseInfo(out updateMethod, out dwBiosSeg, out bSpecialCaseInfo))
            {
                this.mSingleMgr = new ChangeLogoMgr4Single();
                return;
            }

            if (updateMethod == 0x01)
            {
                isMultiBiosFlag = true;
                this.mMultiMgr = new ChangeLogoMgr4Multi();
                return;
            }
            else
            {
                this.mSingleMgr = new ChangeLogoMgr4Single();
            }
        }

        ~ChangeLogoMgr()
        {

        }

        /// <summary>
        /// Save the logo
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">new logo</param>
        /// <param name="szTempFilePath">output temp file</param>
        /// <returns></returns>
        public int SaveLogo(string szRomFilePath, string picFilePath, string szTempFilePath)
        {
            // The result is whatever the chosen handler returns; this class adds no checks or
            // mapping of its own.
            int retVal = 0;

            if (isMultiBiosFlag)
            {
                retVal = mMultiMgr.SaveLogo(szRomFilePath, picFilePath, szTempFilePath);
            }
            else
            {
                retVal = mSingleMgr.SaveLogo(szRomFilePath, picFilePath, szTempFilePath);
            }

            return retVal;
        }

        /// <summary>
        /// Extract the logo to the file
        /// </summary>
        /// <param name="szRomFilePath">rom file</param>
        /// <param name="picFilePath">output the logo file</param>
        /// <returns></returns>
        public int ExtractLogo(string szRomFilePath, string picFilePath)
        {
            int retVal = 0;

            if (isMultiBiosFlag)
            {
                retVal = mMultiMgr.ExtractLogo(szRomFilePath, picFilePath);
            }
            else
            {
                retVal = mSingleMgr.ExtractLogo(szRomFilePath, picFilePath);
            }

            return retVal;
        }
    }
}
