using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// Every member is static, so the class keeps no per-instance state; the only shared mutable
    /// state is its static fields, including the GDI+ objects at the end that the watermark text
    /// drawing reuses and modifies.
    /// </summary>
    public class PhoebeGlobalImage
    {
        public static Exception LastException = null;

        /// <summary>
        /// The native export is bound by its explicit entry point name, and CharSet.Unicode
        /// marshals both paths as UTF-16 strings. The int result is passed back unchanged, so the
        /// native library defines its meaning. If the DLL cannot be found, the failure shows up
        /// only when the method is first called.
        /// </summary>
        [DllImport("NEImgUtil.dll", CharSet=CharSet.Unicode, EntryPoint="ExtrctRawImageFile")]
        public static extern int ExtrctRawImageFile(string sSrcFile, string sDstFile);
        /// <summary>
        /// Writes value as four bytes, least significant first, at arr[index..index+3], which is
        /// the layout BitConverter.ToInt32 reads back on a little-endian machine as the thumbnail
        /// readers here do. For example, 0x01020304 is stored as 04 03 02 01. There must be four
        /// bytes of room from index on; otherwise an IndexOutOfRangeException is thrown after the
        /// earlier bytes have been written.
        /// </summary>
        public static void AddIntToArr(byte[] arr, int index, int value)
        {
            arr[index] = (byte) (value & 0xff);
            arr[index + 1] = (byte) ((value >> 8) & 0xff);
            arr[index + 2] = (byte) ((value >> 0x10) & 0xff);
            arr[index + 3] = (byte) ((value >> 0x18) & 0xff);
        }

        /// <summary>
        /// Same little-endian layout over eight bytes, matching the BitConverter.ToInt64 read of
        /// the ticks field in GetThumbnailFileParam; 0x0102030405060708 lands as 08 07 06 05 04 03
        /// 02 01. The shifts use long arithmetic, so the upper four bytes are kept.
        /// </summary>
        public static void AddInt64ToArr(byte[] arr, int index, long value)
        {
            arr[index] = (byte) (value & 0xffL);
            arr[index + 1] = (byte) ((value >> 8) & 0xffL);
            arr[index + 2] = (byte) ((value >> 0x10) & 0xffL);
            arr[index + 3] = (byte) ((value >> 0x18) & 0xffL);
            arr[index + 4] = (byte) ((value >> 0x20) & 0xffL);
            arr[index + 5] = (byte) ((value >> 40) & 0xffL);
            arr[index + 6] = (byte) ((value >> 0x30) & 0xffL);
            arr[index + 7] = (byte) ((value >> 0x38) & 0xffL);
        }

        /// <summary>
        /// Stores a colour as A, R, G, B in four consecutive bytes, the same order GetColorFromArr
        /// reads when palette entries under tag 1 of a thumbnail data file are decoded.
        /// </summary>
        public static void AddColorToArr(byte[] arr, int index, System.Windows.Media.Color cl)
        {
            arr[index] = cl.A;
            arr[index + 1] = cl.R;
            arr[index + 2] = cl.G;
            arr[index + 3] = cl.B;
        }

        /// <summary>
        /// Decides purely by extension: the path is lower-cased and cut at its last dot, and that
        /// suffix, dot included, is compared with eighteen raw camera extensions. A path with no
        /// dot returns false. A dot in a folder name with none in the file name gives a suffix that
        /// contains a path separator, which matches nothing. GetThumbnail uses this test to send
        /// raw files through a converted JPEG.
        /// </summary>
        public static bool IsSupportRawFile(string sFilePath)
        {
            string lower = sFilePath.ToLower();
            int index = lower.LastIndexOf(".");
            if (index < 0)
            {
                return false;
            }
            string ext = lower.Substring(index);
            // The whole condition is true only when the suffix equals none of the listed
            // extensions, so reaching the false below means the file is not treated as raw; a
            // match anywhere falls through to true.
            if (((((!(ext == ".nef") && !(ext == ".crw")) && (!(ext == ".cr2") && !(ext == ".dcr"))) && ((!(ext == ".kdc") && !(ext == ".k25")) && (!(ext == ".mrw") && !(ext == ".arw")))) && (((!(ext == ".srf") && !(ext == ".sr2")) && (!(ext == ".orf") && !(ext == ".mos"))) && ((!(ext == ".raf") && !(ext == ".pxn")) && (!(ext == ".mef") && !(ext == ".raw"))))) && ((ext != ".pef") && (ext != ".dng")))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Maps the int stored in a thumbnail data file header to a WPF pixel format, 1 to 26 in
        /// the order listed. Any index outside that range, 0 included, yields PixelFormats.Default,
        /// so an unknown value decodes with Default rather than failing here.
        /// GetPixelIndexFromFormat is the inverse.
        /// </summary>
        public static System.Windows.Media.PixelFormat GetFormatFromIndex(int nIndex)
        {
            switch (nIndex)
            {
                case 1: return System.Windows.Media.PixelFormats.Bgr101010;
                case 2: return System.Windows.Media.PixelFormats.Bgr24;
                case 3: return System.Windows.Media.PixelFormats.Bgr32;
                case 4: return System.Windows.Media.PixelFormats.Bgr555;
                case 5: return System.Windows.Media.PixelFormats.Bgr565;
                case 6: return System.Windows.Media.PixelFormats.Bgra32;
                case 7: return System.Windows.Media.PixelFormats.BlackWhite;
                case 8: return System.Windows.Media.PixelFormats.Cmyk32;
                case 9: return System.Windows.Media.PixelFormats.Default;
                case 10: return System.Windows.Media.PixelFormats.Gray16;
                case 11: return System.Windows.Media.PixelFormats.Gray2;
                case 12: return System.Windows.Media.PixelFormats.Gray32Float;
                case 13: return System.Windows.Media.PixelFormats.Gray4;
                case 14: return System.Windows.Media.PixelFormats.Gray8;
                case 15: return System.Windows.Media.PixelFormats.Indexed1;
                case 0x10: return System.Windows.Media.PixelFormats.Indexed2;
                case 0x11: return System.Windows.Media.PixelFormats.Indexed4;
                case 0x12: return System.Windows.Media.PixelFormats.Indexed8;
                case 0x13: return System.Windows.Media.PixelFormats.Pbgra32;
                case 20: return System.Windows.Media.PixelFormats.Prgba128Float;
                case 0x15: return System.Windows.Media.PixelFormats.Prgba64;
                case 0x16: return System.Windows.Media.PixelFormats.Rgb128Float;
                case 0x17: return System.Windows.Media.PixelFormats.Rgb24;
                case 0x18: return System.Windows.Media.PixelFormats.Rgb48;
                case 0x19: return System.Windows.Media.PixelFormats.Rgba128Float;
                case 0x1a: return System.Windows.Media.PixelFormats.Rgba64;
            }
            return System.Windows.Media.PixelFormats.Default;
        }
        /// <summary>
        /// Inverse of GetFormatFromIndex, checked top to bottom with PixelFormat equality: each of
        /// the 26 known formats returns its index, so Bgra32 gives 6 and GetFormatFromIndex(6)
        /// gives Bgra32 back. Any other format returns 1000, which GetFormatFromIndex does not
        /// recognise and turns into Default, so such a format does not survive a round trip.
        /// </summary>
        public static int GetPixelIndexFromFormat(System.Windows.Media.PixelFormat format)
        {
            if (format == System.Windows.Media.PixelFormats.Bgr101010)
            {
                return 1;
            }
            if (format == System.Windows.Media.PixelFormats.Bgr24)
            {
                return 2;
            }
            if (format == System.Windows.Media.PixelFormats.Bgr32)
            {
                return 3;
            }
            if (format == System.Windows.Media.PixelFormats.Bgr555)
            {
                return 4;
            }
            if (format == System.Windows.Media.PixelFormats.Bgr565)
            {
                return 5;
            }
            if (format == System.Windows.Media.PixelFormats.Bgra32)
            {
                return 6;
            }
            if (format == System.Windows.Media.PixelFormats.BlackWhite)
            {
                return 7;
            }
            if (format == System.Windows.Media.PixelFormats.Cmyk32)
            {
                return 8;
            }
            if (format == System.Windows.Media.PixelFormats.Default)
            {
                return 9;
            }
            if (format == System.Windows.Media.PixelFormats.Gray16)
            {
                return 10;
            }
            if (format == System.Windows.Media.PixelFormats.Gray2)
            {
                return 11;
            }
            if (format == System.Windows.Media.PixelFormats.Gray32Float)
            {
                return 12;
            }
            if (format == System.Windows.Media.PixelFormats.Gray4)
            {
                return 13;
            }
            if (format == System.Windows.Media.PixelFormats.Gray8)
            {
                return 14;
            }
            if (format == System.Windows.Media.PixelFormats.Indexed1)
            {
                return 15;
            }
            if (format == System.Windows.Media.PixelFormats.Indexed2)
            {
                return 0x10;
            }
            if (format == System.Windows.Media.PixelFormats.Indexed4)
            {
                return 0x11;
            }
            if (format == System.Windows.Media.PixelFormats.Indexed8)
            {
                return 0x12;
            }
            if (format == System.Windows.Media.PixelFormats.Pbgra32)
            {
                return 0x13;
            }
            if (format == System.Windows.Media.PixelFormats.Prgba128Float)
            {
                return 20;
            }
            if (format == System.Windows.Media.PixelFormats.Prgba64)
            {
                return 0x15;
            }
            if (format == System.Windows.Media.PixelFormats.Rgb128Float)
            {
                return 0x16;
            }
            if (format == System.Windows.Media.PixelFormats.Rgb24)
            {
                return 0x17;
            }
            if (format == System.Windows.Media.PixelFormats.Rgb48)
            {
                return 0x18;
            }
            if (format == System.Windows.Media.PixelFormats.Rgba128Float)
            {
                return 0x19;
            }
            if (format == System.Windows.Media.PixelFormats.Rgba64)
            {
                return 0x1a;
            }
            return 0x3e8;
        }

        /// <summary>
        /// Convenience overload for callers that need only the stored original size; the angle and
        /// type read from the file are discarded.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetThumbnailFromDataFile(string sThumbnailFilePath, out System.Windows.Size oriSize)
        {
            int angle;
            int type;
            return GetThumbnailFromDataFile(sThumbnailFilePath, out oriSize, out angle, out type);
        }
        
        /// <summary>
        /// Decodes a thumbnail data file into a BitmapSource. The header supplies the original size
        /// (returned in oriSize), bit depth, pixel dimensions, DPI, format index and type, and the
        /// tag list after it may supply a palette, a rotation angle and a code format. JPEG and PNG
        /// payloads are decoded from the bytes before the header, and a code format of zero builds
        /// a raw bitmap from the buffer. nAngle is only reported; the bitmap is not rotated here.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapSource GetThumbnailFromDataFile(string sThumbnailFilePath, out System.Windows.Size oriSize, out int nAngle, out int nType)
        {
            CODE_FORMAT codeFormat = CODE_FORMAT.CODE_FORMAT_ORIGINAL;
            oriSize = new System.Windows.Size(0.0, 0.0);
            nAngle = 0;
            nType = 0;
            // A missing file returns null with oriSize 0×0 and angle and type 0; an empty file
            // does the same just below.
            if (!File.Exists(sThumbnailFilePath))
            {
                return null;
            }
            System.Windows.Media.Imaging.BitmapSource source = null;
            byte[] buffer = null;
            try
            {
                buffer = File.ReadAllBytes(sThumbnailFilePath);
                if (buffer.Length == 0)
                {
                    return null;
                }
                if (buffer != null)
                {
                    // The trailing int is the header offset. With the header at byte 5000, width
                    // is read at 5000, height at 5004 and depth at 5008, continuing in four-byte
                    // steps up to nType at 5032.
                    int index = BitConverter.ToInt32(buffer, buffer.Length - 4);
                    int width = BitConverter.ToInt32(buffer, index);
                    int height = BitConverter.ToInt32(buffer, index + 4);
                    oriSize.Width = width;
                    oriSize.Height = height;
                    int depth = BitConverter.ToInt32(buffer, index + 8);
                    int pixelWidth = BitConverter.ToInt32(buffer, index + 12);
                    int pixelHeight = BitConverter.ToInt32(buffer, index + 0x10);
                    int dpiX = BitConverter.ToInt32(buffer, index + 0x14);
                    int dpiY = BitConverter.ToInt32(buffer, index + 0x18);
                    int formatIndex = BitConverter.ToInt32(buffer, index + 0x1c);
                    // WebPalette is the fallback palette and is replaced only when a tag 1 entry
                    // appears.
                    BitmapPalette webPalette = System.Windows.Media.Imaging.BitmapPalettes.WebPalette;
                    nType = BitConverter.ToInt32(buffer, index + 0x20);
                    // Tags begin 44 bytes past the header start: nine four-byte fields, then eight
                    // bytes that GetThumbnailFileParam reads as a tick count and this method
                    // skips. With the header at 5000, the first tag is read at 5044.
                    index += 0x2c;
                    // Stops before the trailing offset int, so that value is never parsed as a
                    // tag. Each tag is an int id followed by its data, and each branch advances by
                    // the size of the entry it just read.
                    while (index < (buffer.Length - 4))
                    {
                        int tag = BitConverter.ToInt32(buffer, index);
                        if (tag == 1)
                        {
                            // A palette entry is the tag, a colour count, then count ARGB colours
                            // of four bytes each; a colour that runs past the buffer end comes
                            // back as White from GetColorFromArr instead of throwing.
                            int colorCount = BitConverter.ToInt32(buffer, index + 4);
                            List<System.Windows.Media.Color> colors = new List<System.Windows.Media.Color>();
                            for (int i = 0; i < colorCount; i++)
                            {
                                System.Windows.Media.Color cl = GetColorFromArr(buffer, (index + 8) + (i * 4));
                                colors.Add(cl);
                            }
                            webPalette = new BitmapPalette(colors);
                            // Skips tag, count and colours together: a 16-colour palette advances
                            // (16 + 2) * 4 = 72 bytes.
                            index += (colors.Count + 2) * 4;
                        }
                        else if (tag == 2)
                        {
                            nAngle = BitConverter.ToInt32(buffer, index + 4);
                            index += 8;
                        }
                        else if (tag == 3)
                        {
                            codeFormat = (CODE_FORMAT) BitConverter.ToInt32(buffer, index + 4);
                            index += 8;
                        }
                        else if (tag != 0)
                        {
                            // Any tag id other than 0 to 3 ends parsing and keeps whatever
                            // palette, angle and code format were already read.
                            break;
                        }
                        else
                        {
                            // Tag 0 is passed over as an id plus one int, eight bytes in total.
                            index += 8;
                        }
                    }
                    if (codeFormat == CODE_FORMAT.CODE_FORMAT_JPEG)
                    {
                        // For encoded payloads the header offset doubles as the payload length:
                        // the JPEG stream covers bytes 0 up to the header, so with the header at
                        // 5000 the decoder sees 5000 bytes. Frames[0] takes the first frame.
                        index = BitConverter.ToInt32(buffer, buffer.Length - 4);
                        MemoryStream jpegStream = new MemoryStream(buffer, 0, index);
                        JpegBitmapDecoder decoder = new JpegBitmapDecoder(jpegStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        source = decoder.Frames[0];
                    }
                    else if (codeFormat == CODE_FORMAT.CODE_FORMAT_PNG)
                    {
                        // Same layout as the JPEG case, with a PNG decoder over bytes 0 up to the
                        // header offset.
                        index = BitConverter.ToInt32(buffer, buffer.Length - 4);
                        MemoryStream pngStream = new MemoryStream(buffer, 0, index);
                        PngBitmapDecoder pngDecoder = new PngBitmapDecoder(pngStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
                        source = pngDecoder.Frames[0];
                    }
                    else
                    {
                        // Only a code format value of zero goes on to the raw path; any other
                        // value that is neither JPEG nor PNG returns null.
                        if (codeFormat != 0)
                        {
                            return null;
                        }
                        System.Windows.Media.PixelFormat pixelFormat = GetFormatFromIndex(formatIndex);
                        // Raw pixel rows start at byte 0 of the file, and stride is the row size
                        // in bytes rounded up to a whole byte: 10 pixels at 24 bits give (240 + 7)
                        // / 8 = 30 bytes.
                        int stride = ((pixelWidth * depth) + 7) / 8;
                        if (pixelFormat == System.Windows.Media.PixelFormats.Indexed4)
                        {
                            // With 4-bit depth and 10 pixels, this gives 5 bytes per row.
                            stride = ((pixelWidth * depth) + 7) / 8;
                        }
                        // Create reads pixelHeight * stride bytes from the start of the whole
                        // buffer, so the header and tags after the pixels are not part of the
                        // image. Arguments that do not fit together throw, and the catch below
                        // then leaves source null.
                        source = BitmapSource.Create(pixelWidth, pixelHeight, (double) dpiX, (double) dpiY, pixelFormat, webPalette, buffer, stride);
                    }
                    if (source == null)
                    {
                        return null;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                buffer = null;
            }
            // Every exception is swallowed, and source is assigned only at the end of each
            // decoding branch, so a failure anywhere gives null. The output parameters keep
            // whatever values were read before the failure.
            return source;
        }
        /// <summary>
        /// Reads only the width and height at the header offset, which the trailing int gives,
        /// without loading the whole file. A missing or empty file, a short read or any exception
        /// returns false with oriSize left as Size.Empty. The stream is closed in finally on every
        /// path after it is opened.
        /// </summary>
        public static bool GetThumbnailOriSize(string sThumbnailFile, out System.Windows.Size oriSize)
        {
            oriSize = System.Windows.Size.Empty;
            FileStream stream = null;
            if (File.Exists(sThumbnailFile) == false)
            {
                return false;
            }
            try
            {
                stream = new FileStream(sThumbnailFile, FileMode.Open, FileAccess.Read);
                if (stream.Length <= 0L)
                {
                    return false;
                }
                // The eight-byte buffer is reused: first for the four-byte offset, then for width
                // and height.
                byte[] buffer = new byte[8];
                stream.Position = stream.Length - 4L;
                if (stream.Read(buffer, 0, 4) < 4)
                {
                    return false;
                }
                int offset = BitConverter.ToInt32(buffer, 0);
                stream.Position = offset;
                if (stream.Read(buffer, 0, 8) < 8)
                {
                    return false;
                }
                oriSize = new System.Windows.Size((double) BitConverter.ToInt32(buffer, 0), (double) BitConverter.ToInt32(buffer, 4));
                buffer = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

         /// <summary>
         /// Reads the type int and the eight-byte tick count stored at header offset +32 and +36,
         /// locating the header through the final four bytes as elsewhere. For a header at 5000,
         /// type is at 5032 and ticks occupy 5036 through 5043. A missing or empty file, a short
         /// read or an exception returns false with both outputs zero.
         /// </summary>
         public static bool GetThumbnailFileParam(string sThumbnailFile, out long ticks, out int nType)
        {
            ticks = 0L;
            nType = 0;
            FileStream stream = null;
            if (File.Exists(sThumbnailFile) == false)
            {
                return false;
            }
            try
            {
                stream = new FileStream(sThumbnailFile, FileMode.Open, FileAccess.Read);
                if (stream.Length <= 0L)
                {
                    return false;
                }
                byte[] buffer = new byte[12];
                stream.Position = stream.Length - 4L;
                if (stream.Read(buffer, 0, 4) < 4)
                {
                    return false;
                }
                int offset = BitConverter.ToInt32(buffer, 0);
                stream.Position = offset + 0x20;
                if (stream.Read(buffer, 0, 12) < 12)
                {
                    return false;
                }
                nType = BitConverter.ToInt32(buffer, 0);
                ticks = BitConverter.ToInt64(buffer, 4);
                buffer = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

         /// <summary>
         /// Adds the rotation angle to the other overload's results by walking the tag list by hand
         /// instead of loading the file. It handles an optional palette entry followed by an angle
         /// entry. Tag 1 is skipped using its colour count, and if the next tag, or the first when
         /// there is no palette, is 2, its value becomes nAngle. A code format tag first, or any
         /// other order, leaves nAngle at 0.
         /// </summary>
         public static bool GetThumbnailFileParam(string sThumbnailFile, out long ticks, out int nType, out int nAngle)
        {
            ticks = 0L;
            nType = 0;
            nAngle = 0;
            FileStream stream = null;
            if (File.Exists(sThumbnailFile) == false)
            {
                return false;
            }
            try
            {
                stream = new FileStream(sThumbnailFile, FileMode.Open, FileAccess.Read);
                if (stream.Length <= 0L)
                {
                    return false;
                }
                byte[] buffer = new byte[12];
                byte[] tagBuffer = new byte[4];
                stream.Position = stream.Length - 4L;
                if (stream.Read(buffer, 0, 4) < 4)
                {
                    return false;
                }
                int offset = BitConverter.ToInt32(buffer, 0);
                stream.Position = (long) (offset + 0x20);
                if (stream.Read(buffer, 0, 12) < 12)
                {
                    return false;
                }
                nType = BitConverter.ToInt32(buffer, 0);
                ticks = BitConverter.ToInt64(buffer, 4);
                // Once type and ticks are read, the call counts as a success, so any read past
                // this point that comes up short returns true with nAngle left at 0.
                offset += 0x2c;
                stream.Position = offset;
                if (stream.Read(tagBuffer, 0, 4) < 4)
                {
                    return true;
                }
                int tag = BitConverter.ToInt32(tagBuffer, 0);
                // offset tracks the stream position by hand and must grow by exactly the bytes
                // each read consumed. After a palette of n colours it has moved 8 + 4n bytes past
                // the tag start, which is where the next tag is read.
                offset += 4;
                if (tag == 1)
                {
                    stream.Read(tagBuffer, 0, 4);
                    int colorCount = BitConverter.ToInt32(tagBuffer, 0);
                    offset += 4;
                    offset += colorCount * 4;
                    stream.Position = offset;
                    if (stream.Read(tagBuffer, 0, 4) < 4)
                    {
                        return true;
                    }
                    tag = BitConverter.ToInt32(tagBuffer, 0);
                    offset += 4;
                }
                // When tag 2 is found, the stream already sits just after the tag id, so the next
                // four bytes are the angle.
                if (tag == 2)
                {
                    if (stream.Read(tagBuffer, 0, 4) < 4)
                    {
                        return true;
                    }
                    nAngle = BitConverter.ToInt32(tagBuffer, 0);
                }
                buffer = null;
                tagBuffer = null;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }
        /// <summary>
        /// Builds a colour from four bytes in A, R, G, B order starting at nindex. When fewer than
        /// four bytes remain, meaning nindex + 3 is past the last element, it returns White instead
        /// of throwing.
        /// </summary>
        public static System.Windows.Media.Color GetColorFromArr(byte[] arr, int nindex)
        {
            if ((nindex + 3) > (arr.Length - 1))
            {
                return System.Windows.Media.Colors.White;
            }
            System.Windows.Media.Color color = System.Windows.Media.Color.FromArgb(arr[nindex], arr[nindex + 1], arr[nindex + 2], arr[nindex + 3]);
            return color;
        }

         /// <summary>
         /// Saves a GDI+ bitmap with the encoder chosen from the file extension; "out.jpg", for
         /// example, maps to image/jpeg and the JPEG encoder. It returns false for a null bitmap or
         /// for an extension GetEncoderString does not map. Exceptions from Save reach the caller.
         /// </summary>
         public static bool SaveBitmapFile(Bitmap bmp, string sFileName)
        {
            if (bmp == null)
            {
                return false;
            }
            string encoderString = GetEncoderString(sFileName);
            if (encoderString == "")
            {
                return false;
            }
            ImageCodecInfo encoderInfo = GetEncoderInfo(encoderString);
            // The single encoder parameter is Quality at 92, on the 0 to 100 scale the JPEG
            // encoder uses.
            System.Drawing.Imaging.Encoder colorDepth = System.Drawing.Imaging.Encoder.Quality;
            EncoderParameters encoderParams = new EncoderParameters(1);
            EncoderParameter parameter = new EncoderParameter(colorDepth, 92L);
            encoderParams.Param[0] = parameter;
            bmp.Save(sFileName, encoderInfo, encoderParams);
            // The parameter objects are disposed only after Save returns normally.
            parameter.Dispose();
            encoderParams.Dispose();
            return true;
        }
        /// <summary>
        /// Linear search of the installed GDI+ encoders for an exact, case-sensitive MIME match; it
        /// returns null when nothing matches, an empty string included.
        /// </summary>
        public static ImageCodecInfo GetEncoderInfo(string mimeType)
        {
            ImageCodecInfo[] imageEncoders = ImageCodecInfo.GetImageEncoders();
            for (int i = 0; i < imageEncoders.Length; i++)
            {
                if (imageEncoders[i].MimeType == mimeType)
                {
                    return imageEncoders[i];
                }
            }
            return null;
        }

         /// <summary>
         /// Maps an extension to the MIME type GetEncoderInfo looks up: four JPEG spellings to
         /// image/jpeg, plus bmp, gif, png and tif/tiff. The path is lower-cased first, so ".JPG"
         /// matches too. Any other extension, or no dot at all, gives an empty string, which
         /// SaveBitmapFile treats as unsupported.
         /// </summary>
         public static string GetEncoderString(string sfilepath)
        {
            string mime = "";
            string lower = sfilepath.ToLower();
            int index = lower.LastIndexOf(".");
            if (index < 0)
            {
                return string.Empty;
            }
            string ext = lower.Substring(index);
            string key = ext;
            if (key != null)
            {
                if (((key != ".jpg") && (key != ".jpeg")) && ((key != ".jpe") && (key != ".jfif")))
                {
                    if (key == ".bmp")
                    {
                        mime = "image/bmp";
                    }
                    else if (key == ".gif")
                    {
                        mime = "image/gif";
                    }
                    else if (key == ".png")
                    {
                        mime = "image/png";
                    }
                    else if ((key == ".tif") || (key == ".tiff"))
                    {
                        mime = "image/tiff";
                    }
                }
                else
                {
                    mime = "image/jpeg";
                }
            }
            return mime;
        }

         /// <summary>
         /// Decodes a PSD through PhoebeImagePsd. If construction throws, the message is logged and
         /// null is returned, and null also comes back when no bitmap is produced. When
         /// sCachFilePath is not empty, a copy is saved there with the encoder its extension
         /// selects. The result is a frozen BitmapImage at full size.
         /// </summary>
         public static BitmapSource LoadPsdFile(string sFilePath, string sCachFilePath)
        {
            MemoryStream stream = null;
            PhoebeImagePsd psd = null;
            try
            {
                psd = new PhoebeImagePsd(sFilePath);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
                psd = null;
                return null;
            }
            System.Drawing.Bitmap psdImage = psd.PSDImage;
            if (psdImage == null)
            {
                return null;
            }
            if (sCachFilePath != "")
            {
                SaveBitmapFile(psdImage, sCachFilePath);
            }
            // The bitmap is re-encoded as JPEG in memory so WPF can decode it. After Save, the
            // first stream's position is at its end, so ToArray copies the bytes into a fresh
            // stream positioned at 0 for the image to read.
            stream = new MemoryStream();
            psdImage.Save(stream, ImageFormat.Jpeg);
            System.Windows.Media.Imaging.BitmapImage image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(stream.ToArray());
            image.EndInit();
            // Freezing makes the image read-only and usable from threads other than the one that
            // created it.
            image.Freeze();
            psd = null;
            return image;
        }
        /// <summary>
        /// Loads an image for display, scaled toward nDecodeWidth by nDecodeHeight. PSD and raw
        /// paths are replaced by a converted file from PhoebeGlobalThumbNailManager, which
        /// SaveThumbnailData creates when it is absent. The first frame's size goes to oriSize and
        /// selected metadata is copied into metaData. nShowType becomes 0 only when a smaller image
        /// is kept at its own size and stays 1 otherwise. Any exception gives null, with the
        /// outputs partly filled.
        /// </summary>
        public static BitmapSource GetThumbnail(string sPath, int nDecodeWidth, int nDecodeHeight, bool bthumbnail, bool bFit, bool bForce, out int nShowType, out System.Windows.Size oriSize, out System.Windows.Media.Imaging.BitmapMetadata metaData)
        {
            Stream source = null;
            BitmapSource result = null;
            nShowType = 1;
            oriSize = new System.Windows.Size(0.0, 0.0);
            // metaData starts as an empty JPEG-format metadata object, so callers get a non-null
            // value even when the file carries no metadata.
            metaData = new System.Windows.Media.Imaging.BitmapMetadata("jpg");
            // Lower-casing here makes the extension tests below case-insensitive, and the
            // lower-cased path is also what goes to PhoebeGlobalThumbNailManager.
            sPath = sPath.ToLower();
            string str = sPath;
            try
            {
                if (sPath.EndsWith(".psd"))
                {
                    str = PhoebeGlobalThumbNailManager.IsPsd2JpgFileExists(sPath);
                    if (File.Exists(str) == false)
                    {
                        PhoebeGlobalThumbNailManager.SaveThumbnailData(sPath, nDecodeWidth, true, true, true);
                    }
                }
                else if (IsSupportRawFile(sPath))
                {
                    str = PhoebeGlobalThumbNailManager.IsRaw2JpgFileExists(sPath);
                    if (File.Exists(str) == false)
                    {
                        PhoebeGlobalThumbNailManager.SaveThumbnailData(sPath, nDecodeWidth, true, true, true);
                    }
                }
                // This second existence check covers both a conversion that produced no file and
                // an ordinary path that does not exist.
                if (File.Exists(str) == false)
                {
                    return null;
                }
                // The file is read fully into memory, so the decoder works on a MemoryStream and
                // the file itself is not held open.
                byte[] buffer = File.ReadAllBytes(str);
                source = new MemoryStream(buffer);
                BitmapDecoder decoder = BitmapDecoder.Create(source, BitmapCreateOptions.None, BitmapCacheOption.None);
                System.Windows.Media.Imaging.BitmapFrame frame = decoder.Frames[0];
                if (frame.Metadata != null)
                {
                    BitmapMetadata srcMetadata = frame.Metadata as BitmapMetadata;
                    // Only seven properties are copied into a fresh object of the same metadata
                    // format; if an assignment throws, copying stops there and the fields copied
                    // so far remain.
                    metaData = new BitmapMetadata(srcMetadata.Format);
                    try
                    {
                        if (srcMetadata.ApplicationName != null)
                        {
                            metaData.ApplicationName = srcMetadata.ApplicationName;
                        }
                        if (srcMetadata.Author != null)
                        {
                            metaData.Author = srcMetadata.Author;
                        }
                        if (srcMetadata.CameraManufacturer != null)
                        {
                            metaData.CameraManufacturer = srcMetadata.CameraManufacturer;
                        }
                        if (srcMetadata.CameraModel != null)
                        {
                            metaData.CameraModel = srcMetadata.CameraModel;
                        }
                        if (srcMetadata.Copyright != null)
                        {
                            metaData.Copyright = srcMetadata.Copyright;
                        }
                        if (srcMetadata.DateTaken != null)
                        {
                            metaData.DateTaken = srcMetadata.DateTaken;
                        }
                        if (srcMetadata.Title != null)
                        {
                            metaData.Title = srcMetadata.Title;
                        }
                    }
                    catch (NotSupportedException)
                    {
                    }
                    catch (Exception)
                    {
                    }
                }
                oriSize = new System.Windows.Size((double) frame.PixelWidth, (double) frame.PixelHeight);
                // With bthumbnail set and an embedded thumbnail present, the decoded frame itself
                // is copied at full size, with no scaling and nShowType left at 1.
                if (bthumbnail && (frame.Thumbnail != null))
                {
                    result = new System.Windows.Media.Imaging.WriteableBitmap(frame);
                }
                else
                {
                    int pixelHeight = frame.PixelHeight;
                    int pixelWidth = frame.PixelWidth;
                    int targetHeight = 0;
                    int targetWidth = 0;
                    double scaleX = 1.0;
                    double scaleY = 1.0;
                    // With bFit the target keeps the aspect ratio: a zero request in one dimension
                    // is derived from the other, and otherwise the tighter ratio wins. For a
                    // 4000×3000 image and a 400×400 request, 400/3000 is not below 400/4000, so
                    // width is 400 and height is 3000 * 400 / 4000 = 300. Integer division
                    // truncates the derived side.
                    if (bFit)
                    {
                        if (nDecodeHeight == 0)
                        {
                            targetWidth = nDecodeWidth;
                            targetHeight = (pixelHeight * targetWidth) / pixelWidth;
                        }
                        else if (nDecodeWidth == 0)
                        {
                            targetHeight = nDecodeHeight;
                            targetWidth = (pixelWidth * targetHeight) / pixelHeight;
                        }
                        else if ((((double) nDecodeHeight) / ((double) pixelHeight)) < (((double) nDecodeWidth) / ((double) pixelWidth)))
                        {
                            targetHeight = nDecodeHeight;
                            targetWidth = (pixelWidth * targetHeight) / pixelHeight;
                        }
                        else
                        {
                            targetWidth = nDecodeWidth;
                            targetHeight = (pixelHeight * targetWidth) / pixelWidth;
                        }
                    }
                    else
                    {
                        // Without bFit both requested sizes are used as given, so the two scales
                        // may differ and the image may be stretched; a zero request gives a zero
                        // scale on that axis.
                        targetWidth = nDecodeWidth;
                        targetHeight = nDecodeHeight;
                    }
                    scaleX = ((double) targetWidth) / ((double) pixelWidth);
                    scaleY = ((double) targetHeight) / ((double) pixelHeight);
                    // An image smaller than the target in both directions is kept at its own size
                    // rather than enlarged, unless it is a GIF or bForce is set; those are always
                    // scaled, even upward.
                    if (((pixelWidth < targetWidth) && (pixelHeight < targetHeight)) && (sPath.EndsWith(".gif") == false) && (bForce == false))
                    {
                        result = new System.Windows.Media.Imaging.WriteableBitmap(frame);
                        nShowType = 0;
                    }
                    else
                    {
                        // TransformedBitmap applies the scale between BeginInit and EndInit, and
                        // the WriteableBitmap then takes its own copy of the pixels, which is why
                        // the finally block can close the memory stream.
                        TransformedBitmap transformed = new TransformedBitmap();
                        transformed.BeginInit();
                        transformed.Source = frame;
                        System.Windows.Media.TransformGroup group = new System.Windows.Media.TransformGroup();
                        group.Children.Add(new System.Windows.Media.ScaleTransform(scaleX, scaleY));
                        transformed.Transform = group;
                        transformed.EndInit();
                        result = new System.Windows.Media.Imaging.WriteableBitmap(transformed);
                    }
                }
            }
            catch (Exception)
            {
                if (result != null)
                {
                    result = null;
                }
            }
            finally
            {
                if (source != null)
                {
                    source.Close();
                    source = null;
                }
            }
            return result;
        }
        /// <summary>
        /// Returns the decoded first frame without resizing it and only computes thumbSize, the
        /// size that fits inside nDecodeWidth by nDecodeHeight with the aspect ratio kept. oriSize
        /// gets the pixel size. metaData gets a copy of selected fields, or stays null when the
        /// frame has no metadata or a copy raises NotSupportedException. A missing file or any
        /// decoding exception returns null.
        /// </summary>
        public static BitmapSource GetThumbnail(string FilePath, double nDecodeWidth, double nDecodeHeight, 
            out System.Windows.Size thumbSize, out System.Windows.Size oriSize, out System.Windows.Media.Imaging.BitmapMetadata metaData)
        {
            Stream source = null;
            oriSize = new System.Windows.Size(0.0, 0.0);
            thumbSize = new System.Windows.Size(0.0, 0.0);
            metaData = null;
            if (File.Exists(FilePath) == false)
            {
                return null;
            }
            try
            {
                byte[] buffer = File.ReadAllBytes(FilePath);
                source = new MemoryStream(buffer);
                BitmapDecoder decoder = BitmapDecoder.Create(source, BitmapCreateOptions.None, BitmapCacheOption.None);
                if (decoder == null)
                {
                    return null;
                }
                System.Windows.Media.Imaging.BitmapFrame frame = decoder.Frames[0];
                if (frame.Metadata != null)
                {
                    BitmapMetadata srcMetadata = frame.Metadata as BitmapMetadata;
                    metaData = new BitmapMetadata(srcMetadata.Format);
                    try
                    {
                        if (srcMetadata.ApplicationName != null)
                        {
                            metaData.ApplicationName = srcMetadata.ApplicationName;
                        }
                        if (srcMetadata.Author != null)
                        {
                            metaData.Author = srcMetadata.Author;
                        }
                        if (srcMetadata.CameraManufacturer != null)
                        {
                            metaData.CameraManufacturer = srcMetadata.CameraManufacturer;
                        }
                        if (srcMetadata.CameraModel != null)
                        {
                            metaData.CameraModel = srcMetadata.CameraModel;
                        }
                        if (srcMetadata.Copyright != null)
                        {
                            metaData.Copyright = srcMetadata.Copyright;
                        }
                        if (srcMetadata.DateTaken != null)
                        {
                            metaData.DateTaken = srcMetadata.DateTaken;
                        }
                        if (srcMetadata.Title != null)
                        {
                            metaData.Title = srcMetadata.Title;
                        }
                    }
                    catch (NotSupportedException)
                    {
                        metaData = null;
                    }
                    catch (Exception)
                    {
                    }
                }
                oriSize = new System.Windows.Size((double) frame.PixelWidth, (double) frame.PixelHeight);
                double pixelWidth = frame.PixelWidth;
                double pixelHeight = frame.PixelHeight;
                // Images smaller than the box in both directions keep their own size, except GIFs,
                // which are always fitted, with the extension test ignoring case. Otherwise an
                // image proportionally wider than the box takes the box width: a 4000×3000 image
                // in a 200×200 box has 4000/3000 ≥ 1, giving 200 × 150.
                if (((pixelWidth < nDecodeWidth) && (pixelHeight < nDecodeHeight)) && 
                    (FilePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase) == false))
                {
                    thumbSize.Width = pixelWidth;
                    thumbSize.Height = pixelHeight;
                }
                else if ((pixelWidth / pixelHeight) >= (nDecodeWidth / nDecodeHeight))
                {
                    thumbSize.Width = nDecodeWidth;
                    thumbSize.Height = (nDecodeWidth / pixelWidth) * pixelHeight;
                }
                else
                {
                    thumbSize.Width = (nDecodeHeight / pixelHeight) * pixelWidth;
                    thumbSize.Height = nDecodeHeight;
                }
                // The memory stream is dropped rather than closed, and the decoder used
                // BitmapCacheOption.None, so the returned frame can still read pixel data from
                // that in-memory buffer later.
                return frame;
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (source != null)
                {
                    source = null;
                }
            }
        }
        /// <summary>
        /// Follows the same steps as the GetThumbnail overload above, but succeeds only when the
        /// first frame has an embedded thumbnail, and that thumbnail is what it returns. thumbSize
        /// is computed from the full frame's pixel size, so it describes the fitted size of the
        /// full image rather than the thumbnail's own dimensions.
        /// </summary>
        public static BitmapSource GetThumbnailTrue(string FilePath, double nDecodeWidth, double nDecodeHeight, out System.Windows.Size thumbSize, out System.Windows.Size oriSize, out System.Windows.Media.Imaging.BitmapMetadata metaData)
        {
            Stream source = null;
            oriSize = new System.Windows.Size(0.0, 0.0);
            thumbSize = new System.Windows.Size(0.0, 0.0);
            metaData = null;
            if (File.Exists(FilePath) == false)
            {
                return null;
            }
            try
            {
                byte[] buffer = File.ReadAllBytes(FilePath);
                source = new MemoryStream(buffer);
                BitmapDecoder decoder = BitmapDecoder.Create(source, BitmapCreateOptions.None, BitmapCacheOption.None);
                if (decoder == null)
                {
                    return null;
                }
                System.Windows.Media.Imaging.BitmapFrame frame = decoder.Frames[0];
                // Without an embedded thumbnail the method returns null before touching metadata,
                // so oriSize and thumbSize stay 0×0 and metaData stays null.
                if (frame.Thumbnail == null)
                {
                    decoder = null;
                    return null;
                }
                if (frame.Metadata != null)
                {
                    BitmapMetadata srcMetadata = frame.Metadata as BitmapMetadata;
                    metaData = new BitmapMetadata(srcMetadata.Format);
                    try
                    {
                        if (srcMetadata.ApplicationName != null)
                        {
                            metaData.ApplicationName = srcMetadata.ApplicationName;
                        }
                        if (srcMetadata.Author != null)
                        {
                            metaData.Author = srcMetadata.Author;
                        }
                        if (srcMetadata.CameraManufacturer != null)
                        {
                            metaData.CameraManufacturer = srcMetadata.CameraManufacturer;
                        }
                        if (srcMetadata.CameraModel != null)
                        {
                            metaData.CameraModel = srcMetadata.CameraModel;
                        }
                        if (srcMetadata.Copyright != null)
                        {
                            metaData.Copyright = srcMetadata.Copyright;
                        }
                        if (srcMetadata.DateTaken != null)
                        {
                            metaData.DateTaken = srcMetadata.DateTaken;
                        }
                        if (srcMetadata.Title != null)
                        {
                            metaData.Title = srcMetadata.Title;
                        }
                    }
                    catch (NotSupportedException)
                    {
                        metaData = null;
                    }
                    catch (Exception)
                    {
                    }
                }
                oriSize = new System.Windows.Size((double) frame.PixelWidth, (double) frame.PixelHeight);
                double pixelWidth = frame.PixelWidth;
                double pixelHeight = frame.PixelHeight;
                if (((pixelWidth < nDecodeWidth) && (pixelHeight < nDecodeHeight)) && (FilePath.EndsWith(".gif", StringComparison.OrdinalIgnoreCase) == false))
                {
                    thumbSize.Width = pixelWidth;
                    thumbSize.Height = pixelHeight;
                }
                else if ((pixelWidth / pixelHeight) >= (nDecodeWidth / nDecodeHeight))
                {
                    thumbSize.Width = nDecodeWidth;
                    thumbSize.Height = (nDecodeWidth / pixelWidth) * pixelHeight;
                }
                else
                {
                    thumbSize.Width = (nDecodeHeight / pixelHeight) * pixelWidth;
                    thumbSize.Height = nDecodeHeight;
                }
                return frame.Thumbnail;
            }
            catch (NotSupportedException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (source != null)
                {
                    source = null;
                }
            }
        }
        
        /// <summary>
        /// The attached image is drawn stretched into the rectangle (l, t, w, h) on the source, and
        /// the result is saved to sSavePath. Both loaded images are disposed before returning. A source loaded
        /// with FromFile keeps its file locked, so sSavePath should differ from sSrcPath.
        /// </summary>
        public static bool MergeBitmaps(string sSrcPath, string sAttatchPath, string sSavePath, int l, int t, int w, int h)
        {
            Bitmap srcImg = null;
            Bitmap srcImgAttatch = null;
            System.Drawing.Graphics graphics = null;
            try
            {
                srcImg = (Bitmap) System.Drawing.Image.FromFile(sSrcPath);
                srcImgAttatch = (Bitmap) System.Drawing.Image.FromFile(sAttatchPath);
                if ((srcImg == null) || (srcImgAttatch == null))
                {
                    return false;
                }
                graphics = System.Drawing.Graphics.FromImage(srcImg);
                // An attachment taller than it is wide is turned 270 degrees so it lies landscape
                // before being stretched into the target rectangle; a square one is left as it is.
                if (srcImgAttatch.Height > srcImgAttatch.Width)
                {
                    srcImgAttatch.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                }
                Rectangle destRect = new Rectangle(l, t, w, h);
                graphics.DrawImage(srcImgAttatch, destRect, 0, 0, srcImgAttatch.Width, srcImgAttatch.Height, System.Drawing.GraphicsUnit.Pixel);
                // The encoder follows sSavePath's extension. SaveBitmapFile's boolean is not
                // checked, so true from this method means only that no exception was raised.
                SaveBitmapFile(srcImg, sSavePath);
                graphics.Dispose();
            }
            catch (Exception)
            {
                return false;
            }
            finally
            {
                if (graphics != null)
                {
                    graphics.Dispose();
                }
                if (srcImgAttatch != null)
                {
                    srcImgAttatch.Dispose();
                }
                if (srcImg != null)
                {
                    srcImg.Dispose();
                }
            }
            return true;
        }
        
        /// <summary>
        /// Decodes a PSD through PhoebeImagePsd into a frozen BitmapImage and reports the PSD's
        /// full size in oriSize. A decode size is set only when the image exceeds a non-zero
        /// requested dimension, and nShowType then becomes 1; otherwise the image is decoded at
        /// full size and nShowType is 0. Construction failures are logged and return null.
        /// </summary>
        public static BitmapImage GetImageFromPSD(string sFilePath, int nDecodeWidth, int nDecodeHeight, out int nShowType, out System.Windows.Size oriSize)
        {
            MemoryStream stream = null;
            nShowType = 0;
            PhoebeImagePsd psd = null;
            oriSize = new System.Windows.Size(0.0, 0.0);
            try
            {
                psd = new PhoebeImagePsd(sFilePath);
            }
            catch (Exception ex)
            {
                PhoebeGlobalTrace.WriteMsgLog(ex.Message, false);
                psd = null;
                return null;
            }
            System.Drawing.Bitmap psdImage = psd.PSDImage;
            if (psdImage == null)
            {
                return null;
            }
            oriSize = new System.Windows.Size((double) psdImage.Width, (double) psdImage.Height);
            stream = new MemoryStream();
            psdImage.Save(stream, ImageFormat.Jpeg);
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            image.StreamSource = new MemoryStream(stream.ToArray());
            // A 3000×2000 PSD with a 600×600 request exceeds the width, and since 600/2000 is not
            // below 600/3000 the width limits: 600 by 2000 * 600 / 3000 = 400. The decode size
            // takes effect only because it is set between BeginInit and EndInit, and setting both
            // dimensions fixes the ratio to this result.
            if (((nDecodeWidth > 0) && (psdImage.Width > nDecodeWidth)) || 
                ((nDecodeHeight > 0) && (psdImage.Height > nDecodeHeight)))
            {
                int width = 0;
                int height = 0;
                if (nDecodeHeight == 0)
                {
                    width = nDecodeWidth;
                    height = (psdImage.Height * width) / psdImage.Width;
                }
                else if (nDecodeWidth == 0)
                {
                    height = nDecodeHeight;
                    width = (psdImage.Width * height) / psdImage.Height;
                }
                else if ((((double) nDecodeHeight) / ((double) psdImage.Height)) < (((double) nDecodeWidth) / ((double) psdImage.Width)))
                {
                    height = nDecodeHeight;
                    width = (psdImage.Width * height) / psdImage.Height;
                }
                else
                {
                    width = nDecodeWidth;
                    height = (psdImage.Height * width) / psdImage.Width;
                }
                image.DecodePixelWidth = width;
                image.DecodePixelHeight = height;
                nShowType = 1;
            }
            image.EndInit();
            image.Freeze();
            psd = null;
            return image;
        }

        /// <summary>
        /// Fits a source size into a destination box without enlarging it, keeping the aspect
        /// ratio, and writes the result to szOut as doubles. The inputs are uint, so the &lt;= 0
        /// tests amount to zero checks, and any zero leaves szOut at 0×0. Fitting 1920×1080 into
        /// 400×300 has 1.78 ≥ 1.33, giving width 400 and height 400 / 1920 * 1080 = 225; 300×200 in
        /// the same box stays 300×200.
        /// </summary>
        public static void GetScaleSize(uint nSrcW, uint nSrcH, uint nDstW, uint nDstH, out System.Windows.Size szOut)
        {
            szOut = new System.Windows.Size(0.0, 0.0);
            if (((nSrcW <= 0) || (nSrcH <= 0)) || ((nDstW <= 0) || (nDstH <= 0)))
            {
                return;
            }
            else if ((nSrcW <= nDstW) && (nSrcH <= nDstH))
            {
                szOut.Width = (double) nSrcW;
                szOut.Height = (double) nSrcH;
                return;
            }
            else if ((((double) nSrcW) / ((double) nSrcH)) >= (((double) nDstW) / ((double) nDstH)))
            {
                szOut.Width = (double) nDstW;
                szOut.Height = (((double) nDstW) / ((double) nSrcW)) * nSrcH;
                return;
            }
            else
            {
                szOut.Height = (double) nDstH;
                szOut.Width = (((double) nDstH) / ((double) nSrcH)) * nSrcW;
            }
        }
        
        /// <summary>
        /// Returns 2 when the extension is not one of the listed image extensions. Otherwise it
        /// reads the first two bytes and classifies them: three listed headers give 0, one gives 1,
        /// and anything else gives 2. A result of -1 means an exception was caught, for example for
        /// a path with no dot, where Substring(-1) throws, for a file that cannot be opened, or for
        /// a file shorter than two bytes.
        /// </summary>
        private static int CheckUploadImageFormatValid(string imagePath)
        {
            try
            {
                string ext = imagePath.Substring(imagePath.LastIndexOf(".")).ToLower();
                if ((((((((ext != ".jpg") && (ext != ".jpeg")) && ((ext != ".jpe") && (ext != ".jfif"))) && 
                    (((ext != ".gif") && (ext != ".png")) && ((ext != ".bmp") && (ext != ".tif")))) && (ext != ".tiff")) && 
                    (ext != ".psd")) && (ext != ".raw")))
                {
                    return 2;
                }
                FileStream input = new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                BinaryReader reader = new BinaryReader(input);
                string header = "";
                byte[] buffer = new byte[2];
                byte value = reader.ReadByte();
                buffer[0] = value;
                // The header is the decimal text of each byte joined with no separator, so bytes 1
                // and 23 become "123", and the comparisons below are against such strings.
                header += value.ToString();
                value = reader.ReadByte();
                buffer[1] = value;
                header += value.ToString();
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
                if (input != null)
                {
                    input.Close();
                    input = null;
                }
                if ((header == "255216") || (header == "7173") || (header == "13780"))
                {
                    return 0;
                }
                if (header == "6677")
                {
                    return 1;
                }
                return 2;
            }
            catch (Exception)
            {
                return -1;
            }
        }
        
        /// <summary>
        /// Saves a JPEG copy of the source image in jpgImageDirectoryName, named after the source
        /// file without its extension, and returns the new path, or null on any exception. The
        /// directory string is joined by plain concatenation, so it needs its trailing separator.
        /// For "C:\pics\cat.png", start is 8 and end is 10, so the base name is "cat" and the
        /// target is the directory plus "cat.jpg".
        /// </summary>
        private static string ChangeToJpg(string sourceImageFullName, string jpgImageDirectoryName)
        {
            System.Drawing.Image image = null;
            string filename;
            try
            {
                string filesubname;
                int start = sourceImageFullName.LastIndexOf(@"\") + 1;
                int end = sourceImageFullName.LastIndexOf(".") - 1;
                filesubname = sourceImageFullName.Substring(start, (end - start) + 1);
                filename = jpgImageDirectoryName + filesubname + ".jpg";
                // An existing file is never overwritten: "_01" is appended until a free name is
                // found, so repeated clashes give cat_01.jpg, then cat_01_01.jpg.
                while (File.Exists(filename))
                {
                    filesubname = filesubname + "_01";
                    filename = jpgImageDirectoryName + filesubname + ".jpg";
                }
                image = System.Drawing.Image.FromFile(sourceImageFullName);
                image.Save(filename, ImageFormat.Jpeg);
            }
            catch (Exception)
            {
                return null;
            }
            finally
            {
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            return filename;
        }
        /// <summary>
        /// Draws a bar along the bottom of the image with right-aligned text on it, styled by image
        /// size. Width of at least 1200 with height of at least 75 gets the 10.5-point font, a
        /// 28-pixel bar and a 10-pixel margin. Width from 232 to 1199 with height of at least 75
        /// gets 9 point, 24 pixels and 8; waterMarkWidthLimit forces this smaller style whenever
        /// the large one does not apply. Anything else draws nothing and returns false.
        /// </summary>
        public static bool AddWaterMarkText(Graphics g, string sText, int nImageWidth, int nImageHeight, bool waterMarkWidthLimit)
        {
            float emSize;
            int barHeight;
            int margin;
            if (nImageWidth >= 0x4b0 && nImageHeight >= 0x4b)
            {
                emSize = 10.5f;
                barHeight = 0x1c;
                margin = 10;
            }
            else if (((nImageWidth < 0x4b0) && (nImageWidth >= 0xe8) && (nImageHeight >= 0x4b)) || waterMarkWidthLimit)
            {
                emSize = 9f;
                barHeight = 0x18;
                margin = 8;
            }
            else
            {
                return false;
            }
            float x = nImageWidth - margin;
            SizeF textSize;
            float y;
            // The font is chosen by comparing emSize with 10.5f; the exact float comparison holds
            // because emSize is only ever assigned one of the two literals above.
            if (emSize == 10.5f)
            {
                textSize = g.MeasureString(sText, font1);
                // For a 1600×1200 image the bar starts at y 1172 and the text at 1200 - 14 - 7 =
                // 1179. x is the width minus the margin minus the measured text width, so the text
                // ends one margin before the right edge.
                y = nImageHeight - (barHeight / 2) - 7;
            }
            else
            {
                textSize = g.MeasureString(sText, font2);
                y = nImageHeight - (barHeight / 2) - 6;
            }
            x -= textSize.Width;
            // The bar is filled with white at alpha 0x33, so the image shows through, starting
            // barHeight above the bottom edge.
            g.FillRectangle(semiTransBrush, 0, nImageHeight - barHeight, nImageWidth, nImageHeight);
            // StrFormat is a static object shared by every call, so its alignment is set to Near
            // each time before drawing.
            StrFormat.Alignment = StringAlignment.Near;
            if (emSize == 10.5f)
            {
                g.DrawString(sText, font1, semiTransBrush3, x, y, StrFormat);
                return true;
            }
            else
            {
                g.DrawString(sText, font2, semiTransBrush3, x, y, StrFormat);
                return true;
            }
        }

        /// <summary>
        /// Draws the image file at WaterMarkPicPath into the bottom-right corner at 30% opacity, 10
        /// pixels in from both edges, sized so it takes at most about a quarter of the target's
        /// width or height. The loaded image and the attributes are disposed after drawing.
        /// </summary>
        public static void AddWatermarkImage(Graphics g, string WaterMarkPicPath, int nWidth, int nHeight)
        {
            System.Drawing.Image image = new Bitmap(WaterMarkPicPath);
            ImageAttributes imageAttr = new ImageAttributes();
            // The matrix leaves red, green and blue unchanged and multiplies alpha by 0.3, which
            // gives the 30% opacity.
            float[][] newColorMatrix = new float[][]
            {
                new float[] { 1f, 0f, 0f, 0f, 0f },
                new float[] { 0f, 1f, 0f, 0f, 0f },
                new float[] { 0f, 0f, 1f, 0f, 0f },
                new float[] { 0f, 0f, 0f, 0.3f, 0f },
                new float[] { 0f, 0f, 0f, 0f, 1f }
            };

            ColorMatrix matrix = new ColorMatrix(newColorMatrix);

            imageAttr.SetColorMatrix(matrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            int x = 0;
            int y = 0;
            int imageWidth = 0;
            int imageHeight = 0;
            double scale = 1;
            // scale stays 1 when the target is more than four times the watermark in both
            // directions; otherwise the watermark's limiting side is resized to a quarter of the
            // target's. An 800×600 target with a 300×100 watermark matches the third case: scale
            // is (800 / 4) / 300 ≈ 0.667, giving a 200×67 watermark drawn at 590, 523.
            if ((nWidth > (image.Width * 4)) && (nHeight > (image.Height * 4)))
            {
                scale = 1.0;
            }
            else if ((nWidth > (image.Width * 4)) && (nHeight < (image.Height * 4)))
            {
                // The (int) cast truncates the quarter before the division, so a 601-pixel-high
                // target gives 150, not 150.25.
                scale = Convert.ToDouble((int) (nHeight / 4)) / Convert.ToDouble(image.Height);
            }
            else if ((nWidth < (image.Width * 4)) && (nHeight > (image.Height * 4)))
            {
                scale = Convert.ToDouble((int) (nWidth / 4)) / Convert.ToDouble(image.Width);
            }
            else if ((nWidth * image.Height) > (nHeight * image.Width))
            {
                scale = Convert.ToDouble((int) (nHeight / 4)) / Convert.ToDouble(image.Height);
            }
            else
            {
                scale = Convert.ToDouble((int) (nWidth / 4)) / Convert.ToDouble(image.Width);
            }
            // Convert.ToInt32 rounds the scaled size to the nearest integer, with halves going to
            // the even value, rather than truncating, so 66.67 becomes 67.
            imageWidth = Convert.ToInt32((double) (image.Width * scale));
            imageHeight = Convert.ToInt32((double) (image.Height * scale));
            x = (nWidth - imageWidth) - 10;
            y = (nHeight - imageHeight) - 10;
            g.DrawImage(image, new Rectangle(x, y, imageWidth, imageHeight), 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, imageAttr);
            image.Dispose();
            imageAttr.Dispose();
        }

        /// <summary>
        /// Shared GDI+ objects for AddWaterMarkText: the 10.5- and 9-point Arial fonts match its
        /// two size styles, and the static initializer creates them once for reuse by every call.
        /// </summary>
        private static Font font1 = new Font("Arial", 10.5f, System.Drawing.FontStyle.Regular);
        private static Font font2 = new Font("Arial", 9f, System.Drawing.FontStyle.Regular); 
        private static StringFormat StrFormat = new StringFormat();
        /// <summary>
        /// Bar brush: white at alpha 0x33, so the picture shows through the bottom bar.
        /// </summary>
        private static SolidBrush semiTransBrush = new SolidBrush(System.Drawing.Color.FromArgb(0x33, 0xff, 0xff, 0xff));        
        /// <summary>
        /// Text brush: fully opaque black, drawn over the bar.
        /// </summary>
        private static SolidBrush semiTransBrush3 = new SolidBrush(System.Drawing.Color.FromArgb(0xff, 0, 0, 0));
    }
}
