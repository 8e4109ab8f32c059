/*
 * Tests for the global helpers: options written to and read back from an XML file, the local
 * program and resource versions read from Update/Version.xml, and a PSD decoded into a bitmap and
 * saved as a JPEG thumbnail. UseTempDataFolders is the shared set-up, and the other test classes
 * call it too. It points both private static data-path fields at a fresh temp folder, so files the
 * code writes land there. Those paths and the options are static state, so every class that
 * touches them is in the AppDataFolder collection, which xUnit runs one test at a time. The PSD
 * test builds its file in memory with MakePsd and WriteBigEndian.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Xml;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Xunit;

namespace Phoebe.Tests
{
    [Collection("AppDataFolder")]
    public class PhoebeGlobalTests
    {
        // The program's data folders, pointed at a temp folder for the tests.
        public static string UseTempDataFolders()
        {
            // A new GUID on each call gives each test its own folder, so a config.xml left by one
            // test is not seen by the next.
            string folder = Path.Combine(Path.GetTempPath(), "PhoebeTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            foreach (string field in new string[] { "s_AppDataPath", "s_PublicAppDataPath" })
            {
                // Both fields are private statics, so they are set through reflection with a null
                // target, and both get the same folder.
                typeof(PhoebeGlobalUtil).GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, folder);
            }
            return folder;
        }

        [Fact]
        public void OptionsAreSavedAndReadBackAndFallBackToDefaults()
        {
            string folder = UseTempDataFolders();
            // The options path is a public static and must be set before LoadOptions, which reads
            // this file and writes it when it is missing.
            OptionsManager.s_XmlFilePath = Path.Combine(folder, "config.xml");

            // No file: the defaults, written to a new file.
            OptionsManager.LoadOptions();
            Assert.True(File.Exists(OptionsManager.s_XmlFilePath));
            Assert.Equal(CloseWindowModes.Mini, OptionsManager.CloseWindowMode_Mode);
            Assert.Equal(UploadPhotoType.COMMON, OptionsManager.Upload_DefaultType);

            OptionsManager.CloseWindowMode_Mode = CloseWindowModes.Exit;
            OptionsManager.Proxy_ServerAddr = "proxy.test";
            OptionsManager.Upload_DefaultType = UploadPhotoType.ORIGINAL;
            // PRINT is never kept as the default upload type.
            OptionsManager.Upload_DefaultType = UploadPhotoType.PRINT;
            // The reload below expects ORIGINAL, so the PRINT assignment just before must leave
            // the earlier value in place.
            OptionsManager.SaveOptions();

            OptionsManager.LoadOptions();
            Assert.Equal(CloseWindowModes.Exit, OptionsManager.CloseWindowMode_Mode);
            Assert.Equal("proxy.test", OptionsManager.Proxy_ServerAddr);
            Assert.Equal(UploadPhotoType.ORIGINAL, OptionsManager.Upload_DefaultType);

            // A malformed file is replaced by the defaults.
            File.WriteAllText(OptionsManager.s_XmlFilePath, "<Phoebe><CloseWindowMode Mode=\"1\"");
            OptionsManager.LoadOptions();
            Assert.Equal(CloseWindowModes.Mini, OptionsManager.CloseWindowMode_Mode);
            Assert.Equal("", OptionsManager.Proxy_ServerAddr);
            // XmlDocument.Load throws on a file that isn't well-formed, so this line fails the
            // test unless LoadOptions rewrote the truncated file as valid XML.
            new XmlDocument().Load(OptionsManager.s_XmlFilePath);
        }

        [Fact]
        public void ProgramVersionIsReadFromTheVersionFile()
        {
            // Version.xml goes under the application path, not the temp data folder, and the test
            // does not remove it afterwards.
            string updateFolder = Path.Combine(PhoebeGlobalUtil.GetAppPath(), "Update");
            Directory.CreateDirectory(updateFolder);
            File.WriteAllText(Path.Combine(updateFolder, "Version.xml"),
                "<Phoebe><Program><Version>2.3.4.5</Version><Files/></Program><Resource><Version>1.2.0.0</Version><Files/></Resource></Phoebe>");
            // Read again as at start, in case an earlier test (the update check) already read it.
            typeof(GetVersionfromFile).GetMethod("Init", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);

            // The two versions come from the Version elements under Program and Resource and are
            // compared as System.Version values.
            Assert.Equal(new Version("2.3.4.5"), GetVersionfromFile.m_clVersionLocalProgram);
            Assert.Equal(new Version("1.2.0.0"), GetVersionfromFile.m_clVersionLocalResource);
        }

        [Fact]
        public void PsdThumbnailIsMadeFromTheMergedImage()
        {
            UseTempDataFolders();
            string photoFolder = Path.Combine(Path.GetTempPath(), "PhoebeTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(photoFolder);
            string psdPath = Path.Combine(photoFolder, "picture.psd");
            // The bytes go to disk because PhoebeImagePsd takes a path.
            File.WriteAllBytes(psdPath, MakePsd(4, 3));

            Bitmap image = new PhoebeImagePsd(psdPath).PSDImage;
            Assert.Equal(4, image.Width);
            Assert.Equal(3, image.Height);
            Color pixel = image.GetPixel(1, 2);
            // At x = 1, y = 2 the builder wrote red 200, green 40 * 1 = 40 and blue 60 * 2 = 120.
            Assert.Equal(200, pixel.R);
            Assert.Equal(1 * 40, pixel.G);
            Assert.Equal(2 * 60, pixel.B);

            // Kept beside the thumbnail cache file, as LoadPsdFile does.
            string cachePath = Path.ChangeExtension(PhoebeGlobalThumbNailManager.GetThumbnailCachePath(psdPath), ".jpg");
            // SaveBitmapFile reports success as a bool, and reopening the file checks that a
            // readable 4-pixel-wide image was written.
            Assert.True(PhoebeGlobalImage.SaveBitmapFile(image, cachePath));
            using (Bitmap saved = new Bitmap(cachePath))
            {
                Assert.Equal(4, saved.Width);
            }

            // Three bytes are too short for a PSD header, so construction should throw, and
            // ThrowsAny accepts any exception type.
            File.WriteAllBytes(psdPath, new byte[] { 1, 2, 3 });
            Assert.ThrowsAny<Exception>(() => new PhoebeImagePsd(psdPath));
        }

        // An 8-bit RGB PSD with RLE data: red 200, green 40 * x, blue 60 * y.
        private static byte[] MakePsd(int width, int height)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter writer = new BinaryWriter(stream);
            // Signature, version 1, six reserved zero bytes, then the channel count 3 as two
            // big-endian bytes.
            writer.Write(new byte[] { (byte)'8', (byte)'B', (byte)'P', (byte)'S', 0, 1, 0, 0, 0, 0, 0, 0, 0, 3 });
            // Height comes before width, each as four big-endian bytes.
            WriteBigEndian(writer, height, 4);
            WriteBigEndian(writer, width, 4);
            // Depth is 8 bits per channel, and colour mode 3 is RGB.
            WriteBigEndian(writer, 8, 2);
            WriteBigEndian(writer, 3, 2);
            // An empty colour mode section, a four-byte image resources section and an empty layer
            // and mask section, so a reader has to use each length to reach the image data.
            WriteBigEndian(writer, 0, 4);
            WriteBigEndian(writer, 4, 4);
            writer.Write(new byte[] { 1, 2, 3, 4 });
            WriteBigEndian(writer, 0, 4);
            // Compression 1 stores each row PackBits-encoded, with a table of row byte counts
            // first.
            WriteBigEndian(writer, 1, 2);
            // There is one entry per row per channel, with channels in the order red, green, blue,
            // so row y of channel c sits at c * height + y.
            byte[][] rows = new byte[3 * height][];
            for (int c = 0; c < 3; c++)
            {
                for (int y = 0; y < height; y++)
                {
                    if (c == 0)
                    {
                        // A PackBits header of 1 - width, read as a signed byte, repeats the next
                        // byte width times. For width 4 the header is 253, that is -3, which gives
                        // four bytes of 200.
                        rows[c * height + y] = new byte[] { (byte)(1 - width), 200 };
                    }
                    else
                    {
                        byte[] row = new byte[width + 1];
                        // A header of width - 1 copies the next width bytes as they are. For width
                        // 4 the header is 3, followed by four literal values.
                        row[0] = (byte)(width - 1);
                        for (int x = 0; x < width; x++)
                        {
                            // The values pass through a byte cast. For 4 by 3 the largest are 40 *
                            // 3 = 120 and 60 * 2 = 120.
                            row[x + 1] = (byte)(c == 1 ? 40 * x : 60 * y);
                        }
                        rows[c * height + y] = row;
                    }
                }
            }
            // All the two-byte row lengths are written before any row data, because the count
            // table precedes the rows.
            foreach (byte[] row in rows)
            {
                WriteBigEndian(writer, row.Length, 2);
            }
            foreach (byte[] row in rows)
            {
                writer.Write(row);
            }
            return stream.ToArray();
        }

        private static void WriteBigEndian(BinaryWriter writer, int value, int size)
        {
            // Writes the low size bytes, most significant first. For example, value 3 with size 2
            // gives 0x00 and then 0x03.
            for (int i = size - 1; i >= 0; i--)
            {
                writer.Write((byte)(value >> (8 * i)));
            }
        }
    }
}
