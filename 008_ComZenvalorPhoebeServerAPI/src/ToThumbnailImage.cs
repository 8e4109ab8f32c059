/*
 * Makes upload copies of one image. It loads the source once, then for each requested size draws a
 * scaled copy with bicubic interpolation, adds a text or picture watermark if one is set, and
 * saves it as a .jpg in the output folder. Problems are reported through the out error code and
 * sErrParam instead of being thrown. On any failure the method returns null, even when some files
 * were already written. The source's width and height are passed back through the out parameters,
 * so the caller gets them from the same load.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.ServerAPI
{
    /// <summary>
    /// The upload encoder: writes one JPEG per requested size, with the watermark drawn on it.
    /// </summary>
    public static class ToThumbnailImage
    {
        /// <summary>
        /// Each size is fit inside width x height keeping the aspect (0 = the source's own size);
        /// bStretch makes it exactly that size. bWaterMarkWidthLimit draws text on small images too.
        /// Returns the files written (outDir\guid_index.jpg); error is RET_OK on success.
        /// </summary>
        public static string[] EncodeThumbnailImages(Guid guid, string sSrcPath, string sOutDir, EncodeSize[] sizes,
            out int nOutImages, out int nOutThreads, out int nHeightResolution, out int nWidthResolution, out ErrorCode error,
            bool bStretch, WaterMarkParam waterMarkParam, bool bWaterMarkWidthLimit, ref string sErrParam)
        {
            // The outputs are set first so that every early return leaves them defined.
            // nOutThreads is always 1 because the sizes are encoded one after another.
            nOutImages = 0;
            nOutThreads = 1;
            nHeightResolution = 0;
            nWidthResolution = 0;
            error = ErrorCode.RET_OK;
            if (!File.Exists(sSrcPath))
            {
                error = ErrorCode.NotFound;
                sErrParam = sSrcPath;
                return null;
            }
            // Checked before the source is opened, so a missing JPEG codec fails without loading
            // the file; sErrParam is left unchanged in this case.
            if (PhoebeGlobalImage.GetEncoderInfo("image/jpeg") == null)
            {
                error = ErrorCode.Error_ImageCodecInfoNotFound;
                return null;
            }
            Bitmap source;
            try
            {
                // Any load failure, such as a file that isn't a readable image, becomes
                // ImageFormatError instead of an exception.
                source = new Bitmap(sSrcPath);
            }
            catch (Exception)
            {
                error = ErrorCode.ImageFormatError;
                sErrParam = sSrcPath;
                return null;
            }
            string[] outFiles = new string[sizes.Length];
            // The using disposes the source on every way out, including the returns inside the
            // catch clauses.
            using (source)
            {
                nWidthResolution = source.Width;
                nHeightResolution = source.Height;
                try
                {
                    if (!Directory.Exists(sOutDir))
                    {
                        Directory.CreateDirectory(sOutDir);
                    }
                    for (int i = 0; i < sizes.Length; i++)
                    {
                        // A width or height of 0 or less falls back to the source's own size in
                        // that direction.
                        int nWidth = sizes[i].width > 0 ? sizes[i].width : source.Width;
                        int nHeight = sizes[i].height > 0 ? sizes[i].height : source.Height;
                        if (!bStretch)
                        {
                            // Fits inside the box by the smaller ratio. For example, a 4000x3000
                            // source and an 800x800 box give min(0.2, 0.2667) = 0.2, so the copy
                            // is 800x600. A box larger than the source scales it up.
                            double dScale = Math.Min((double)nWidth / source.Width, (double)nHeight / source.Height);
                            // Truncation can reach 0 for very thin images, so each side is kept at
                            // least 1 pixel, which Bitmap needs.
                            nWidth = Math.Max(1, (int)(source.Width * dScale));
                            nHeight = Math.Max(1, (int)(source.Height * dScale));
                        }
                        using (Bitmap bmp = new Bitmap(nWidth, nHeight))
                        {
                            using (Graphics g = Graphics.FromImage(bmp))
                            {
                                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                                g.DrawImage(source, 0, 0, nWidth, nHeight);
                                // No watermark is drawn when the parameter is null or its text or
                                // path is empty. Any type other than PIC_WATERMARK is drawn as
                                // text.
                                if (waterMarkParam != null && !string.IsNullOrEmpty(waterMarkParam.WordOrPicPath))
                                {
                                    if (waterMarkParam.WatermarkType == WATERMARKTYPE.PIC_WATERMARK)
                                    {
                                        PhoebeGlobalImage.AddWatermarkImage(g, waterMarkParam.WordOrPicPath, nWidth, nHeight);
                                    }
                                    else
                                    {
                                        PhoebeGlobalImage.AddWaterMarkText(g, waterMarkParam.WordOrPicPath, nWidth, nHeight, bWaterMarkWidthLimit);
                                    }
                                }
                            }
                            // The name is the guid without hyphens plus the size index, so file i
                            // always matches sizes[i], and calls with different guids don't
                            // collide in one folder.
                            outFiles[i] = Path.Combine(sOutDir, guid.ToString("N") + "_" + i + ".jpg");
                            PhoebeGlobalImage.SaveBitmapFile(bmp, outFiles[i]);
                        }
                        // Counts only the sizes that were saved, so after an exception it shows
                        // how many files were written before the failure.
                        nOutImages++;
                    }
                }
                catch (IOException ex)
                {
                    // The low 16 bits of the HRESULT hold the Win32 code. 0x70 is the disk-full
                    // code and maps to Error_DiskFullSpace; any other I/O failure maps to IOError.
                    error = (System.Runtime.InteropServices.Marshal.GetHRForException(ex) & 0xFFFF) == 0x70 ? ErrorCode.Error_DiskFullSpace : ErrorCode.IOError;
                    sErrParam = ex.Message;
                    return null;
                }
                catch (Exception ex)
                {
                    // Any other failure during resizing, drawing or saving is reported as
                    // Err_DataProcessError, with the exception message in sErrParam.
                    error = ErrorCode.Err_DataProcessError;
                    sErrParam = ex.Message;
                    return null;
                }
            }
            // Every entry is set here, because the loop finished all sizes; an empty sizes array
            // gives an empty array, not null.
            return outFiles;
        }
    }
}
