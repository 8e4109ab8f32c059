using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using Com.Zenvalor.Phoebe.PhotoEdit;
using Xunit;

namespace Phoebe.Tests
{
    // Print set-up and cropping for print. The editor windows are WPF, so the crop starts at
    // CropPhoto, which EditPhotoWindow drives, and the price at PhotoEdit's PrintListParam, whose
    // paper choice picks the column of the price table the print project is priced from.
    [Collection("AppDataFolder")]
    public class PhotoEditTests : IDisposable
    {
        private string m_sDataPath;

        public PhotoEditTests()
        {
            m_sDataPath = PhoebeGlobalTests.UseTempDataFolders();
        }

        public void Dispose()
        {
            FManagerDatas.sg_PhotoPrintParamItemList = null;
            try
            {
                Directory.Delete(m_sDataPath, true);
            }
            catch (IOException)
            {
            }
        }

        private static CropPhoto CropFor(int width, int height, PhotoSize size)
        {
            Photo photo = new Photo(@"C:\pics\p.jpg", AlbumType.Local);
            photo.m_iOriWidth = width;
            photo.m_iOriHeight = height;
            return new CropPhoto(photo, size, "tip");
        }

        [Fact]
        public void CropForSixInch_KeepsTheSizeRatio_AndTipsWhenTooSmall()
        {
            CropPhoto landscape = CropFor(3000, 2000, PhotoSize.Type_SixInch);
            PhotoState state = landscape.CropPhotoState;
            PhotoRuly ruly = state.StatePhotoRuly;
            double cropWidth = ruly.Width / state.RatiobyImageandRectangle;
            double cropHeight = ruly.Height / state.RatiobyImageandRectangle;
            // The crop has the print's shape, lies inside the photo and is centred on it.
            Assert.Equal(15.2 / 10.2, cropWidth / cropHeight, 6);
            Assert.Equal(2000, cropHeight, 6);
            Assert.True(cropWidth <= 3000);
            Assert.Equal((3000 - cropWidth) / 2, state.RecralativetoImageX, 6);
            Assert.False(landscape.IsNeedPixelEnoughTip);

            // A portrait photo gets the print upright.
            CropPhoto portrait = CropFor(2000, 3000, PhotoSize.Type_SixInch);
            Assert.True(portrait.CropPhotoState.StatePhotoRuly.Height > portrait.CropPhotoState.StatePhotoRuly.Width);
            Assert.False(portrait.IsNeedPixelEnoughTip);

            // Fewer pixels than a 6-inch print needs (1200 x 800) raise the tip.
            CropPhoto small = CropFor(1000, 700, PhotoSize.Type_SixInch);
            Assert.True(small.IsNeedPixelEnoughTip);
            Assert.Equal("tip", small.PixelEnoughTipText);

            // Zooming in by hand on a big photo until the crop is too small raises it too; the crop
            // editor changes the photo's own state and hands it back.
            List<string> changed = new List<string>();
            landscape.PropertyChanged += delegate(object sender, PropertyChangedEventArgs e) { changed.Add(e.PropertyName); };
            state.CroppedState = CropType.ZOOMCROPPED;
            state.RatiobyImageandRectangle *= 3;
            landscape.CropbyUser(state);
            Assert.True(landscape.IsNeedPixelEnoughTip);
            Assert.Contains("IsNeedPixelEnoughTip", changed);
        }

        [Fact]
        public void PrintPrice_ComesFromTheTableColumnOfThePaperTheListParamChose()
        {
            PhotoPrintParamItem six = new PhotoPrintParamItem();
            six.Type = (int)PhotoSize.Type_SixInch;
            six.PrintParamPhotoSize = PhotoSize.Type_SixInch;
            six.Desc = "6";
            six.PriceFuji = 0.5;
            six.PriceKodak = 0.8;
            PhotoPrintParamItem eight = new PhotoPrintParamItem();
            eight.Type = (int)PhotoSize.Type_EightInch;
            eight.PrintParamPhotoSize = PhotoSize.Type_EightInch;
            eight.Desc = "8";
            eight.PriceFuji = 2;
            eight.PriceKodak = 3;
            FManagerDatas.sg_PhotoPrintParamItemList = new List<PhotoPrintParamItem> { six, eight };

            // Bit 0 of the packed print settings is the paper: 1 is Kodak.
            new PrintListParam(1);
            Assert.Equal(PaperType.Type_Kodak, PrintInchParam.papertype);

            PrintProjectOperationManager store = new PrintProjectOperationManager();
            store.AddPrintPhoto("prj", @"C:\pics\a.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "bob");
            store.GetProjectByID("prj").paperType = (int)PrintInchParam.papertype;
            store.AddPrintPhoto("prj", @"C:\pics\a.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "bob");
            store.AddPrintPhoto("prj", @"C:\pics\b.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_SixInch, "bob");
            store.AddPrintPhoto("prj", @"C:\pics\c.jpg", 0, AlbumType.Local, 3000, 2000, PhotoSize.Type_EightInch, "bob");

            PrintProjectXML project = store.GetProjectByID("prj");
            Assert.Equal(PaperType.Type_Kodak, store.GetPhotoPaperType("prj"));
            Assert.Equal(4, project.TotalPrintCount);
            // 3 six-inch at 0.8 and 1 eight-inch at 3.
            Assert.Equal(5.4, project.TotalPrice, 2);
        }

        [Fact]
        public void PrintListParam_PacksPaperCorrectionAndMaterials()
        {
            // Kodak, no colour correction, a material for each size, the 6-inch one HANYUAN.
            PrintListParam param = new PrintListParam(1 | 2 | (2 << 2) | (1 << 4));
            Assert.Equal(PaperType.Type_Kodak, PrintInchParam.papertype);
            Assert.False(PrintInchParam.bColorCorrection);
            Assert.Equal(PaperMeterialRadioSet.DEPENDING, PrintInchParam.paperMeterialRadioSet);
            Assert.Equal(PaperMeterial.HANYUAN, ((PrintInchParam)param.PrintProjectParamperInchArray[0]).InchPaperMeterial);
            Assert.Equal(PaperMeterial.YESHENG, ((PrintInchParam)param.PrintProjectParamperInchArray[1]).InchPaperMeterial);

            // A size changed in the list is packed into its own bit.
            ((PrintInchParam)param.PrintProjectParamperInchArray[3]).InchPaperMeterial = PaperMeterial.HANYUAN;
            param.RefreshiPrintListParambyArray();
            Assert.Equal(1 | 2 | (2 << 2) | (1 << 4) | (1 << 7), param.iPrintListParam);

            // One material for all sizes (mode 1) puts HANYUAN on every size.
            PrintInchParam.paperMeterialRadioSet = PaperMeterialRadioSet.RONGMAIN;
            param.RefreshiPrintListParambyArray();
            Assert.Equal(1, (param.iPrintListParam >> 2) & 3);
            foreach (PrintInchParam inch in param.PrintProjectParamperInchArray)
            {
                Assert.Equal(PaperMeterial.HANYUAN, inch.InchPaperMeterial);
            }

            // Fuji with correction and mode 0: YESHENG everywhere.
            new PrintListParam(0);
            Assert.Equal(PaperType.Type_Fuji, PrintInchParam.papertype);
            Assert.True(PrintInchParam.bColorCorrection);
            Assert.Equal(PaperMeterialRadioSet.GUANGMIAN, PrintInchParam.paperMeterialRadioSet);
        }
    }
}
