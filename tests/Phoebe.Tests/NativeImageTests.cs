/*
 * Checks PhoebeGlobalImage.ExtrctRawImageFile, which takes a RAW path and a destination path. It
 * returns 1 after writing the embedded preview JPEG and 0 when it writes nothing. Each test builds
 * a fake RAW file in a fresh temp folder by joining a TIFF header, a lossless sensor-data JPEG and
 * ordinary JPEGs made with System.Drawing, then checks the result byte for byte.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    // The native NEImgUtil library (011_NEImageLibrary) as PhoebeGlobal calls it for RAW thumbnails.
    public class NativeImageTests
    {
        [Fact]
        public void RawPreviewIsTheLargestPictureJpegInTheFile()
        {
            string folder = NewFolder();
            byte[] thumbnail = MakeJpeg(16, 12);
            byte[] preview = MakeJpeg(160, 120);
            string rawPath = Path.Combine(folder, "IMG_0001.CR2");
            // The sensor block is twice the preview's length, so the expected result holds only if
            // the extractor passes over it although it is the largest JPEG-shaped block; the small
            // thumbnail placed before it must be passed over too.
            File.WriteAllBytes(rawPath, Concat(TiffHeader(), thumbnail, LosslessJpeg(preview.Length * 2), preview, new byte[] { 0, 0, 0, 0 }));

            // The thumbnail manager names the extracted file with backslashes.
            string dstPath = folder + "\\preview.jpg";
            Assert.Equal(1, PhoebeGlobalImage.ExtrctRawImageFile(rawPath, dstPath));
            // The file written through the backslash path is read back under the combined path, so
            // both must name the same file.
            Assert.Equal(preview, File.ReadAllBytes(Path.Combine(folder, "preview.jpg")));
        }

        [Fact]
        public void RawWithoutAWholePictureJpegGivesNoFile()
        {
            string folder = NewFolder();
            byte[] preview = MakeJpeg(40, 30);
            // Dropping the last 10 bytes removes the JPEG end-of-image marker, so the file holds
            // no complete picture JPEG.
            byte[] cut = new byte[preview.Length - 10];
            Array.Copy(preview, cut, cut.Length);
            string rawPath = Path.Combine(folder, "DSC_0001.NEF");
            File.WriteAllBytes(rawPath, Concat(TiffHeader(), LosslessJpeg(400), cut));

            string dstPath = Path.Combine(folder, "preview.jpg");
            Assert.Equal(0, PhoebeGlobalImage.ExtrctRawImageFile(rawPath, dstPath));
            Assert.False(File.Exists(dstPath));
            // A source file that does not exist also gives 0 and creates nothing.
            Assert.Equal(0, PhoebeGlobalImage.ExtrctRawImageFile(Path.Combine(folder, "missing.nef"), dstPath));
            Assert.False(File.Exists(dstPath));
        }

        private static string NewFolder()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own
            // folder; nothing deletes it afterwards.
            string folder = Path.Combine(Path.GetTempPath(), "PhoebeTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        private static byte[] MakeJpeg(int width, int height)
        {
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            using (MemoryStream stream = new MemoryStream())
            {
                for (int x = 0; x < width; x++)
                {
                    // Sets one pixel per column along the diagonal; x * height / width stays below
                    // height because x < width, e.g. 159 * 120 / 160 = 119, and x % 256 keeps the
                    // blue value in byte range.
                    bitmap.SetPixel(x, x * height / width, Color.FromArgb(200, 40, x % 256));
                }
                bitmap.Save(stream, ImageFormat.Jpeg);
                return stream.ToArray();
            }
        }

        // Little-endian TIFF header and an empty first IFD, as RAW files start.
        private static byte[] TiffHeader()
        {
            return new byte[] { (byte)'I', (byte)'I', 42, 0, 8, 0, 0, 0, 0, 0, 0, 0, 0, 0 };
        }

        // Sensor data as a lossless JPEG (SOF3), which is no preview.
        private static byte[] LosslessJpeg(int dataLength)
        {
            byte[] head = new byte[] { 0xFF, 0xD8, 0xFF, 0xC3, 0, 11, 8, 0, 16, 0, 16, 1, 1, 0x11, 0, 0xFF, 0xDA, 0, 8, 1, 1, 0, 1, 0, 0 };
            byte[] data = new byte[dataLength];
            for (int i = 0; i < data.Length; i++)
            {
                // i % 255 never reaches 0xFF, so the data holds no byte that could start a JPEG
                // marker.
                data[i] = (byte)(i % 255);
            }
            return Concat(head, data, new byte[] { 0xFF, 0xD9 });
        }

        private static byte[] Concat(params byte[][] parts)
        {
            MemoryStream stream = new MemoryStream();
            foreach (byte[] part in parts)
            {
                // Parts are written in argument order, so the file layout follows the order of the
                // arguments.
                stream.Write(part, 0, part.Length);
            }
            return stream.ToArray();
        }
    }
}
