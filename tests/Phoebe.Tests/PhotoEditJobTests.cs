using System.Drawing;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Com.Zenvalor.Phoebe.PhotoEdit.Manage;
using Xunit;

namespace Phoebe.Tests
{
    // Editing a photo: the edit overlay (Phoebe's PhotoEditControl, WPF) builds these effects from
    // the panels' sliders and runs them through EditOperation, which hands the effect a 32bpp GDI
    // copy of the photo. The tests start at the effects with such a bitmap.
    public class PhotoEditJobTests
    {
        private static Bitmap Make(int width, int height, Color color)
        {
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    bitmap.SetPixel(x, y, color);
                }
            }
            return bitmap;
        }

        [Fact]
        public void CropApplied_TheEffectHandsOnTheClippedPhoto()
        {
            Bitmap photo = Make(4, 3, Color.White);
            photo.SetPixel(2, 1, Color.Red);
            ClipEffectData data = new ClipEffectData(1, 1, 2, 2, new Bitmap(2, 2));
            data.GdiBitmap = photo;
            BitmapClipEffect effect = new BitmapClipEffect(data);

            Assert.Equal(OptResult.S_SUCC, effect.Execute());
            Assert.Equal(EditOptState.Completed, effect.State);
            // EditOperation turns effect.Data.GdiBitmap into the shown photo: it must be the clip.
            Bitmap clipped = effect.Data.GdiBitmap;
            Assert.Equal(2, clipped.Width);
            Assert.Equal(2, clipped.Height);
            Assert.Equal(Color.Red.ToArgb(), clipped.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.White.ToArgb(), clipped.GetPixel(0, 1).ToArgb());

            // A rectangle reaching past the photo fails and leaves the photo as it was.
            ClipEffectData outside = new ClipEffectData(3, 2, 5, 5, new Bitmap(5, 5));
            outside.GdiBitmap = photo;
            BitmapClipEffect bad = new BitmapClipEffect(outside);
            Assert.Equal(OptResult.E_FAIL, bad.Execute());
            Assert.Same(photo, bad.Data.GdiBitmap);
        }

        [Fact]
        public void LightAndColourApplied_AsThePanelsSlidersMapThem()
        {
            // Brightness +100 is gamma 2; the data's constructor takes an int gamma, so the overlay
            // sets the fractional one afterwards.
            Bitmap photo = Make(2, 1, Color.FromArgb(128, 128, 128));
            BrightnessAdjustEffectData light = new BrightnessAdjustEffectData(0, 255, 1);
            light.Gamma = 2.0;
            light.GdiBitmap = photo;
            Assert.Equal(OptResult.S_SUCC, new BitmapBrightnessAdjustEffect(light).Execute());
            Color brighter = photo.GetPixel(1, 0);
            Assert.True(brighter.R > 170 && brighter.R == brighter.G && brighter.G == brighter.B);

            // Highlight +55 moves the white point to 200: what was above it becomes white.
            Bitmap levels = Make(1, 1, Color.FromArgb(210, 210, 210));
            BrightnessAdjustEffectData highLight = new BrightnessAdjustEffectData(0, 200, 1);
            highLight.GdiBitmap = levels;
            Assert.Equal(OptResult.S_SUCC, new BitmapBrightnessAdjustEffect(highLight).Execute());
            Assert.Equal(Color.White.ToArgb(), levels.GetPixel(0, 0).ToArgb());

            // Red slider +30 takes 30 of cyan, blue slider -20 adds 20 of yellow.
            Bitmap colour = Make(1, 1, Color.FromArgb(100, 100, 100));
            ColorAdjustEffectData shift = new ColorAdjustEffectData(-30, 0, 20);
            shift.GdiBitmap = colour;
            Assert.Equal(OptResult.S_SUCC, new BitmapColorAdjustEffect(shift).Execute());
            Assert.Equal(Color.FromArgb(130, 100, 80).ToArgb(), colour.GetPixel(0, 0).ToArgb());

            // No photo: the effect fails instead of throwing.
            ColorAdjustEffectData empty = new ColorAdjustEffectData(10, 10, 10);
            Assert.Equal(OptResult.E_FAIL, new BitmapColorAdjustEffect(empty).Execute());
        }

        [Fact]
        public void SkinSoftening_BlendsTheBlurredCopyByTheDegree()
        {
            // Skin degree 50 blends the softened copy at half strength.
            Bitmap photo = Make(2, 2, Color.FromArgb(200, 100, 0));
            Bitmap soft = Make(2, 2, Color.FromArgb(100, 100, 100));
            ImageBlendOperation blend = new ImageBlendOperation(photo, soft, 0, 0, 2, 2, 0.5);
            Assert.True(blend.ExecuteOperation());
            Color pixel = photo.GetPixel(1, 1);
            Assert.Equal(150, pixel.R);
            Assert.Equal(100, pixel.G);
            Assert.Equal(50, pixel.B);
        }
    }
}
