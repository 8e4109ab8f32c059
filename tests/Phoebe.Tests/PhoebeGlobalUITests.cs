/*
 * Tests two UI-side helpers: the blocked-word check on album names, and thumbnail encoding with a
 * text watermark as the watermark preview uses it. The keyword test edits the word list file
 * beside the application. It clears the private static cache through reflection so the edited file
 * is read, then restores both in finally so that later tests see the shipped list. The watermark
 * test works in a temp data folder from PhoebeGlobalTests.UseTempDataFolders and shares the
 * AppDataFolder collection with it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhoebeGlobalUI;
using Com.Zenvalor.Phoebe.ServerAPI;
using Xunit;

namespace Phoebe.Tests
{
    [Collection("AppDataFolder")]
    public class PhoebeGlobalUITests
    {
        [Fact]
        public void AlbumNameWithABlockedWordIsRefused()
        {
            string listPath = Path.Combine(PhoebeGlobalUtil.GetAppPath(), KeyWordsManage.s_KeyWordsFileName);
            string shipped = File.ReadAllText(listPath);
            FieldInfo cache = typeof(KeyWordsManage).GetField("s_KeyWords", BindingFlags.NonPublic | BindingFlags.Static);
            try
            {
                // The added word sits on its own line, and the second line starts with #.
                File.WriteAllText(listPath, shipped + "forbidden\n# comment\n");
                cache.SetValue(null, null);

                // These checks show that plain text passes, that matching ignores case and finds
                // the word inside a longer name, and that a line starting with # is not taken as a
                // blocked word.
                Assert.False(KeyWordsManage.IsCheckWords("Summer holiday"));
                Assert.True(KeyWordsManage.IsCheckWords("My FORBIDDEN album"));
                Assert.False(KeyWordsManage.IsCheckWords("# comment"));
            }
            finally
            {
                // The shipped text is written back and the cache is reset even when an assertion
                // fails, because the file belongs to the application folder.
                File.WriteAllText(listPath, shipped);
                cache.SetValue(null, null);
            }
        }

        [Fact]
        public void WatermarkPreviewIsEncodedWithTheText()
        {
            string folder = PhoebeGlobalTests.UseTempDataFolders();
            string source = Path.Combine(folder, "example.jpg");
            // A flat 656 by 330 JPEG gives a known size to check the scaling against, and a
            // uniform colour to contrast with the watermark.
            using (Bitmap photo = new Bitmap(656, 330))
            {
                using (Graphics g = Graphics.FromImage(photo))
                {
                    g.Clear(Color.FromArgb(40, 90, 160));
                }
                photo.Save(source, System.Drawing.Imaging.ImageFormat.Jpeg);
            }

            // As the watermark set-up asks for its preview: one 328 x 220 image, text watermark.
            EncodeSize[] sizes = new EncodeSize[1];
            sizes[0].width = 328;
            sizes[0].height = 220;
            WaterMarkParam watermark = new WaterMarkParam();
            watermark.WatermarkType = WATERMARKTYPE.WORD;
            watermark.WordOrPicPath = "by Phoebe";
            int nImages, nThreads, nHeight, nWidth;
            ErrorCode error;
            string sErrParam = null;
            // Thumbnails go into a temp subfolder of the data folder, and the returned array holds
            // the written file paths, which the test opens.
            string[] files = ToThumbnailImage.EncodeThumbnailImages(Guid.NewGuid(), source, Path.Combine(folder, "temp"), sizes,
                out nImages, out nThreads, out nHeight, out nWidth, out error, false, watermark, true, ref sErrParam);

            Assert.Equal(ErrorCode.RET_OK, error);
            Assert.Equal(1, nImages);
            // nWidth reports the source width, not the thumbnail's.
            Assert.Equal(656, nWidth);
            using (Bitmap preview = new Bitmap(files[0]))
            {
                // The ratio is kept inside the asked size, and the watermark's bar covers the bottom.
                Assert.Equal(328, preview.Width);
                // The scale is the smaller of 328 / 656 = 0.5 and 220 / 330 ≈ 0.67, so 656 by 330
                // becomes 328 by 165.
                Assert.Equal(165, preview.Height);
                Color top = preview.GetPixel(10, 10);
                Color bottom = preview.GetPixel(10, 160);
                // The photo was one flat colour, so a summed channel difference above 30 between a
                // point near the top and one 5 pixels from the bottom comes from the watermark.
                Assert.True(Math.Abs(bottom.R - top.R) + Math.Abs(bottom.G - top.G) + Math.Abs(bottom.B - top.B) > 30);
            }

            // A missing source gives no array and reports NotFound through the out error.
            string[] missing = ToThumbnailImage.EncodeThumbnailImages(Guid.NewGuid(), Path.Combine(folder, "none.jpg"), folder, sizes,
                out nImages, out nThreads, out nHeight, out nWidth, out error, false, watermark, true, ref sErrParam);
            Assert.Null(missing);
            Assert.Equal(ErrorCode.NotFound, error);
        }
    }
}
