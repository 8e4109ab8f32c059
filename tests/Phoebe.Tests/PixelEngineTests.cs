/*
 * Tests the native pixel routines reached through AlgorithmImportWrapper: mirroring, gamma and
 * levels, CMYK-style shifts, white balance, histograms, blending and clipping. Run locks a whole
 * bitmap as 32bpp ARGB and hands the routine the scan pointer, the byte size Height * Stride and
 * the width in pixels. It then unlocks the bitmap so GetPixel sees the changed bytes. Make builds
 * the one-row or one-column bitmaps most tests use. Clip and the blend test lock two bitmaps
 * themselves, because those calls take a source buffer and a destination buffer.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Xunit;

namespace Phoebe.Tests
{
    // The native NEImageLibrary (011_NEImageLibrary) through PhotoEdit's AlgorithmImportWrapper, on
    // bitmaps locked as the *Operation classes lock them: 32bpp ARGB, Height * Stride bytes.
    public class PixelEngineTests
    {
        /// <summary>
        /// These are the first three arguments each single-buffer wrapper call here takes; the
        /// lambdas add the bit depth 32 and the routine's own settings.
        /// </summary>
        private delegate bool PixelCall(IntPtr buf, int size, int widthPixels);

        [Fact]
        public void MirrorSwapsThePixels()
        {
            Bitmap wide = Make(2, 1, Color.Red, Color.Blue);
            // Horizontal mirroring swaps left and right, so red then blue becomes blue then red.
            Assert.True(Run(wide, (buf, size, width) => AlgorithmImportWrapper.Mirror(buf, size, width, 32, MirrorType.Horizontal)));
            Assert.Equal(Color.Blue.ToArgb(), wide.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), wide.GetPixel(1, 0).ToArgb());

            Bitmap tall = Make(1, 2, Color.Red, Color.Blue);
            // Vertical mirroring swaps rows, so the column's top and bottom trade colours.
            Assert.True(Run(tall, (buf, size, width) => AlgorithmImportWrapper.Mirror(buf, size, width, 32, MirrorType.Vertical)));
            Assert.Equal(Color.Blue.ToArgb(), tall.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), tall.GetPixel(0, 1).ToArgb());
        }

        [Fact]
        public void GammaAndLevelsChangeTheChosenChannels()
        {
            Bitmap grey = Make(1, 1, Color.FromArgb(128, 128, 128));
            Assert.True(Run(grey, (buf, size, width) => AlgorithmImportWrapper.AdjustBrightnessUsingGamma(buf, size, width, 32, 0, 255, 2.0)));
            Color brighter = grey.GetPixel(0, 0);
            Assert.True(brighter.R > 170 && brighter.R == brighter.G && brighter.G == brighter.B);
            // Alpha stays at 255, so only the colour channels were changed.
            Assert.Equal(255, brighter.A);

            // Black and white points stretch what lies between them; only red changes here.
            Bitmap levels = Make(3, 1, Color.FromArgb(64, 64, 64), Color.FromArgb(128, 128, 128), Color.FromArgb(192, 192, 192));
            // Levels on red only, with black 64 and white 192, send 64 to 0 and 192 to 255. The
            // halfway value 128 maps to 127.5, which reads back as 128. Green and blue keep their
            // inputs.
            Assert.True(Run(levels, (buf, size, width) => AlgorithmImportWrapper.AdjustColorUsingGamma(buf, size, width, 32, ChannelType.R_Channel, 64, 192, 1.0)));
            Assert.Equal(Color.FromArgb(0, 64, 64).ToArgb(), levels.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), levels.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.FromArgb(255, 192, 192).ToArgb(), levels.GetPixel(2, 0).ToArgb());

            // A white point below the black point is refused and leaves the pixels.
            Assert.False(Run(levels, (buf, size, width) => AlgorithmImportWrapper.AdjustBrightnessUsingGamma(buf, size, width, 32, 200, 100, 1.0)));
            // The middle pixel still reads 128 on all three channels after the refused call.
            Assert.Equal(Color.FromArgb(128, 128, 128).ToArgb(), levels.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void CmykAmountsTakeFromTheirOppositeChannels()
        {
            Bitmap bitmap = Make(1, 1, Color.FromArgb(100, 100, 250));
            // Cyan 30 takes 30 from red, magenta -20 adds 20 to green and yellow -10 adds 10 to
            // blue. So 100, 100, 250 becomes 70, 120, 255, with 260 held at 255.
            Assert.True(Run(bitmap, (buf, size, width) => AlgorithmImportWrapper.AdjustColorUsingCMYK(buf, size, width, 32, 30, -20, -10)));
            Assert.Equal(Color.FromArgb(70, 120, 255).ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
        }

        [Fact]
        public void WhiteBalanceMovesATintedGreyTowardsNeutral()
        {
            Bitmap bitmap = Make(2, 1, Color.FromArgb(150, 128, 100), Color.FromArgb(150, 128, 100));
            // Both pixels carry the same tint. The mean of 150, 128 and 100 is 126, the grey that
            // every channel is expected to land near.
            Assert.True(Run(bitmap, (buf, size, width) => AlgorithmImportWrapper.AutoWhiteBalance(buf, size, width, 32)));
            Color pixel = bitmap.GetPixel(1, 0);
            Assert.InRange(pixel.R, 125, 127);
            Assert.InRange(pixel.G, 125, 127);
            Assert.InRange(pixel.B, 125, 127);
        }

        [Fact]
        public void HistogramCountsEachChannel()
        {
            Bitmap bitmap = Make(3, 1, Color.FromArgb(255, 0, 0), Color.FromArgb(255, 0, 0), Color.FromArgb(255, 255, 255));
            // Four tables of 256 counts, one per channel, filled from the native buffer the call
            // returns.
            int[] counts = new int[4 * 256];
            Assert.True(Run(bitmap, (buf, size, width) =>
            {
                IntPtr table = AlgorithmImportWrapper.GetImageHistogram(buf, size, width, 32);
                // Marshal.Copy reads counts.Length ints, so the returned table has to hold at
                // least 1024 of them.
                Marshal.Copy(table, counts, 0, counts.Length);
                return true;
            }));
            // In ChannelType order: luminance, red, green, blue.
            Assert.Equal(2, counts[76]);
            // The two red pixels land at luminance 76 and the white one at 255. Index 256 + 255 is
            // red at 255, shared by all three pixels. Index 2 * 256 is green at 0, for the two red
            // pixels. Index 3 * 256 + 255 is blue at 255, for white alone.
            Assert.Equal(1, counts[255]);
            Assert.Equal(3, counts[256 + 255]);
            Assert.Equal(2, counts[2 * 256]);
            Assert.Equal(1, counts[3 * 256 + 255]);
        }

        [Fact]
        public void BlendMixesTheSourceIntoTheRectangle()
        {
            Bitmap dst = Make(2, 1, Color.Red, Color.Red);
            Bitmap src = Make(1, 1, Color.Blue);
            BitmapData dstData = dst.LockBits(new Rectangle(0, 0, 2, 1), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData srcData = src.LockBits(new Rectangle(0, 0, 1, 1), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // After the two buffers come the destination position x 1, y 0, a one-pixel size and a
            // weight of 0.5, so only the second red pixel is mixed.
            bool result = AlgorithmImportWrapper.ImageBlend(dstData.Scan0, dstData.Height * dstData.Stride, dstData.Width, 32,
                srcData.Scan0, srcData.Height * srcData.Stride, srcData.Width, 32, 1, 0, 1, 1, 0.5);
            dst.UnlockBits(dstData);
            src.UnlockBits(srcData);

            Assert.True(result);
            Assert.Equal(Color.Red.ToArgb(), dst.GetPixel(0, 0).ToArgb());
            Color mixed = dst.GetPixel(1, 0);
            // Half of 255 is 127.5, so red and blue may round either way.
            Assert.InRange(mixed.R, 127, 128);
            Assert.Equal(0, mixed.G);
            Assert.InRange(mixed.B, 127, 128);
        }

        [Fact]
        public void ClipReturnsTheChosenRectangle()
        {
            Bitmap source = new Bitmap(4, 3, PixelFormat.Format32bppArgb);
            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 4; x++)
                {
                    source.SetPixel(x, y, Color.FromArgb(x * 50, y * 50, 7));
                }
            }
            Bitmap clipped = new Bitmap(2, 2, PixelFormat.Format32bppArgb);
            // Clip at (2, 1) with a 2 by 2 destination takes source columns 2 and 3 and rows 1 and
            // 2, where the source pixel at x, y holds x * 50, y * 50, 7. At x 3, the width 2 would
            // reach a fifth column.
            Assert.True(Clip(source, clipped, 2, 1));
            Assert.Equal(Color.FromArgb(100, 50, 7).ToArgb(), clipped.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(150, 100, 7).ToArgb(), clipped.GetPixel(1, 1).ToArgb());

            // A rectangle reaching past the source is refused.
            Assert.False(Clip(source, clipped, 3, 1));
        }

        private static bool Clip(Bitmap source, Bitmap clipped, int x, int y)
        {
            BitmapData srcData = source.LockBits(new Rectangle(0, 0, source.Width, source.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            BitmapData dstData = clipped.LockBits(new Rectangle(0, 0, clipped.Width, clipped.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // The destination height is not passed; its byte size and width are, together with the
            // offset x, y in the source.
            bool result = AlgorithmImportWrapper.Clip(srcData.Scan0, srcData.Height * srcData.Stride, srcData.Width, 32,
                dstData.Scan0, dstData.Height * dstData.Stride, dstData.Width, x, y);
            // Both bitmaps are unlocked before returning, so the caller can read the pixels with
            // GetPixel.
            clipped.UnlockBits(dstData);
            source.UnlockBits(srcData);
            return result;
        }

        // A one-row or one-column bitmap of the given colours.
        private static Bitmap Make(int width, int height, params Color[] colors)
        {
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            for (int i = 0; i < colors.Length; i++)
            {
                // With width 1 the colours run down the single column; otherwise they run along
                // row 0.
                bitmap.SetPixel(width == 1 ? 0 : i, width == 1 ? i : 0, colors[i]);
            }
            return bitmap;
        }

        private static bool Run(Bitmap bitmap, PixelCall call)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
            // Height * Stride covers every row; at 32 bits per pixel a row is Width * 4 bytes, so
            // the size is exactly the pixel data.
            bool result = call(data.Scan0, data.Height * data.Stride, data.Width);
            bitmap.UnlockBits(data);
            return result;
        }
    }
}
