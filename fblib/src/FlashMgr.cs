/*
 * Exposes flash and BIOS operations from NativeFlashBios as a managed class. Each public method
 * forwards to one private method, and most of those call a NativeFlashBios function and turn its
 * output into strings, booleans or status bytes. Every native call sits in a try block that writes
 * the exception message to the console and then rethrows, so failures still reach the caller. The
 * class keeps no state of its own, so this code puts no order on its calls. GetSpecialCaseInfo
 * reads a BIOS_OTHER_INFO block through an unmanaged buffer, and ChangeLogoMgr uses it to choose
 * its logo handler.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Interop.belrizo;

namespace fblib
{
    public class FlashMgr
    {
        public FlashMgr()
        {
        }

        ~FlashMgr()
        {

        }

        #region --Public Methods--

        /// <summary>
        /// Get flash infomation
        /// </summary>
        /// <param name="szFlashType">Flash Type</param>
        /// <param name="szFlashSize">Flash Size</param>
        public void GetFlashInfo(out string szFlashType, out string szFlashSize)
        {
            this.RetrieveFlashInfo(out szFlashType, out szFlashSize);
        }

        /// <summary>
        /// Get bios info
        /// </summary>
        /// <param name="szBiosModalname"></param>
        /// <param name="szBiosPartNumber"></param>
        /// <param name="szBiosVendor"></param>
        public void GetBiosInfo(out string szBiosModalname, out string szBiosPartNumber, out string szBiosVendor)
        {
            this.RetrieveBiosInfo(out szBiosModalname, out szBiosPartNumber, out szBiosVendor);
        }

        /// <summary>
        /// Save the flash
        /// </summary>
        /// <param name="mode">Save Mode for different static settings</param>
        /// <param name="szFilePath"></param>
        /// <returns></returns>
        public byte SaveBios(int mode, string szFilePath)
        {
            return this.SaveCurrentBios(mode, szFilePath);
        }

        /// <summary>
        /// Flash the Bios
        /// </summary>
        /// <param name="szFilePath">flash file</param>
        /// <param name="para">NCB para</param>
        /// <returns></returns>
        public byte FlashBios(int mode, string szFilePath, bool bLoadComsDefault, uint para)
        {
            // bLoadComsDefault and para reach FlashBiosEx unchanged, and the returned byte is the
            // native status.
            return this.FlashCurrentBios(mode, szFilePath, bLoadComsDefault, para);
        }

        /// <summary>
        /// Get flash progress
        /// </summary>
        /// <param name="iAction"></param>
        /// <param name="iProgress"></param>
        /// <param name="iFlag"></param>
        public void GetProgressStatus(ref int iAction, ref int iProgress, ref int iFlag)
        {
            // The three values are passed by reference, so the native call can overwrite the
            // caller's variables directly, and their values on entry are also passed in.
            this.RetrieveProgressStatus(ref iAction, ref iProgress, ref iFlag);
        }

        /// <summary>
        /// Detect it is 9 series board
        /// </summary>
        /// <returns></returns>
        public bool GetIs9SeriesMotherBoard()
        {
            return this.Is9SeriesMB();
        }

        /// <summary>
        /// Get exception status code
        /// </summary>
        /// <returns></returns>
        public byte GetExceptionStatus()
        {
            return this.GetBiosExceptionStatus();
        }

        /// <summary>
        /// Re-calculate the check sum
        /// </summary>
        /// <param name="szFilePath"></param>
        /// <returns></returns>
        public byte ReCalculateChecksumInFile(string szFilePath)
        {
            return this.CalculateChecksumInFile(szFilePath);
        }

        /// <summary>
        /// Detect whether special case
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="szBiosVersion"></param>
        public void CheckBiosSpecialCase(bool flag, string szBiosVersion)
        {
            this.CheckSpecialCase(flag, szBiosVersion);
        }

        /// <summary>
        /// Set the condition flag
        /// </summary>
        /// <param name="dwFlag"></param>
        public void SetBiosConditionFlag(UInt32 dwFlag)
        {
            this.SetConditionFlag(dwFlag);
        }

        /// <summary>
        /// Detect dual bios flag
        /// </summary>
        /// <returns></returns>
        public bool GetIsDualBIOSFlag()
        {
            return this.GetIsDualFlag();
        }

        /// <summary>
        /// Detect the utility supported
        /// </summary>
        /// <returns></returns>
        public bool GetIsUtilityActiveFlag()
        {
            return this.GetIsUtilityActiveInMB();
        }

        #region --byte 45 Configuration--

        /// <summary>
        /// SpecialCaseInfo returns true whenever the native read and the struct conversion
        /// complete; any failure comes back as an exception instead.
        /// </summary>
        public bool GetSpecialCaseInfo(out byte updatemethod, out uint segment, out byte specialerrinfo)
        {
            return SpecialCaseInfo(out updatemethod,out segment,out specialerrinfo);
        }

        #endregion

        public bool GetBiosSize(out uint szFlashSize)
        {
            this.RetrieveBiosSize(out szFlashSize);
            // A size of 0 is the only case that gives false; szFlashSize is still set (to 0) in
            // that case, and native exceptions propagate rather than producing false.
            if(szFlashSize == 0)
            {
                return false;
            }

            return true;
        }

        #endregion

        #region --Private Methods--

        /// <summary>
        /// Get Bios Size
        /// </summary>
        /// <param name="szFlashSize"></param>
        private void RetrieveBiosSize(out uint szFlashSize)
        {
            uint dwFlashsize = 0;
            // Receives the flash model name, which this method discards; only the size is kept.
            StringBuilder strFlashModel = new StringBuilder("", 80);

            try
            {
                NativeFlashBios.Get_Flash_InfoEx(strFlashModel, ref dwFlashsize);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                // throw; rethrows the same exception with its original stack trace after logging,
                // so callers deal with native failures themselves.
                throw;
            }

            szFlashSize = dwFlashsize;
        }

        /// <summary>
        /// Retrieve Flash Information
        /// </summary>
        /// <param name="szFlashType"></param>
        /// <param name="szFlashSize"></param>
        private void RetrieveFlashInfo(out string szFlashType, out string szFlashSize)
        {
            UInt32 dwFlashsize = 0;
            string strFlashSize = string.Empty;
            // Buffer with capacity 80 that Get_Flash_InfoEx fills with the flash model name.
            StringBuilder strFlashModel = new StringBuilder("", 80);

            try
            {
                NativeFlashBios.Get_Flash_InfoEx(strFlashModel, ref dwFlashsize);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            // Turns the byte size from the native call into a bit-count label, e.g. 0x00100000
            // bytes = 1,048,576 bytes = 8,388,608 bits, shown as "8M bits"; any size not listed,
            // including 0, gives "Unknown", while the model name is still returned.
            switch (dwFlashsize)
            {
                case 0x00100000:
                    strFlashSize = "8M bits";
                    break;
                case 0x00200000:
                    strFlashSize = "16M bits";
                    break;
                case 0x00800000:
                    strFlashSize = "64M bits";
                    break;
                case 0x00080000:
                    strFlashSize = "4M bits";
                    break;
                case 0x00060000:
                    strFlashSize = "3M bits";
                    break;
                case 0x00040000:
                    strFlashSize = "2M bits";
                    break;
                case 0x00400000:
                    strFlashSize = "32M bits";
                    break;
                case 0x01000000:
                    strFlashSize = "128M bits";
                    break;
                case 0x02000000:
                    strFlashSize = "256M bits";
                    break;
                case 0x04000000:
                    strFlashSize = "512M bits";
                    break;
                default:
                    strFlashSize = "Unknown";
                    break;
            }

            // Both outputs are set on every path that does not throw, whether or not the size was
            // recognised.
            szFlashType = strFlashModel.ToString();
            szFlashSize = strFlashSize;
        }

        /// <summary>
        /// Retrieve Bios Information
        /// </summary>
        /// <param name="szBiosModalname"></param>
        /// <param name="szBiosPartNumber"></param>
        /// <param name="szBiosVendor"></param>
        private void RetrieveBiosInfo(out string szBiosModalname, out string szBiosPartNumber, out string szBiosVendor)
        {
            int iBiosVendorType = 0;
            string strBiosVendor = string.Empty;
            StringBuilder strBiosModel = new StringBuilder("", 80);
            // Capacity 9 is set for the part-number buffer, while the model name gets 80.
            StringBuilder strBiosPN = new StringBuilder("", 9);

            try
            {
                NativeFlashBios.Get_Bios_InfoEx(strBiosModel, strBiosPN, ref iBiosVendorType);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            // If either string comes back empty, all three outputs are empty, and the vendor code
            // is ignored even if it is valid.
            if (string.IsNullOrEmpty(strBiosModel.ToString())
                || string.IsNullOrEmpty(strBiosPN.ToString()))
            {
                szBiosModalname = string.Empty;
                szBiosPartNumber = string.Empty;
                szBiosVendor = string.Empty;
                return;
            }

            // Type codes 1 to 3 map to vendor names; any other code reports "Unknown BIOS".
            switch ((BIOS_VENDOR_TYPE)iBiosVendorType)
            {
                case BIOS_VENDOR_TYPE.BVT_AWARD: strBiosVendor = "AWARD BIOS"; break;
                case BIOS_VENDOR_TYPE.BVT_AMI: strBiosVendor = "AMI BIOS"; break;
                case BIOS_VENDOR_TYPE.BVT_AMI_UEFI: strBiosVendor = "AMI UEFI BIOS"; break;
                default: strBiosVendor = "Unknown BIOS"; break;
            }

            // The outputs are only filled here once both model and part number are non-empty.
            szBiosModalname = strBiosModel.ToString();
            szBiosPartNumber = strBiosPN.ToString();
            szBiosVendor = strBiosVendor;
        }

        
        /// <summary>
        /// Save the bios to bin file
        /// </summary>
        /// <param name="szFilePath"></param>
        /// <returns></returns>
        private byte SaveCurrentBios(int mode, string szFilePath)
        {
            byte retVal = 0;
            // The path goes to the native call as a StringBuilder, the type its signature takes.
            StringBuilder strFile = new StringBuilder(szFilePath);

            try
            {
                retVal = Interop.belrizo.NativeFlashBios.SaveBiosEx(mode, strFile);

                // Either branch returns the native status byte unchanged; this method does not
                // interpret it.
                if (retVal != 0)
                {
                    return retVal;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Flash bios with bin file
        /// </summary>
        /// <param name="szFilePath"></param>
        /// <param name="para">NCB para</param>
        /// <returns></returns>
        private byte FlashCurrentBios(int mode, string szFilePath, bool bLoadComsDefault, uint para)
        {
            byte retVal = 0;
            StringBuilder strFile = new StringBuilder(szFilePath);

            try
            {
                // The third argument is fixed at true and cannot be changed by callers of
                // FlashBios.
                retVal = Interop.belrizo.NativeFlashBios.FlashBiosEx(mode, strFile, true, bLoadComsDefault, para);
                if (retVal != 0)
                {
                    return retVal;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Retrive the flash progress
        /// </summary>
        /// <param name="iAction"></param>
        /// <param name="iProgress"></param>
        /// <param name="iFlag"></param>
        private void RetrieveProgressStatus(ref int iAction, ref int iProgress, ref int iFlag)
        {
            try
            {
                // Writes the current action, progress and flag values into the caller's variables
                // through the ref parameters.
                Interop.belrizo.NativeFlashBios.Get_Progress_Status(ref iAction, ref iProgress, ref iFlag);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Detect it is 9 series Board
        /// </summary>
        /// <returns></returns>
        private bool Is9SeriesMB()
        {
            // Always returns false.
            return false;
        }

        /// <summary>
        /// Get the exception status
        /// </summary>
        /// <returns></returns>
        private byte GetBiosExceptionStatus()
        {
            byte result = 0;
            try
            {
                // The status byte is returned exactly as the native call gives it, with no
                // mapping.
                result = Interop.belrizo.NativeFlashBios.GetBiosExceptionStatus();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return result;
        }

        /// <summary>
        /// ReCalculate the check sum.
        /// </summary>
        /// <param name="szFilePath"></param>
        /// <returns></returns>
        private byte CalculateChecksumInFile(string szFilePath)
        {
            byte retVal = 0;
            StringBuilder strFile = new StringBuilder(szFilePath);

            try
            {
                // The byte result is passed back unchanged to ReCalculateChecksumInFile.
                retVal = Interop.belrizo.NativeFlashBios.CalculateChecksumInFile(strFile);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Detect whether special case
        /// </summary>
        /// <param name="flag"></param>
        /// <param name="szBiosVersion"></param>
        private void CheckSpecialCase(bool flag, string szBiosVersion)
        {
            // Convert.ToByte maps true to 1 and false to 0 for the native byte parameter.
            byte bFlag = Convert.ToByte(flag);
            StringBuilder szVersion = new StringBuilder(szBiosVersion);

            try
            {
                Interop.belrizo.NativeFlashBios.CheckSpecialCase(bFlag, szVersion);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Set the condition flag
        /// </summary>
        /// <param name="dwFlag"></param>
        private void SetConditionFlag(uint dwFlag)
        {
            try
            {
                // dwFlag is passed through with no range check, so any 32-bit value is accepted
                // here.
                Interop.belrizo.NativeFlashBios.SetConditionFlag(dwFlag);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }
        }

        /// <summary>
        /// Detect dual bios
        /// </summary>
        /// <returns></returns>
        private bool GetIsDualFlag()
        {
            bool retVal = false;
            try
            {
                // The native boolean is returned as is; on an exception nothing is returned and
                // the catch rethrows.
                retVal = Interop.belrizo.NativeFlashBios.IsDualBiosSupported();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Detect Utility
        /// </summary>
        /// <returns></returns>
        private bool GetIsUtilityActiveInMB()
        {
            bool retVal = false;
            try
            {
                // The native boolean is returned as is, with the same log-and-rethrow handling as
                // the other native calls.
                retVal = Interop.belrizo.NativeFlashBios.IsUtilityActiveInMB();
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                throw;
            }

            return retVal;
        }

        /// <summary>
        /// Get Special case from the method configuration
        /// </summary>
        /// <param name="updatemethod"></param>
        /// <param name="segment"></param>
        /// <param name="specialcase"></param>
        /// <returns></returns>
        private bool SpecialCaseInfo(out byte updatemethod, out uint segment, out byte specialcase)
        {
            // Assigned only on the success path; the catch always rethrows, so this is never
            // returned unassigned.
            bool retVal;
            IntPtr pData = IntPtr.Zero;

            BIOS_OTHER_INFO info = new BIOS_OTHER_INFO();
            uint uiSize = 0;

            try
            {
                // The buffer size is the marshaled size of BIOS_OTHER_INFO, including any padding
                // the default sequential layout puts between fields, and the bytes GetOtherInfo
                // writes are read back in that same layout.
                uiSize = (uint)Marshal.SizeOf(info);
                pData = Marshal.AllocHGlobal((int)uiSize);

                // Receives the buffer and its size; whatever bytes it leaves in the buffer are
                // what gets converted below.
                Interop.belrizo.NativeFlashBios.GetOtherInfo(pData, uiSize);

                // Copies the unmanaged bytes into a managed array, so Byte_To_Struct can pin it
                // and rebuild the struct.
                byte[] arrInfo = new byte[uiSize];
                Marshal.Copy(pData, arrInfo, 0, (int)uiSize);

                info = CommonStructConverter.Byte_To_Struct<BIOS_OTHER_INFO>(arrInfo);

                updatemethod = info.bUpdateMethod;

                segment = info.dwCurrentSeg;

                specialcase = info.bSpecialCase;

                retVal = true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);

                // Because out parameters refer to the caller's variables, a caller that catches
                // the rethrown exception finds all three set to zero.
                updatemethod = 0;
                segment = 0;
                specialcase = 0;

                throw;
            }
            finally 
            {
                // Runs on both success and failure, and skips freeing when allocation never
                // happened, for example when Marshal.SizeOf or AllocHGlobal threw and pData stayed
                // zero.
                if (pData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pData);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Define BIOS_OTHER_INFO
        /// </summary>
        public struct BIOS_OTHER_INFO
        {
            /// <summary>
            /// Fields are marshaled in declaration order with the default sequential layout.
            /// SpecialCaseInfo reads only bUpdateMethod, dwCurrentSeg and bSpecialCase, but every
            /// field affects the struct's size and the offsets of those three.
            /// </summary>
            public uint dwBiosSize;
            public byte bBiosIntegrity;
            /// <summary>
            /// Marshaled as four inline bytes, so this field takes a fixed 4 bytes in the layout
            /// rather than a pointer.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] bBiosVersion;
            public byte bUpdateMethod;
            public uint dwCurrentSeg;

            public byte bSpecialCase;
            public byte bPhysicalMemoryMethod;
            public ulong ui64MailboxAddress;
            public uint dwPhysicalMemorySmiNum; 
        }

        #endregion
    }
}
