using System;
using System.IO;
using System.Linq;
using Xunit;

// The tests share fbios.ini in the current directory, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fblib.Tests
{
    /// <summary>
    /// Sets up the board of the FBIOS.dll stand-in: fbios.ini and a chip image in the current
    /// directory.
    /// </summary>
    internal static class Board
    {
        public const string ChipFile = "chip.bin";

        /// <summary>
        /// Writes fbios.ini with the given Key=Value lines.
        /// </summary>
        public static void Setup(params string[] lines)
        {
            File.WriteAllLines("fbios.ini", new[] { "[FBIOS]" }.Concat(lines));
        }

        public static string Ini()
        {
            return File.ReadAllText("fbios.ini");
        }

        /// <summary>
        /// A BMP of the given size: 'BM', the size in little endian, then the fill byte.
        /// </summary>
        public static byte[] Bmp(int size, byte fill)
        {
            byte[] bmp = Enumerable.Repeat(fill, size).ToArray();
            bmp[0] = (byte)'B';
            bmp[1] = (byte)'M';
            BitConverter.GetBytes(size).CopyTo(bmp, 2);
            return bmp;
        }

        /// <summary>
        /// A BIOS image of the given size that holds the logo at LogoOffset.
        /// </summary>
        public static byte[] Image(int size, byte[] logo)
        {
            byte[] image = new byte[size];
            logo.CopyTo(image, LogoOffset);
            return image;
        }

        public const int LogoOffset = 0x100;
    }
}
