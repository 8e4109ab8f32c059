/*
 * Holds colour-space helpers and binding types for the photo editor. RGBStruct and HSLStruct are
 * plain holders for three doubles. FontColorTranslationHelper, reached through a lazily created
 * shared instance, converts between them on a 0–255 scale in which hue is split into six 42.5-wide
 * sectors, while saturation and lightness are fractions from 0 to 1. QuickPhotoEffectSetDataSource
 * pairs a thumbnail with an effect type as dependency properties for list items, and
 * QuickPhotoEffectDesPropertyConverter turns that effect type into a localised caption for one-way
 * binding.
 */
#pragma warning disable 1591
namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    using System;
    using System.Windows;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Media3D;
    using Com.Zenvalor.Phoebe.PhoebeGlobal;

    //修图rgb数据类，用于修图的颜色转换
    public class RGBStruct
    {
        /// <summary>
        /// Channel values, which the converter below treats as 0 to 255.
        /// </summary>
        public double m_dr;
        public double m_dg;
        public double m_db;

        public RGBStruct(double r,double g,double b)
        {
            m_dr = r;
            m_dg = g;
            m_db = b;
        }

    }

    //修图HSL数据类，用于修图的颜色转换
    public class HSLStruct
    {
        /// <summary>
        /// Hue on a 0–255 scale, saturation and lightness as fractions 0–1, as written by bgra2Hsl
        /// and read by hsl2Bgra.
        /// </summary>
        public double m_dh;
        public double m_ds;
        public double m_dl;

        public HSLStruct(double h,double s,double l)
        {
            m_dh = h;
            m_ds = s;
            m_dl = l;
        }

    }

    //字体相关颜色转换
    public class FontColorTranslationHelper
    {
        /// <summary>
        /// Marked volatile so the outer unlocked check sees a fully built instance; the second
        /// check inside the lock stops two threads from each creating one.
        /// </summary>
        private static volatile FontColorTranslationHelper instance = null;
        private static object syncRoot = new object();
        public static FontColorTranslationHelper UniqueInstance
        {
            get
            {
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new FontColorTranslationHelper();
                        }
                    }
                }
                return instance;
            }
        }
        /// <summary>
        /// Converts 0–255 RGB to HSL with hue on 0–255 and saturation and lightness on 0–1; null
        /// input gives null. Worked example: (255,0,0) gives max 255, min 0, midpoint 127.5,
        /// saturation 255·255/255 = 255, and red is max so the sector value is 0, yielding hue 0,
        /// saturation 1, lightness 0.5.
        /// </summary>
        public HSLStruct bgra2Hsl(RGBStruct rgbStruct)
        {
            if (rgbStruct == null)
            {
                return null;
            }
            double r = rgbStruct.m_dr;
            double g = rgbStruct.m_dg;
            double b = rgbStruct.m_db;

            double min;
            double max;
            double h;
            double l;
            double s;
            double gap;

            HSLStruct hsl = new HSLStruct(0, 0, 0);
            // Comparing r and g first leaves only one comparison with b for each of max and min.
            if (r>g)
            {
                max = Math.Max(r, b);
                min = Math.Min(g, b);
            }
            else
            {
                max = Math.Max(g, b);
                min = Math.Min(r, b);
            }

            // Here the local h holds the lightness midpoint and l, below, holds the hue; they are
            // stored into m_dl and m_dh accordingly at the end.
            h= (max + min) / 2;

            // A grey pixel gets zero saturation and hue 0.
            if (max == min)
            {
                s = 0;
                l = 0;
            }
            else
            {
                gap = max - min;
                // Lightness below 128 divides the channel gap by max+min; otherwise by
                // 511-max-min.
                if (h < 128)
                {
                    s = 255 * gap / (max + min);
                }
                else
                {
                    s = 255 * gap / (511 - max - min);
                }

                // Picks the hue sector by which channel is largest, with offsets 0, 2 and 4 for
                // red, green and blue; multiplying by 42.5 (255/6) maps sectors onto 0–255, and a
                // negative result wraps up by 255.
                if (r == max)
                {
                    l = (g - b) / gap;
                }
                else if (g == max)
                {
                    l = 2 + (b - r) / gap;
                }
                else
                {
                    l = 4 + (r - g) / gap;
                }
                l *= 42.5;
                if (l < 0)
                {
                    l += 255;
                }
                else if (l > 255)
                {
                    l -= 255;
                }
            }
            hsl.m_dh = Math.Round(l);
            hsl.m_ds = s / 255;
            hsl.m_dl = h / 255;

            return hsl;
        }

        /// <summary>
        /// Inverse of bgra2Hsl, returning 0–255 channels; null input gives null. With hue 0,
        /// saturation 1 and lightness 0.5: s=255, l=127.5, n2=127.5·510/65025=1, n1=0, and the
        /// three hue offsets give red 255, green 0, blue 0.
        /// </summary>
        public RGBStruct hsl2Bgra(HSLStruct hsl)
        {
            if (hsl==null)
            {
                return null;
            }
            double h = hsl.m_dh;
            double s = hsl.m_ds * 255;
            double l = hsl.m_dl * 255;

            RGBStruct bgra = new RGBStruct(0, 0, 0);
            // Zero saturation means grey: every channel equals the scaled lightness, which is not
            // rounded on this path.
            if (s==0)
            {
                bgra.m_dr = l;
                bgra.m_dg = l;
                bgra.m_db = l;
            }
            else
            {
                double n2;
                if (l<128)
                {
                    n2 = (l * (255 + s)) / 65025;
                }
                else
                {
                    n2 = (l + s - l * s / 255) / 255;
                }
                double n1 = l / 127.5 - n2;

                // Red and blue sample the hue 85 (a third of 255) on either side of green.
                bgra.m_dr = hslValueInt(n1, n2, h + 85);
                bgra.m_dg = hslValueInt(n1, n2, h);
                bgra.m_db = hslValueInt(n1, n2, h - 85);

            }
            return bgra;
        }

        /// <summary>
        /// Evaluates one channel from the hue ramp: rising from n1 to n2 over the first 42.5, flat
        /// at n2 until 127.5, falling back to n1 by 170, then n1. The hue is wrapped once by 255,
        /// which covers h±85 for h within 0–255, and the result is scaled by 255 and rounded.
        /// </summary>
        private double hslValueInt(double n1,double n2,double hue)
        {
            if (hue>255)
            {
                hue -= 255;
            }
            else if (hue<0)
            {
                hue += 255;
            }
            double val;

            if (hue < 42.5)
            {
                val = n1 + (n2 - n1) * (hue / 42.5);
            }
            else if (hue < 127.5)
            {
                val = n2;
            }
            else if (hue < 170)
            {
                val = n1 + (n2 - n1) * ((170 - hue) / 42.5);
            }
            else
            {
                val = n1;
            }
            return Math.Round(val * 255);
        }
    }

    /// <summary>
    /// Item data for quick-effect lists; both values are dependency properties so item templates
    /// can bind to them.
    /// </summary>
    public class QuickPhotoEffectSetDataSource : DependencyObject
    {
        public ImageSource EffectImg
        {
            get { return (ImageSource)GetValue(EffectImgPropty); }
            set { SetValue(EffectImgPropty, value); }
        }
        public QuickPhotoEffectEnum EffectType
        {
            get { return (QuickPhotoEffectEnum)GetValue(EffectTypePropty); }
            set { SetValue(EffectTypePropty, value); }
        }

        public static readonly DependencyProperty EffectImgPropty =
            DependencyProperty.Register("EffectImg", typeof(ImageSource), typeof(QuickPhotoEffectSetDataSource));

        public static readonly DependencyProperty EffectTypePropty =
            DependencyProperty.Register("EffectType", typeof(QuickPhotoEffectEnum), typeof(QuickPhotoEffectSetDataSource));
    }

    /// <summary>
    /// Maps a QuickPhotoEffectEnum to its caption through PhoebeGlobalUtil.GetStringByID. The value
    /// must be a boxed QuickPhotoEffectEnum, since the unboxing cast throws for null or another
    /// type; members without a case get an empty string.
    /// </summary>
    public class QuickPhotoEffectDesPropertyConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            QuickPhotoEffectEnum enum_value = (QuickPhotoEffectEnum)value;
            string des_str = string.Empty;
            switch (enum_value)
            {
                case QuickPhotoEffectEnum.CONVERT:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_Reverse");
                        break;
                    }
                case QuickPhotoEffectEnum.CLASSICLOMO:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_ClassicLOMO");
                        break;
                    }
                
                case QuickPhotoEffectEnum.OLD:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_OldStyle");
                        break;
                    }
                case QuickPhotoEffectEnum.DREAM:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_Fantasy");
                        break;
                    }
                case QuickPhotoEffectEnum.RETRO:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_Retro");
                        break;
                    }
                case QuickPhotoEffectEnum.JAPANESE:
                    {
                        des_str = PhoebeGlobal.PhoebeGlobalUtil.GetStringByID("SID_PhotoLeftEditPhotoEffectOpControl_Japanese");
                        break;
                    }
              
                
                default:
                    break;
            }
            return des_str;
        }
        
        /// <summary>
        /// Captions are not mapped back, so this converter serves one-way bindings only.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }



}
#pragma warning restore 1591
