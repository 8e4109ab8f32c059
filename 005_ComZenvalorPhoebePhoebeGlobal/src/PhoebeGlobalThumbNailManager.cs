/*
 * Builds and maintains a per-image thumbnail cache on disk: each source path maps to a .pbd file
 * under the public app-data thumbnail folder, named from MD5 hashes of its folder and its full
 * lowercased path. SaveThumbnailData(string, …) is the entry point. It returns an existing cache
 * file, turns PSD and supported raw files into a temporary decoded image first, tries a JPEG's
 * embedded thumbnail through SaveTrueThumbnailData, and otherwise decodes and scales the full
 * image in SaveThumbnailData(BitmapSource, …). Both writers produce one layout: the encoded JPEG
 * or PNG bytes followed by a 72-byte trailer whose last four bytes give the encoded length, and
 * AdjustThumbnailAngle relies on this to patch the stored angle in place. The remaining methods
 * read orientation, resolve cache and temporary JPEG paths, and remove, move or copy a source
 * file's cache entries together.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.IO;
using System.Windows.Media.Imaging;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Drawing;
using System.Web.Security;
using Microsoft.Win32;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    public class PhoebeGlobalThumbNailManager
    {
        /// <summary>
        /// Every member is static, and this private constructor keeps callers from creating
        /// instances.
        /// </summary>
        private PhoebeGlobalThumbNailManager()
        {

        }

        #region thumbnail
        /// <summary>
        /// generate thumbnail image file and return the filepath
        /// </summary>
        /// <param name="sFilePath"></param>
        /// <param name="nWidth"></param>
        /// <param name="bForce">force to regenerate thumbnail data</param>
        /// <returns>empty string for faile</returns>
        public static string SaveThumbnailData(string sFilePath, int nWidth, bool bForce, bool bNoUseThumbnail, bool bNoUseOritention)
        {
            string sRetPath = string.Empty;
            // Lowercasing here lets the later EndsWith(".psd") test match any case. sOriFilePath
            // keeps this lowercased form, because sFilePath may be replaced below by a raw file's
            // extracted JPEG.
            sFilePath = sFilePath.ToLower();
            string sOriFilePath = sFilePath;
            bool isSaveSucc = false;

            // A missing source or a non-positive width fails with an empty string before any cache
            // folder is created.
            if (!System.IO.File.Exists(sFilePath) || nWidth <= 0)
            {
                return string.Empty;
            }

            // Resolving the cache path also creates its hashed subfolder, so the FileStream in the
            // other overload can create the file there.
            sRetPath = GetThumbnailCachePath(sFilePath);

            //already ecist;if not,save to disk
            if (System.IO.File.Exists(sRetPath) && !bForce)
            {
                // With bForce false, an existing .pbd is returned as it is, without comparing it
                // to the source's current write time.
                return sRetPath;
            }

            //not support windows native decoder
            if (sFilePath.EndsWith(".psd"))
            {
                // The PSD gets a temporary JPEG location in the same hashed folder as its .pbd,
                // and the cache-maintenance methods below look for a file at this same location.
                string psdTempPath = GetPsd2JpgFilePath(sFilePath);
                BitmapSource bmp = PhoebeGlobalImage.LoadPsdFile(sFilePath, psdTempPath);
                if (bmp != null)
                {
                    // PSD output skips the embedded-thumbnail branch and is encoded directly. The
                    // overload's result (cache path, empty string or disk-full sentinel) is
                    // returned unchanged.
                    return SaveThumbnailData(bmp, sFilePath, sRetPath, nWidth, true);
                }
                else
                {
                    return string.Empty;
                }
            }
            else if (PhoebeGlobalImage.IsSupportRawFile(sFilePath))
            {
                string rawTempPath = GetRaw2JpgFilePath(sFilePath);

                try
                {
                    // Any earlier extraction at this path is removed first, so the File.Exists
                    // check below reflects this extraction rather than an old one. A failed delete
                    // is ignored.
                    File.Delete(rawTempPath);
                }
                catch (Exception)
                {
                }

                try
                {
                    PhoebeGlobalImage.ExtrctRawImageFile(sFilePath, rawTempPath);
                }
                catch (Exception)
                {
                    return string.Empty;
                }

                if (!File.Exists(rawTempPath))
                {
                    return string.Empty;
                }

                // From here on the extracted JPEG is the file that gets decoded, so it takes the
                // JPEG branches below and its write time is the one written into the trailer.
                sFilePath = rawTempPath;
            }

            // Unless this is disabled, JPEG input first tries the small embedded thumbnail, which
            // avoids decoding the full image. If that returns false for any reason, control falls
            // through to the full decode below.
            if (!bNoUseThumbnail)
            {
                if (sFilePath.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || sFilePath.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
                {
                    if (SaveTrueThumbnailData(sFilePath, sRetPath, sOriFilePath))
                    {
                        return sRetPath;
                    }
                }
            }

            MemoryStream ms = null;
            byte[] srcImgData = null;

            try
            {
                //read image file and save image data to disk file
                srcImgData = File.ReadAllBytes(sFilePath);
                // Decoding from an in-memory copy means the source file is not held open while the
                // encoder runs. The stream is closed in the finally block.
                ms = new MemoryStream(srcImgData);
                if (ms.Length > 0)
                {
                    // Only the first frame is used, so for a multi-frame file the thumbnail comes
                    // from that frame alone.
                    BitmapDecoder bmpDecoder = BitmapDecoder.Create(ms, BitmapCreateOptions.None, BitmapCacheOption.None);
                    BitmapFrame bmpFrame = bmpDecoder.Frames[0];
                    if (bmpFrame != null)
                    {
                        string sErrorInfo = SaveThumbnailData(bmpFrame, sFilePath, sRetPath, nWidth, bNoUseOritention);

                        // The overload returns the cache path on success, the string
                        // PHOEBEDISKFULLERROR when writing the trailer hit a full disk, and an
                        // empty string otherwise. Both non-empty results mark success here, and
                        // the sentinel replaces the path so callers can tell the two cases apart.
                        if (sErrorInfo != string.Empty)
                        {
                            isSaveSucc = true;

                            if(sErrorInfo == "PHOEBEDISKFULLERROR")
                            {
                                sRetPath = sErrorInfo;
                            }
                        }
                    }

                    bmpFrame = null;
                    bmpDecoder = null;
                }
            }
            catch (Exception)
            {
                // Any decode or I/O exception, including one from an unreadable or unsupported
                // image, yields an empty string.
                return string.Empty;
            }
            finally
            {
                if (ms != null)
                {
                    ms.Close();
                    ms = null;
                }
            }

            if (isSaveSucc)
            {
                return sRetPath;
            }
            else
            { 
                return string.Empty;
            }
        }

        /// <summary>
        /// Scales bmp to fit nWidth, encodes it, and writes the bytes plus the trailer to
        /// sThumbnailFilePath. It returns that path, the disk-full sentinel, or an empty string.
        /// sFilePath supplies only the extension checks and the write time.
        /// </summary>
        public static string SaveThumbnailData(BitmapSource bmp, string sFilePath, string sThumbnailFilePath, int nWidth, bool bNoUseOritention)
        {
            FileStream filestream = null;

            // A null bitmap or an empty target path fails before any file is created.
            if (null == bmp || sThumbnailFilePath == "")
                return string.Empty;

            // Fixed size of the metadata trailer appended after the encoded image; the last four
            // of these bytes hold the encoded length.
            const int SMALL_THUMBNAIL_LIMIT_SIZE = 72;

            int imgAngle = 0;
            
            //metadata can't be read by BitmapCacheOption.None
            if (sFilePath.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || sFilePath.EndsWith(".jpeg", StringComparison.OrdinalIgnoreCase))
            {
                // The angle is only recorded in the trailer. The pixels are saved unrotated, and
                // non-JPEG sources store 0.
                imgAngle = GetThumbnailAngleFromExif(bmp);
            }

            int nImgWidth = bmp.PixelWidth;
            int nImgHeight = bmp.PixelHeight;

            int nImgHeightThum = 0;
            int nImgWidthThum = 0;

            // The longer side becomes nWidth, and the other side is scaled by the aspect ratio and
            // then reduced by one. Example: 4000x3000 at nWidth 256 gives imgRat 0.75, so 256x191.
            // 3000x6000 gives imgRat 2.0, so the height is 256 and the width is 128 - 1 = 127.
            double imgRat = (double)nImgHeight / (double)nImgWidth;
            double xRat = 1.0;
            if (imgRat > xRat)
            {
                nImgHeightThum = nWidth;
                nImgWidthThum = (int)(nImgHeightThum / imgRat) - 1;
            }
            else
            {
                nImgWidthThum = nWidth;
                nImgHeightThum = (int)(nImgWidthThum * imgRat) - 1;
            }

            BitmapSource bmpSource = null;

            // Only images larger than nWidth on either side are scaled, so smaller images keep
            // their own size. GIFs are always scaled to the computed size, even when that enlarges
            // them.
            if (nImgHeight > nWidth
                || nImgWidth > nWidth
                || sFilePath.EndsWith(".gif"))
            {
                // Separate x and y factors map the source exactly onto the computed size. Example:
                // 4000x3000 to 256x191 uses 0.064 and about 0.0637.
                double xRatio = (double)nImgWidthThum / (double)nImgWidth;
                double yRatio = (double)nImgHeightThum / (double)nImgHeight;

                TransformedBitmap tbmpTemp = new TransformedBitmap();
                tbmpTemp.BeginInit();
                tbmpTemp.Source = bmp;
                TransformGroup transformGroup = new TransformGroup();
                transformGroup.Children.Add(new ScaleTransform(xRatio, yRatio));
                tbmpTemp.Transform = transformGroup;
                tbmpTemp.EndInit();
                
                bmpSource = tbmpTemp;
            }
            else
            {
                bmpSource = bmp;
            }

            // FileMode.Create truncates any earlier thumbnail at this path, which is how bForce
            // regenerates an entry.
            filestream = new FileStream(sThumbnailFilePath, FileMode.Create);

            PixelFormat pixelFormat = bmpSource.Format;
            var tmpbbp = pixelFormat.BitsPerPixel;

            if (filestream != null)
            {
                //sample bmpSource data
                CODE_FORMAT thumbnailFormat = CODE_FORMAT.CODE_FORMAT_ORIGINAL;

                MemoryStream ms = null;
                ms = new MemoryStream();

                try
                {
                    // PNG and GIF sources are stored as PNG, and everything else as JPEG at
                    // quality 70. The chosen format goes into trailer field 64, so a reader knows
                    // how to decode the bytes.
                    if (sFilePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || sFilePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        BitmapEncoder shrEncoder = new PngBitmapEncoder();
                        shrEncoder.Frames.Add(BitmapFrame.Create(bmpSource));
                        shrEncoder.Save(ms);
                        thumbnailFormat = CODE_FORMAT.CODE_FORMAT_PNG;
                    }
                    else
                    {
                        BitmapEncoder shrEncoder = new JpegBitmapEncoder();
                        JpegBitmapEncoder jpgEncoder = shrEncoder as JpegBitmapEncoder;
                        jpgEncoder.QualityLevel = 70;
                        jpgEncoder.Frames.Add(BitmapFrame.Create(bmpSource));
                        jpgEncoder.Save(ms);
                        thumbnailFormat = CODE_FORMAT.CODE_FORMAT_JPEG;
                    }
                }
                catch (Exception)
                {
                    // An encoding failure closes and deletes the file just created, so no empty
                    // .pbd is left behind to be returned later as a cached result.
                    bmpSource = null;
                    filestream.Close();
                    filestream = null;

                    if (System.IO.File.Exists(sThumbnailFilePath))
                    {
                        System.IO.File.Delete(sThumbnailFilePath);
                    }

                    return string.Empty;
                }

                int nParamLength = SMALL_THUMBNAIL_LIMIT_SIZE;

                filestream.Write(ms.ToArray(), 0, (int)ms.Length);

                // Trailer layout, in 4-byte fields unless noted: 0 and 4 hold the source width and
                // height, 8 bits per pixel, 12 and 16 the thumbnail size, 20 and 24 the DPI, 28
                // the pixel-format index, 32 the value 0 here, 36 to 43 the write-time ticks, 44
                // the value 2, 48 the angle, 52 to 60 fixed values, and 64 the format.
                // AdjustThumbnailAngle finds field 48 by these positions.
                byte[] thumbnailParam = new byte[nParamLength];

                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 0, nImgWidth);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 4, nImgHeight);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 8, tmpbbp);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 12, bmpSource.PixelWidth);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 16, bmpSource.PixelHeight);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 20, (int)bmpSource.DpiX);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 24, (int)bmpSource.DpiY);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 28, PhoebeGlobalImage.GetPixelIndexFromFormat(bmpSource.Format));
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 32, 0);
                PhoebeGlobalImage.AddInt64ToArr(thumbnailParam, 36, System.IO.File.GetLastWriteTime(sFilePath).Ticks);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 44, 2);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 48, imgAngle);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 52, 0);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 56, 1);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 60, 3);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 64, (int)thumbnailFormat);

                // The last four bytes hold the encoded length, which equals the trailer's start
                // offset in the file. Example: a 20,000-byte JPEG gives a 20,072-byte file whose
                // final field is 20000.
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, nParamLength - 4, (int)ms.Length);

                try
                {
                    filestream.Write(thumbnailParam, 0, nParamLength);
                }
                catch (IOException IOExc)
                {
                    filestream.Close();
                    filestream = null;
                    thumbnailParam = null;

                    if (System.IO.File.Exists(sThumbnailFilePath))
                    {
                        System.IO.File.Delete(sThumbnailFilePath);
                    }

                    // A disk-full error turns the return value into the sentinel string, and other
                    // I/O errors return an empty string. In both cases the partly written file has
                    // already been deleted.
                    if (PhoebeGlobalUtil.IsOutOfDiskSpaceException(IOExc))
                    {
                        sThumbnailFilePath = "PHOEBEDISKFULLERROR";
                    }
                    else
                    {
                        sThumbnailFilePath = string.Empty;
                    }
                }
                finally
                {
                    // This closes the file on success. On the error path it was already closed and
                    // set to null, so it is not closed twice.
                    if (filestream != null)
                    {
                        filestream.Close();

                        filestream = null;
                        thumbnailParam = null;
                    }

                    if (ms != null)
                    {
                        ms.Close();
                        ms = null;
                    }
                }
            }

            bmpSource = null;

            return sThumbnailFilePath;
        }

        public static int GetThumbnailAngleFromExif(BitmapSource bmp)
        {
            int nAngle = 0;
            BitmapMetadata bmpMetaData = null;

            // Metadata that is not a BitmapMetadata leaves the angle at 0.
            if (bmp.Metadata != null)
            {
                bmpMetaData = bmp.Metadata as BitmapMetadata;
            }

            if (bmpMetaData != null)
            {
                try
                {
                    // This is a WIC query for tag 274 in the APP1 block's first directory. A null
                    // result, a query exception or a value that is not a ushort all leave the
                    // angle at 0.
                    object orientation = bmpMetaData.GetQuery("/app1/{ushort=0}/{ushort=274}");
                    if (orientation != null)
                    {
                        ushort imageOrientation = (ushort)orientation;
                        // Only orientation values 6, 8 and 3 map to 90, 270 and 180. Every other
                        // value, including 1, gives 0.
                        if (imageOrientation == 6)
                        {
                            nAngle = 90;
                        }
                        else if (imageOrientation == 8)
                        {
                            nAngle = 270;
                        }
                        else if (imageOrientation == 3)
                        {
                            nAngle = 180;
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

            return nAngle;
        }

        public static int GetThumbnailAngleFromExif(Bitmap bmp)
        {
            if (bmp == null)
            {
                return 0;
            }

            int nAngle = 0;
            System.Drawing.Imaging.PropertyItem propItem = null;

            try
            {
                // GetPropertyItem throws when the tag is absent, so that case becomes a null item
                // and an angle of 0.
                propItem = bmp.GetPropertyItem(ORIENTATION_DATA);
            }
            catch (Exception)
            {
                propItem = null;
            }

            if (propItem != null)
            {
                // Only the first byte of the value is examined, with the same 6/8/3 mapping as the
                // BitmapSource overload.
                int imageOrientation = propItem.Value[0];
                if (imageOrientation == 6)
                {
                    nAngle = 90;
                }
                else if (imageOrientation == 8)
                {
                    nAngle = 270;
                }
                else if (imageOrientation == 3)
                {
                    nAngle = 180;
                }
            }

            return nAngle;
        }

        /// <summary>
        /// Rewrites the angle stored in an existing JPEG thumbnail entry in place, without
        /// re-encoding the image.
        /// </summary>
        public static bool AdjustThumbnailAngle(string sOriPath, int nAngle, int nType)
        {
            string sExtName = sOriPath.ToLower();

            // Only .jpg and .jpeg sources are patched. Any other extension returns true without
            // touching the cache.
            if (!sExtName.EndsWith(".jpg") && !sExtName.EndsWith(".jpeg"))
            {
                return true;
            }

            // An entry in either cache location is accepted, and a missing entry fails.
            string sThumbnailPath = IsThumbnailCacheFileExists(sOriPath);
            if (sThumbnailPath == string.Empty)
            {
                return false;
            }

            Int64 FileLastWriteTimeData;
            int nThumbnailLength;
            int nImgAngle;
            // The current angle comes from GetThumbnailFileParam. The other two outputs are not
            // used here, but a failed read still stops the call.
            bool bSucc = PhoebeGlobalImage.GetThumbnailFileParam(sThumbnailPath,
                                                                    out FileLastWriteTimeData,
                                                                    out nThumbnailLength,
                                                                    out nImgAngle);
            if (!bSucc)
            {
                return false;
            }

            // nType 0 rotates relative to the stored angle, 1 sets the angle outright, and any
            // other value writes the stored angle back unchanged. Example: a stored 270 plus an
            // nAngle of 180 with nType 0 gives 450 % 360 = 90.
            if (nType == 0)
            {
                nImgAngle = (nAngle + nImgAngle) % 360;
            }
            else if (nType == 1)
            {
                nImgAngle = nAngle;
            }

            FileStream fileStrm = null;

            try
            {
                fileStrm = new FileStream(sThumbnailPath, FileMode.Open, FileAccess.ReadWrite);

                if (fileStrm.Length <= 0)
                {
                    return false;
                }

                byte[] tmpArray = new byte[12];
                byte[] valBuf = new byte[4];

                // The final four bytes hold the encoded image length, which is also the file
                // offset where the trailer begins.
                fileStrm.Position = fileStrm.Length - 4;
                if (fileStrm.Read(tmpArray, 0, 4) < 4)
                {
                    return false;
                }

                int offset = BitConverter.ToInt32(tmpArray, 0);

                // This jumps to trailer field 32 and reads fields 32 to 43 only to move the stream
                // to field 44.
                fileStrm.Position = offset + 32;

                if (fileStrm.Read(tmpArray, 0, 12) < 12)
                {
                    return false;
                }

                //skip the chunk data
                offset += 44;

                // Field 44 is read as a chunk type. Both writers store 2 there, so normally the
                // angle is written straight into field 48, where the stream now stands. A short
                // read means no chunk follows, and the call still reports success.
                if (fileStrm.Read(valBuf, 0, 4) < 4)
                {
                    return true;
                }

                int nChkType = BitConverter.ToInt32(valBuf, 0);
                offset += 4;

                // Type 1 is skipped as a length-prefixed block: a count n followed by n four-byte
                // units, after which the next type is read.
                if (nChkType == 1)
                {
                    fileStrm.Read(valBuf, 0, 4);
                    int nStrLen = BitConverter.ToInt32(valBuf, 0);

                    offset += 4;
                    offset += nStrLen * 4;

                    fileStrm.Position = offset;
                    if (fileStrm.Read(valBuf, 0, 4) < 4)
                    {
                        return true;
                    }

                    nChkType = BitConverter.ToInt32(valBuf, 0);
                    offset += 4;
                }

                // The write lands at the current stream position, directly after the type field
                // just read. Any type other than 2 leaves the file unchanged but still returns
                // true.
                if (nChkType == 2)
                {
                    PhoebeGlobalImage.AddIntToArr(valBuf, 0, nImgAngle);
                    fileStrm.Write(valBuf, 0, 4);
                }

                tmpArray = null;
                valBuf = null;
                
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (fileStrm != null)
                {
                    fileStrm.Close();
                }
            }
        }


        /// <summary>
        /// Works on the orientation property of an in-memory GDI+ bitmap rather than on a cache
        /// file.
        /// </summary>
        public static bool AdjustBmpTrueThumbnailAngle(ref Bitmap bmp, int nAngle, int nType)
        {
            if (bmp == null)
            {
                return false;
            }

            // GetPropertyItem throws rather than returning null when the tag is absent. That case
            // counts as no usable orientation property.
            System.Drawing.Imaging.PropertyItem propItem = null;
            try
            {
                propItem = bmp.GetPropertyItem(ORIENTATION_DATA);
            }
            catch (Exception)
            {
                return false;
            }

            int nImgAngle = 0;
            if (propItem != null)
            {
                int imageOrientation = propItem.Value[0];
                if (imageOrientation == 6)
                {
                    nImgAngle = 90;
                }
                else if (imageOrientation == 8)
                {
                    nImgAngle = 270;
                }
                else if (imageOrientation == 3)
                {
                    nImgAngle = 180;
                }

                // The original angle is kept so the property is rewritten only when the result
                // differs. nType works as in AdjustThumbnailAngle: 0 adds modulo 360 and 1
                // replaces.
                int nOriImgAngle = nImgAngle;

                if (nType == 0)
                {
                    nImgAngle = (nImgAngle + nAngle) % 360;
                }
                else if (nType == 1)
                {
                    nImgAngle = nAngle;
                }

                if (nImgAngle != nOriImgAngle)
                {
                    // Angles map back to orientation values 1, 6, 3 and 8. Any other angle is cast
                    // to a byte and stored as it is, so 45 becomes value 45.
                    if (nImgAngle == 0)
                    {
                        propItem.Value[0] = 1;
                    }
                    else if (nImgAngle == 90)
                    {
                        propItem.Value[0] = 6;
                    }
                    else if (nImgAngle == 180)
                    {
                        propItem.Value[0] = 3;
                    }
                    else if (nImgAngle == 270)
                    {
                        propItem.Value[0] = 8;
                    }
                    else
                    {
                        propItem.Value[0] = (byte)nImgAngle;
                    }

                    // SetPropertyItem changes only the bitmap object in memory; it writes nothing
                    // to disk.
                    bmp.SetPropertyItem(propItem);
                }

                // This returns true whenever the orientation property exists, even if nothing
                // changed, and false only when the property is missing.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the cache entry from the thumbnail embedded in a JPEG instead of decoding the
        /// full image. A false result makes the caller fall back to a full decode.
        /// </summary>
        private static bool SaveTrueThumbnailData(string sFilePath, string sThumbnailPath, string oriFilePath)
        {
            FileStream filestream = null;
            Bitmap oriBitmap = null;
            System.Drawing.Imaging.PropertyItem propItem = null;
            int imgAngle = 0;

            try
            {
                // The source is opened read-only with read sharing, so other readers are not
                // blocked while its header is parsed.
                filestream = File.Open(sFilePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
                if (filestream.Length == 0)
                {
                    if (filestream != null)
                    {
                        filestream.Close();
                    }

                    return false;
                }

                // With validation off, Image.FromStream does not validate the pixel data, so only
                // the header and properties are needed here.
                oriBitmap = (Bitmap)System.Drawing.Image.FromStream(filestream, false, false);
                propItem = GetThumbnailDataPropertyItem(oriBitmap);
            }
            catch (Exception)
            {
                if (filestream != null)
                {
                    filestream.Close();
                }

                return false;
            }

            // No embedded thumbnail property means failure, and the caller then decodes the full
            // image.
            if (propItem == null)
            {
                filestream.Close();
                oriBitmap.Dispose();

                return false;
            }

            // The main image size is captured before the bitmap is disposed. It drives the crop
            // below and fills trailer fields 0 and 4.
            int iScaleWidth = oriBitmap.Width;
            int iScaleHeight = oriBitmap.Height;
            imgAngle = GetThumbnailAngleFromExif(oriBitmap);

            filestream.Close();
            oriBitmap.Dispose();

            if (propItem.Len == 0)
            {
                return false;
            }

            // Data that cannot be decoded as JPEG makes GetThumbnailBmpFromPropertyItem return
            // null, and this method fails.
            BitmapSource thuBitmap = GetThumbnailBmpFromPropertyItem(propItem);
            if (thuBitmap == null)
            {
                return false;
            }

            Int32Rect cropBitmapRect = Int32Rect.Empty;
            double ratioTransWidth = iScaleWidth;
            double ratioTransHeight = iScaleHeight;

            double thumbRatio = (double)iScaleHeight / (double)iScaleWidth;//height/width
            double bmpRatio = (double)thuBitmap.PixelHeight / (double)thuBitmap.PixelWidth;

            // When the main image and the embedded thumbnail differ in orientation (one portrait,
            // one landscape), the main dimensions are swapped so the crop compares like with like.
            if ((thumbRatio > 1.0 && bmpRatio < 1.0) || (thumbRatio < 1.0 && bmpRatio > 1.0))
            {
                ratioTransWidth = iScaleHeight;
                ratioTransHeight = iScaleWidth;
                thumbRatio = (double)ratioTransHeight / (double)ratioTransWidth;
            }

            // This centre-crops the embedded thumbnail to the main image's aspect ratio, trimming
            // one extra pixel per side. Example: a 160x120 thumbnail for a 6000x4000 image gives
            // bmpRatio 0.75 and thumbRatio 0.667, so yOffset = (120 - 106.67) / 2 + 1 = 7.67 and
            // the rect is (0, 7, 160, 104).
            if (thumbRatio > bmpRatio)//cut width
            {
                double xOffset = (thuBitmap.PixelWidth - thuBitmap.PixelHeight / thumbRatio) / 2 + 1.0;

                cropBitmapRect = new Int32Rect((int)xOffset, 0, (int)(thuBitmap.PixelWidth - 2 * xOffset), thuBitmap.PixelHeight);
            }
            else if (thumbRatio < bmpRatio)//cut height
            {
                double yOffset = (thuBitmap.PixelHeight - thuBitmap.PixelWidth * thumbRatio) / 2 + 1.0;

                cropBitmapRect = new Int32Rect(0, (int)yOffset, thuBitmap.PixelWidth, (int)(thuBitmap.PixelHeight - 2 * yOffset));
            }

            // Equal ratios leave the rect empty and the thumbnail uncropped. An exception from
            // CroppedBitmap fails the method.
            if (cropBitmapRect != Int32Rect.Empty)
            {
                try
                {
                    CroppedBitmap cropBitmap = new CroppedBitmap(thuBitmap, cropBitmapRect);
                    thuBitmap = null;
                    thuBitmap = cropBitmap;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            var tmpbbp = thuBitmap.Format.BitsPerPixel;

            try
            {
                // As in the other overload, FileMode.Create replaces any existing entry at this
                // path.
                filestream = new FileStream(sThumbnailPath, FileMode.Create);
            }
            catch (Exception)
            {
                return false;
            }

            if (filestream != null)
            {
                CODE_FORMAT thumbnailFormat = CODE_FORMAT.CODE_FORMAT_ORIGINAL;
                MemoryStream ms = null;
                ms = new MemoryStream();

                try
                {
                    // The only caller passes JPEG paths, so the JPEG branch at quality 70 is the
                    // one taken.
                    if (sFilePath.EndsWith(".png", StringComparison.OrdinalIgnoreCase) || sFilePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase))
                    {
                        BitmapEncoder shrEncoder = new PngBitmapEncoder();
                        shrEncoder.Frames.Add(BitmapFrame.Create(thuBitmap));
                        shrEncoder.Save(ms);
                        thumbnailFormat = CODE_FORMAT.CODE_FORMAT_PNG;
                    }
                    else
                    {
                        BitmapEncoder shrEncoder = new JpegBitmapEncoder();
                        JpegBitmapEncoder jpgEncoder = shrEncoder as JpegBitmapEncoder;
                        jpgEncoder.QualityLevel = 70;
                        jpgEncoder.Frames.Add(BitmapFrame.Create(thuBitmap));
                        jpgEncoder.Save(ms);
                        thumbnailFormat = CODE_FORMAT.CODE_FORMAT_JPEG;
                    }
                }
                catch (Exception)
                {
                    thuBitmap = null;
                    filestream.Close();
                    filestream = null;

                    if (System.IO.File.Exists(sThumbnailPath))
                    {
                        System.IO.File.Delete(sThumbnailPath);
                    }

                    return false;
                }

                int nParamLength = 72;

                filestream.Write(ms.ToArray(), 0, (int)ms.Length);

                byte[] thumbnailParam = new byte[nParamLength];

                // This is the same 72-byte trailer as in the BitmapSource overload, except that
                // field 32 is 1 and field 56 holds 0x1000000 instead of 1. Fields 0 and 4 hold the
                // unswapped main image size.
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 0, iScaleWidth);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 4, iScaleHeight);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 8, tmpbbp);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 12, thuBitmap.PixelWidth);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 16, thuBitmap.PixelHeight);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 20, (int)thuBitmap.DpiX);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 24, (int)thuBitmap.DpiY);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 28, PhoebeGlobalImage.GetPixelIndexFromFormat(thuBitmap.Format));
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 32, 1);
                PhoebeGlobalImage.AddInt64ToArr(thumbnailParam, 36, File.GetLastWriteTime(sFilePath).Ticks);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 44, 2);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 48, imgAngle);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 52, 0);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 56, 0x1000000);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 60, 3);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, 64, (int)thumbnailFormat);
                PhoebeGlobalImage.AddIntToArr(thumbnailParam, nParamLength - 4, (int)ms.Length);

                try
                {
                    filestream.Write(thumbnailParam, 0, nParamLength);
                }
                catch (IOException)
                {
                    filestream.Close();
                    filestream = null;
                    thumbnailParam = null;
                    
                    if (System.IO.File.Exists(sThumbnailPath))
                    {
                        System.IO.File.Delete(sThumbnailPath);
                    }

                    return false;
                }
                finally
                {
                    if (filestream != null)
                    {
                        filestream.Close();

                        filestream = null;
                        thumbnailParam = null;
                    }
                }
            }
            return true;
        }

        public static System.Drawing.Imaging.PropertyItem GetThumbnailDataPropertyItem(Bitmap bmp)
        {
            if (bmp == null)
            {
                return null;
            }

            // PropertyIdList is checked first because GetPropertyItem throws on a missing id. A
            // present but empty item is treated as absent.
            for (int i = 0; i < bmp.PropertyIdList.Length; i++)
            {
                if (bmp.PropertyIdList[i] == THUMBNAIL_DATA)
                {
                    System.Drawing.Imaging.PropertyItem thumbItem = bmp.GetPropertyItem((int)THUMBNAIL_DATA);
                    if (thumbItem.Len != 0)
                    {
                        return thumbItem;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            return null;
        }

        public static BitmapSource GetThumbnailBmpFromPropertyItem(System.Drawing.Imaging.PropertyItem pitem)
        {
            if (null == pitem)
            {
                return null;
            }

            byte[] thumbByte = pitem.Value;
            // The stream is not closed, because with BitmapCacheOption.None the frame may still
            // read from it after this method returns.
            MemoryStream ms = new MemoryStream(thumbByte);
            JpegBitmapDecoder decoder = null;

            try
            {
                // Decoder creation errors and data that does not yield a JPEG decoder both throw
                // inside the try, and the catch turns them into null.
                decoder = (JpegBitmapDecoder)BitmapDecoder.Create(ms, BitmapCreateOptions.DelayCreation, BitmapCacheOption.None);
            }
            catch (Exception)
            {
                return null;
            }

            if (null == decoder)
            {
                return null;
            }

            BitmapSource bitmap = decoder.Frames[0];

            return bitmap;
        }

        /// <summary>
        /// sfilepath 需要保证是小写
        /// </summary>
        /// <param name="sFilepath"></param>
        /// <returns></returns>
        private static string GetThumbnailCacheFolderName(string filepath)
        {
            // Hashing the directory part places every file from one source folder into a single
            // cache subfolder, named by the uppercase hex MD5 digest.
            string folderpath = System.IO.Path.GetDirectoryName(filepath);
            folderpath = System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(folderpath, "MD5");

            string thumbnailPath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + folderpath + "\\";
            // Because the folder is created here, asking for a cache path creates its folder even
            // when nothing is written afterwards.
            if (!Directory.Exists(thumbnailPath))
            {
                Directory.CreateDirectory(thumbnailPath);
            }

            // Only the hash is returned, and callers build the full path themselves.
            return folderpath;
        }

        /// <summary>
        /// 获取预览数据存储文件路径, not check image exist
        /// </summary>
        /// <param name="filepath"></param>
        /// <returns>绝对路径（中文需要utf8编码）</returns>
        public static string GetThumbnailCachePath(string filepath)
        {
            // Lowercasing makes differently cased spellings of one path share the same cache file.
            filepath = filepath.ToLower();
            filepath = PhoebeGlobalString.GetSimplePath(filepath);

            string folderpath = GetThumbnailCacheFolderName(filepath);

            // The layout is public app data, then thumbnail, then the MD5 of the folder, then the
            // MD5 of the full path with a .pbd extension.
            string thumbnailFilePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" +
                                        folderpath + "\\" +
                                        System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filepath, "MD5") + ".pbd";

            return thumbnailFilePath;
        }

        public static string IsThumbnailCacheFileExists(string filepath)
        {
            filepath = filepath.ToLower();
            filepath = PhoebeGlobalString.GetSimplePath(filepath);
            // The hashed-subfolder location is checked first, then a .pbd named by the full-path
            // hash directly inside the thumbnail folder. The first path that exists is returned,
            // or an empty string.
            string thumbnailPath = GetThumbnailCachePath(filepath);

            if (File.Exists(thumbnailPath))
            {
                return thumbnailPath;
            }

            thumbnailPath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filepath, "MD5") + ".pbd";
            if (File.Exists(thumbnailPath))
            {
                return thumbnailPath;
            }

            return string.Empty;
        }

        public static string IsPsd2JpgFileExists(string filepath)
        {
            filepath = filepath.ToLower();
            filepath = PhoebeGlobalString.GetSimplePath(filepath);
            // This is the same two-location search as IsThumbnailCacheFileExists, applied to the
            // PSD's temporary .jpg.
            string psdTempFilePath = GetPsd2JpgFilePath(filepath);

            if (File.Exists(psdTempFilePath))
            {
                return psdTempFilePath;
            }

            psdTempFilePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filepath, "MD5") + ".jpg";
            if (File.Exists(psdTempFilePath))
            {
                return psdTempFilePath;
            }

            return string.Empty;
        }

        private static string GetPsd2JpgFilePath(string filePath)
        {
            filePath = PhoebeGlobalString.GetSimplePath(filePath);
            filePath = filePath.ToLower();

            // The temporary JPEG shares the .pbd's folder and hash name and differs only by
            // extension, so one source maps to both files.
            filePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + GetThumbnailCacheFolderName(filePath) + "\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filePath, "MD5") + ".jpg";
            return filePath;
        }

        public static string IsRaw2JpgFileExists(string filepath)
        {
            filepath = filepath.ToLower();
            filepath = PhoebeGlobalString.GetSimplePath(filepath);
            // This is the same two-location search, applied to the raw file's extracted .jpg.
            string rawTempFilePath = GetRaw2JpgFilePath(filepath);

            if (File.Exists(rawTempFilePath))
            {
                return rawTempFilePath;
            }

            rawTempFilePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filepath, "MD5") + ".jpg";
            if (File.Exists(rawTempFilePath))
            {
                return rawTempFilePath;
            }

            return string.Empty;
        }

        private static string GetRaw2JpgFilePath(string filePath)
        {
            filePath = filePath.ToLower();
            filePath = PhoebeGlobalString.GetSimplePath(filePath);

            // The path built here has the same form as the one from GetPsd2JpgFilePath: the
            // source's hashed folder and hash name with a .jpg extension.
            filePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + GetThumbnailCacheFolderName(filePath) + "\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(filePath, "MD5") + ".jpg";
            return filePath;
        }

        /// <summary>
        /// 根据角度获取预览图
        /// </summary>
        /// <param name="src"></param>
        /// <param name="nAngle"></param>
        /// <returns></returns>
        public static BitmapSource GetThumbnailWithAngle(BitmapSource src, int nAngle)
        {
            // An angle of zero returns the input object itself rather than a new bitmap.
            if (nAngle == 0)
            {
                return src;
            }

            var transformedBitmap = new TransformedBitmap();
            transformedBitmap.BeginInit();
            transformedBitmap.Source = src;
            
            TransformGroup tg = new TransformGroup();
            // Only 90, 180 and 270 add a rotation. Any other angle yields a TransformedBitmap with
            // an empty transform group, which shows src unrotated.
            switch(nAngle)
            {
                case 90:
                    tg.Children.Add(new RotateTransform(90));
                    break;
                case 180:
                    tg.Children.Add(new RotateTransform(180));
                    break;
                case 270:
                    tg.Children.Add(new RotateTransform(270));
                    break;
                default:
                    break;
            }
            
            transformedBitmap.Transform = tg;
            transformedBitmap.EndInit();

            return transformedBitmap;
        }
        #endregion

        #region move thumbnail cache
        public static void RemoveThumbnailCacheFile(string sFilePath)
        {
            sFilePath = sFilePath.ToLower();
            sFilePath = PhoebeGlobalString.GetSimplePath(sFilePath);

            string sCacheFilePath = IsThumbnailCacheFileExists(sFilePath);

            // No cache entry in either location means nothing is removed, including any temporary
            // JPEG.
            if (string.IsNullOrEmpty(sCacheFilePath))
            {
                return;
            }

            string sParentPath;

            try
            {
                // The parent folder is remembered so that it can be removed once its last .pbd is
                // gone.
                sParentPath = System.IO.Path.GetDirectoryName(sCacheFilePath);

                File.Delete(sCacheFilePath);

                if (sFilePath.EndsWith(".psd"))
                {
                    sCacheFilePath = IsPsd2JpgFileExists(sFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        File.Delete(sCacheFilePath);
                    }
                }
                else if (PhoebeGlobalImage.IsSupportRawFile(sFilePath))
                {
                    sCacheFilePath = IsRaw2JpgFileExists(sFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        File.Delete(sCacheFilePath);
                    }
                }

                // The shared root thumbnail folder is always kept. A hashed subfolder is deleted
                // recursively once it holds no .pbd files, which also removes any temporary JPEGs
                // still in it.
                if (!string.Equals(System.IO.Path.GetFullPath(sParentPath).TrimEnd('\\'),
                                   System.IO.Path.GetFullPath(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail").TrimEnd('\\'),
                                   StringComparison.OrdinalIgnoreCase)
                    && Directory.GetFiles(sParentPath, "*.pbd").Length == 0)
                {
                    Directory.Delete(sParentPath, true);
                }
            }
            catch (Exception)
            {
                // On any failure, the path currently held in sCacheFilePath is handed to
                // ExitDeleteThumbNailManager. That is the .pbd or the temporary JPEG, depending on
                // which step failed.
                ExitDeleteThumbNailManager.UniqueInstance.Add(sCacheFilePath);
            }

            // A .pbd in the flat location is also removed, since both locations can hold an entry
            // for the same source.
            sCacheFilePath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\thumbnail\\" + System.Web.Security.FormsAuthentication.HashPasswordForStoringInConfigFile(sFilePath, "MD5") + ".pbd";
            if (File.Exists(sCacheFilePath))
            {
                try
                {
                    File.Delete(sCacheFilePath);
                }
                catch (Exception)
                {
                    ExitDeleteThumbNailManager.UniqueInstance.Add(sCacheFilePath);
                }
            }
        }

        public static bool MoveThumbnailCache(string oldFilePath, string newFilePath)
        {
            try
            {
                // An entry found in either location is moved into the hashed-subfolder layout for
                // the new path. Resolving the new path also creates its folder.
                string sCacheFilePath = IsThumbnailCacheFileExists(oldFilePath);
                string newCacheFilePath = GetThumbnailCachePath(newFilePath);

                // IsThumbnailCacheFileExists returns an empty string when nothing exists, and
                // File.Exists on that is false, so a missing entry returns false.
                if (!File.Exists(sCacheFilePath))
                {
                    return false;
                }

                // File.Move throws when the target exists, so an existing entry for the new path
                // is deleted first.
                if (File.Exists(newCacheFilePath))
                {
                    try
                    {
                        File.Delete(newCacheFilePath);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }

                // The .pbd moves before the temporary JPEG. A false return after this point leaves
                // the .pbd moved and the JPEG still at its old location.
                File.Move(sCacheFilePath, newCacheFilePath);

                if (oldFilePath.EndsWith(".psd"))
                {
                    sCacheFilePath = IsPsd2JpgFileExists(oldFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        string sNewPsdJpgFile = GetPsd2JpgFilePath(newFilePath);

                        if (File.Exists(sNewPsdJpgFile))
                        {
                            try
                            {
                                File.Delete(sNewPsdJpgFile);
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }

                        File.Move(sCacheFilePath, sNewPsdJpgFile);
                    }
                }
                else if (PhoebeGlobalImage.IsSupportRawFile(oldFilePath))
                {
                    sCacheFilePath = IsRaw2JpgFileExists(oldFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        string sNewRawJpgFile = GetRaw2JpgFilePath(newFilePath);

                        if (File.Exists(sNewRawJpgFile))
                        {
                            try
                            {
                                File.Delete(sNewRawJpgFile);
                            }
                            catch (Exception)
                            {
                                return false;
                            }
                        }
                        File.Move(sCacheFilePath, sNewRawJpgFile);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool CopyThumbnailCache(string oldFilePath, string newFilePath)
        {
            try
            {
                string sCacheFilePath = IsThumbnailCacheFileExists(oldFilePath);
                string newCacheFilePath = GetThumbnailCachePath(newFilePath);

                if (!File.Exists(sCacheFilePath))
                {
                    return false;
                }

                // Overwrite is allowed, so an existing entry for the new path is replaced without
                // a separate delete, and the source's entry stays where it is.
                File.Copy(sCacheFilePath, newCacheFilePath, true);

                if (oldFilePath.EndsWith(".psd"))
                {
                    sCacheFilePath = IsPsd2JpgFileExists(oldFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        string sNewPsdJpgFile = GetPsd2JpgFilePath(newFilePath);

                        File.Copy(sCacheFilePath, sNewPsdJpgFile, true);
                    }
                }
                else if (PhoebeGlobalImage.IsSupportRawFile(oldFilePath))
                {
                    sCacheFilePath = IsRaw2JpgFileExists(oldFilePath);
                    if (!string.IsNullOrEmpty(sCacheFilePath))
                    {
                        string sNewRawJpgFile = GetRaw2JpgFilePath(newFilePath);

                        File.Copy(sCacheFilePath, sNewRawJpgFile, true);
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        #endregion

        #region public data
        private static int m_MaxFileCount = 15000;
        /// <summary>
        /// Property id passed to Bitmap.GetPropertyItem for orientation. It is the same tag number
        /// used in the WIC query of GetThumbnailAngleFromExif(BitmapSource).
        /// </summary>
        private static int ORIENTATION_DATA = 274;
        /// <summary>
        /// Property id searched for in PropertyIdList, whose item's bytes are decoded as the
        /// embedded JPEG thumbnail.
        /// </summary>
        private static int THUMBNAIL_DATA = 20507;
        #endregion
    }
}
