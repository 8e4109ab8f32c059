/*
 * Decodes a Photoshop file's merged image into a 24-bit bitmap, all within the constructor. It
 * checks the header, skips the three length-prefixed sections, and reads each channel into its own
 * plane, either raw or PackBits-unpacked row by row. ToBitmap then combines the planes into
 * pixels. Every multi-byte field is big-endian and read by ReadUInt16 or ReadUInt32, which throw
 * EndOfStreamException on a short file.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// Reads the merged (composite) image of a Photoshop file into a bitmap.
    /// Grayscale, RGB and CMYK at 8 or 16 bits per channel, raw or RLE data.
    /// A file it can't read throws, as the callers expect.
    /// </summary>
    public class PhoebeImagePsd
    {
        private const int MODE_GRAYSCALE = 1;
        private const int MODE_RGB = 3;
        private const int MODE_CMYK = 4;

        private Bitmap m_PSDImage = null;

        public Bitmap PSDImage
        {
            get
            {
                return m_PSDImage;
            }
        }

        public PhoebeImagePsd(string sFilePath)
        {
            using (FileStream stream = new FileStream(sFilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                BinaryReader reader = new BinaryReader(stream);
                // Checks for the signature "8BPS" and version 1. Because of ||, the version is
                // read only when the signature matched.
                if (new string(reader.ReadChars(4)) != "8BPS" || ReadUInt16(reader) != 1)
                {
                    throw new InvalidDataException("Not a PSD file: " + sFilePath);
                }
                // Skips six reserved bytes.
                reader.ReadBytes(6);
                int channels = ReadUInt16(reader);
                int height = (int)ReadUInt32(reader);
                int width = (int)ReadUInt32(reader);
                int depth = ReadUInt16(reader);
                int mode = ReadUInt16(reader);
                if ((depth != 8 && depth != 16) || (mode != MODE_GRAYSCALE && mode != MODE_RGB && mode != MODE_CMYK))
                {
                    throw new NotSupportedException("PSD depth " + depth + " mode " + mode);
                }
                // Colour mode data, image resources, layer and mask information: skipped.
                for (int i = 0; i < 3; i++)
                {
                    // Each section begins with its 32-bit length, so seeking that far past the
                    // current position lands on the next section.
                    stream.Seek(ReadUInt32(reader), SeekOrigin.Current);
                }
                int compression = ReadUInt16(reader);
                int bytesPerSample = depth / 8;
                // This is the bytes per row of one channel; for example, a 16-bit image 100 pixels
                // wide has 200.
                int rowLength = width * bytesPerSample;
                byte[][] planes = new byte[channels][];
                if (compression == 0)
                {
                    for (int c = 0; c < channels; c++)
                    {
                        // Raw data stores each whole plane one after another.
                        planes[c] = reader.ReadBytes(rowLength * height);
                    }
                }
                else if (compression == 1)
                {
                    // RLE data begins with one 16-bit byte count per row for every channel, in
                    // channel-major order, so channel c row y is at index c * height + y.
                    int[] rowSizes = new int[channels * height];
                    for (int i = 0; i < rowSizes.Length; i++)
                    {
                        rowSizes[i] = ReadUInt16(reader);
                    }
                    for (int c = 0; c < channels; c++)
                    {
                        planes[c] = new byte[rowLength * height];
                        for (int y = 0; y < height; y++)
                        {
                            // Each row is unpacked into its own slot of the plane, starting at y *
                            // rowLength.
                            UnpackBits(reader.ReadBytes(rowSizes[c * height + y]), planes[c], y * rowLength, rowLength);
                        }
                    }
                }
                else
                {
                    throw new NotSupportedException("PSD compression " + compression);
                }
                m_PSDImage = ToBitmap(planes, width, height, bytesPerSample, mode);
            }
        }

        private static Bitmap ToBitmap(byte[][] planes, int width, int height, int bytesPerSample, int mode)
        {
            // The bitmap stores each pixel as B, G, R. Channels beyond those the mode uses, such
            // as alpha, are read but not drawn.
            Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
            // Stride is the row length rounded up to a multiple of four bytes. For example, 5
            // pixels take 15 bytes but have a stride of 16, so the buffer and the copy both use
            // the stride.
            byte[] row = new byte[data.Stride];
            for (int y = 0; y < height; y++)
            {
                // The sample at (x, y) sits at (y * width + x) * bytesPerSample, so each 16-bit
                // sample is cut to its top 8 bits.
                for (int x = 0; x < width; x++)
                {
                    // The high byte of a 16-bit sample is the first one (big-endian).
                    int index = (y * width + x) * bytesPerSample;
                    byte r, g, b;
                    if (mode == MODE_GRAYSCALE)
                    {
                        r = g = b = planes[0][index];
                    }
                    else if (mode == MODE_RGB)
                    {
                        r = planes[0][index];
                        g = planes[1][index];
                        b = planes[2][index];
                    }
                    else
                    {
                        // CMYK samples are stored inverted: 255 means no ink.
                        int k = planes[3][index];
                        // For example, cyan stored as 255 with black stored as 128 gives r = 255 *
                        // 128 / 255 = 128, while cyan stored as 0 gives r = 0.
                        r = (byte)(planes[0][index] * k / 255);
                        g = (byte)(planes[1][index] * k / 255);
                        b = (byte)(planes[2][index] * k / 255);
                    }
                    row[x * 3] = b;
                    row[x * 3 + 1] = g;
                    row[x * 3 + 2] = r;
                }
                // Scan0 plus y strides is the start of row y in the locked bits.
                Marshal.Copy(row, 0, new IntPtr(data.Scan0.ToInt64() + (long)y * data.Stride), data.Stride);
            }
            bitmap.UnlockBits(data);
            return bitmap;
        }

        // PackBits: a header n of 0..127 copies n+1 bytes, -1..-127 repeats the next byte 1-n times.
        private static void UnpackBits(byte[] packed, byte[] output, int offset, int length)
        {
            int i = 0;
            int o = offset;
            int end = offset + length;
            while (i < packed.Length && o < end)
            {
                // Casting to sbyte turns the header bytes 128..255 into the negative counts.
                int n = (sbyte)packed[i++];
                if (n >= 0)
                {
                    // The copy is clamped to the bytes left in the input and the room left in the
                    // row. However, i still advances by the full n + 1.
                    int count = Math.Min(n + 1, Math.Min(packed.Length - i, end - o));
                    Array.Copy(packed, i, output, o, count);
                    i += n + 1;
                    o += count;
                }
                else if (n != -128 && i < packed.Length)
                {
                    // This branch is reached for -1..-127 when a byte follows, and -128 is passed
                    // over as a no-op. For example, header 0xFE (-2) repeats the next byte 1 -
                    // (-2) = 3 times.
                    byte value = packed[i++];
                    for (int k = 0; k < 1 - n && o < end; k++)
                    {
                        output[o++] = value;
                    }
                }
            }
        }

        private static int ReadUInt16(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(2);
            if (bytes.Length < 2)
            {
                throw new EndOfStreamException();
            }
            // Reads big-endian, so the bytes 0x01 0x02 give 258.
            return (bytes[0] << 8) | bytes[1];
        }

        private static uint ReadUInt32(BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(4);
            if (bytes.Length < 4)
            {
                throw new EndOfStreamException();
            }
            return (uint)((bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3]);
        }
    }
}
