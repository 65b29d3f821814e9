/*
 * Checks ChangeLogoMgr on one-image and two-image ROMs built by Board, and checks that a logo
 * which does not fit is refused. Each board writes a zero chip of ImageSize; FlashMgrTests show
 * GetBiosSize reporting the chip file's length, so the image size is 4096. A 4096-byte ROM is
 * therefore handled as one image, and an 8192-byte ROM splits into two.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace fblib.Tests
{
    public class ChangeLogoMgrTests
    {
        private const int ImageSize = 4096;

        private static readonly byte[] OldLogo = Board.Bmp(64, 0x11);

        private static readonly byte[] NewLogo = Board.Bmp(40, 0x22);

        /// <summary>
        /// The image with the new logo in the old one's place, the rest of that place 0xFF.
        /// </summary>
        private static byte[] WithNewLogo(byte[] image)
        {
            // Cloning leaves the caller's array untouched, so arrFirst and arrSecond can still be
            // reused.
            byte[] expected = (byte[])image.Clone();
            NewLogo.CopyTo(expected, Board.LogoOffset);
            // The old logo is 64 bytes and the new one 40, so 24 bytes of 0xFF fill offsets 0x128
            // through 0x13F.
            Enumerable.Repeat((byte)0xFF, OldLogo.Length - NewLogo.Length).ToArray().CopyTo(expected, Board.LogoOffset + NewLogo.Length);
            return expected;
        }

        private static void SetupBoard(int iUpdateMethod)
        {
            File.WriteAllBytes(Board.ChipFile, new byte[ImageSize]);
            File.WriteAllBytes("new.bmp", NewLogo);
            // This removes a logo.bmp left by an earlier test, which could otherwise satisfy the
            // extraction asserts.
            File.Delete("logo.bmp");
            Board.Setup("Image=" + Board.ChipFile, "UpdateMethod=" + iUpdateMethod);
        }

        [Fact]
        public void SingleImageLogoIsExtractedAndReplaced()
        {
            SetupBoard(0);
            byte[] arrRom = Board.Image(ImageSize, OldLogo);
            File.WriteAllBytes("rom.bin", arrRom);
            ChangeLogoMgr logoMgr = new ChangeLogoMgr();

            Assert.Equal(0, logoMgr.ExtractLogo("rom.bin", "logo.bmp"));
            Assert.Equal(OldLogo, File.ReadAllBytes("logo.bmp"));
            Assert.Equal(0, logoMgr.SaveLogo("rom.bin", "new.bmp", "out.bin"));
            Assert.Equal(WithNewLogo(arrRom), File.ReadAllBytes("out.bin"));
        }

        [Fact]
        public void MultiImageLogoIsExtractedFromTheFirstAndReplacedInEvery()
        {
            SetupBoard(1);
            byte[] arrFirst = Board.Image(ImageSize, OldLogo);
            // The second image carries a different logo (fill 0x33), which shows that extraction
            // reads only the first image while replacement reaches both.
            byte[] arrSecond = Board.Image(ImageSize, Board.Bmp(64, 0x33));
            File.WriteAllBytes("rom.bin", arrFirst.Concat(arrSecond).ToArray());
            ChangeLogoMgr logoMgr = new ChangeLogoMgr();

            Assert.Equal(0, logoMgr.ExtractLogo("rom.bin", "logo.bmp"));
            Assert.Equal(OldLogo, File.ReadAllBytes("logo.bmp"));
            Assert.Equal(0, logoMgr.SaveLogo("rom.bin", "new.bmp", "out.bin"));
            Assert.Equal(WithNewLogo(arrFirst).Concat(WithNewLogo(arrSecond)), File.ReadAllBytes("out.bin"));
        }

        [Fact]
        public void ALogoThatDoesNotFitIsRefusedWithTheToolsCode()
        {
            SetupBoard(0);
            File.WriteAllBytes("rom.bin", Board.Image(ImageSize, OldLogo));
            // One byte longer than the 64-byte old logo, so it cannot fit in the old one's place;
            // the tool's exit code comes back unchanged.
            File.WriteAllBytes("new.bmp", Board.Bmp(OldLogo.Length + 1, 0x22));

            Assert.Equal(11, new ChangeLogoMgr().SaveLogo("rom.bin", "new.bmp", "out.bin"));
        }
    }
}
