/*
 * Drives FlashMgr through fbios.ini and chip.bin written by Board in the current directory. Each
 * test asserts what a call returns and what it writes back into the ini or the chip file. Earlier
 * tests leave both files changed, so every test rewrites the ones it relies on before calling.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace fblib.Tests
{
    public class FlashMgrTests
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own FlashMgr.
        /// </summary>
        private readonly FlashMgr m_FlashMgr = new FlashMgr();

        [Fact]
        public void FlashInfoGivesTheTypeAndTheSizeFromTheTable()
        {
            // 0x40000 bytes is 262144 bytes, which is 2097152 bits, the size listed as "2M bits".
            File.WriteAllBytes(Board.ChipFile, new byte[0x40000]);
            Board.Setup("FlashType=W25Q", "Image=" + Board.ChipFile);

            m_FlashMgr.GetFlashInfo(out string szFlashType, out string szFlashSize);

            Assert.Equal("W25Q", szFlashType);
            Assert.Equal("2M bits", szFlashSize);
            Assert.True(m_FlashMgr.GetBiosSize(out uint dwSize));
            Assert.Equal(0x40000u, dwSize);
        }

        [Fact]
        public void UnlistedSizeIsUnknownAndAMissingChipHasNoSize()
        {
            // 1000 bytes matches no listed size, so it is reported as "Unknown".
            File.WriteAllBytes(Board.ChipFile, new byte[1000]);
            Board.Setup("Image=" + Board.ChipFile);
            m_FlashMgr.GetFlashInfo(out _, out string szFlashSize);
            Assert.Equal("Unknown", szFlashSize);

            // The ini now names a file that does not exist; the size call fails and sets the out
            // value to 0.
            Board.Setup("Image=missing.bin");
            Assert.False(m_FlashMgr.GetBiosSize(out uint dwSize));
            Assert.Equal(0u, dwSize);
        }

        [Fact]
        public void BiosInfoGivesModelPartNumberAndVendor()
        {
            Board.Setup("Model=Demo Board", "PartNumber=DEMO0001", "VendorType=3");

            m_FlashMgr.GetBiosInfo(out string szModel, out string szPartNumber, out string szVendor);

            Assert.Equal("Demo Board", szModel);
            Assert.Equal("DEMO0001", szPartNumber);
            Assert.Equal("AMI UEFI BIOS", szVendor);
        }

        /// <summary>
        /// VendorType values 0 and 4 both fall outside the vendor names, while 3 maps to a name in
        /// the test above.
        /// </summary>
        [Theory]
        [InlineData(0)]
        [InlineData(4)]
        public void UnknownVendorTypeIsUnknownBios(int iVendorType)
        {
            Board.Setup("Model=Demo Board", "PartNumber=DEMO0001", "VendorType=" + iVendorType);

            m_FlashMgr.GetBiosInfo(out _, out _, out string szVendor);

            Assert.Equal("Unknown BIOS", szVendor);
        }

        /// <summary>
        /// Either empty field blanks all three outputs, including the vendor, even though
        /// VendorType=1 is set.
        /// </summary>
        [Theory]
        [InlineData("Model=", "PartNumber=DEMO0001")]
        [InlineData("Model=Demo Board", "PartNumber=")]
        public void AnEmptyModelOrPartNumberBlanksAllThree(string szModelLine, string szPartNumberLine)
        {
            Board.Setup(szModelLine, szPartNumberLine, "VendorType=1");

            m_FlashMgr.GetBiosInfo(out string szModel, out string szPartNumber, out string szVendor);

            Assert.Equal(new[] { "", "", "" }, new[] { szModel, szPartNumber, szVendor });
        }

        [Fact]
        public void SaveBiosWritesTheChipToTheFile()
        {
            // Byte i equals i mod 256, so any shift or partial copy fails the comparison.
            byte[] arrChip = Enumerable.Range(0, 4096).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(Board.ChipFile, arrChip);
            Board.Setup("Image=" + Board.ChipFile);

            Assert.Equal(0, m_FlashMgr.SaveBios(0, "saved.bin"));
            Assert.Equal(arrChip, File.ReadAllBytes("saved.bin"));
        }

        [Fact]
        public void FlashBiosWritesTheFileIntoTheChipAndReportsItsProgress()
        {
            byte[] arrNew = Enumerable.Range(0, 4096).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(Board.ChipFile, new byte[4096]);
            File.WriteAllBytes("new.bin", arrNew);
            Board.Setup("Image=" + Board.ChipFile);
            int iAction = 0, iProgress = 0, iFlag = 0;

            // The last argument, 5, reappears as Para=5 in the ini, along with the two flags
            // checked below.
            Assert.Equal(0, m_FlashMgr.FlashBios(0, "new.bin", false, 5));
            m_FlashMgr.GetProgressStatus(ref iAction, ref iProgress, ref iFlag);

            Assert.Equal(arrNew, File.ReadAllBytes(Board.ChipFile));
            Assert.Equal(new[] { 1, 100, 1 }, new[] { iAction, iProgress, iFlag });
            Assert.Contains("ClearDmi=1", Board.Ini());
            Assert.Contains("LoadCmosDefault=0", Board.Ini());
            Assert.Contains("Para=5", Board.Ini());
        }

        [Fact]
        public void ARefusedFlashReturnsItsCodeAndShowsItInTheExceptionStatus()
        {
            File.WriteAllBytes(Board.ChipFile, new byte[4096]);
            // A 100-byte file against a 4096-byte chip; the test expects a non-zero code, the same
            // code in the exception status, and an unchanged chip.
            File.WriteAllBytes("new.bin", new byte[100]);
            Board.Setup("Image=" + Board.ChipFile);

            byte retVal = m_FlashMgr.FlashBios(0, "new.bin", true, 0);

            Assert.NotEqual(0, retVal);
            Assert.Equal(retVal, m_FlashMgr.GetExceptionStatus());
            Assert.Equal(new byte[4096], File.ReadAllBytes(Board.ChipFile));
        }

        [Fact]
        public void ReCalculateChecksumMakesTheBytesAddUpToZero()
        {
            // The check covers only the byte sum modulo 256, so the content and the 300-byte
            // length are arbitrary; the ini needs no keys.
            File.WriteAllBytes("sum.bin", Enumerable.Range(1, 300).Select(i => (byte)(i * 3)).ToArray());
            Board.Setup();

            Assert.Equal(0, m_FlashMgr.ReCalculateChecksumInFile("sum.bin"));
            Assert.Equal(0, File.ReadAllBytes("sum.bin").Sum(b => b) % 256);
        }

        [Fact]
        public void BoardQueriesAnswerWhatTheBoardIs()
        {
            File.WriteAllBytes(Board.ChipFile, new byte[16]);
            Board.Setup("Image=" + Board.ChipFile, "DualBios=1", "UtilityActive=0", "Exception=4");

            Assert.True(m_FlashMgr.GetIsDualBIOSFlag());
            Assert.False(m_FlashMgr.GetIsUtilityActiveFlag());
            Assert.Equal(4, m_FlashMgr.GetExceptionStatus());
            // Exception=4 is read back first; a successful SaveBios then brings the status back to
            // 0.
            m_FlashMgr.SaveBios(0, "saved.bin");
            Assert.Equal(0, m_FlashMgr.GetExceptionStatus());
        }

        [Fact]
        public void SpecialCaseCallsReachTheBoardAndItsInfoComesBack()
        {
            // The UpdateMethod and CurrentSeg lines come back unchanged through
            // GetSpecialCaseInfo.
            Board.Setup("UpdateMethod=1", "CurrentSeg=4660");

            m_FlashMgr.CheckBiosSpecialCase(true, "F5");
            m_FlashMgr.SetBiosConditionFlag(7);

            Assert.True(m_FlashMgr.GetSpecialCaseInfo(out byte bUpdateMethod, out uint dwSegment, out byte bSpecialCase));
            Assert.Equal(1, bUpdateMethod);
            Assert.Equal(4660u, dwSegment);
            // No ini line sets this value; the test expects 1 after CheckBiosSpecialCase was
            // called with true.
            Assert.Equal(1, bSpecialCase);
            Assert.Contains("SpecialVersion=F5", Board.Ini());
            Assert.Contains("ConditionFlag=7", Board.Ini());
        }
    }
}
