/*
 * Holds one string, the path of an art-font image, as a WPF dependency property so that bindings
 * can read it and track its changes.
 */
using System;
using System.Windows;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class ArtFontDisplayDataSource:DependencyObject
    {
        public ArtFontDisplayDataSource()
        {

        }

        public String ArtFontImgPath
        {
            get
            {
                return (String)GetValue(ArtFontImgPathPropty);
            }
            set
            {
                SetValue(ArtFontImgPathPropty, value);
            }
        }

        /// <summary>
        /// Registered with no metadata, so the value is null until set; the ArtFontImgPath property
        /// reads and writes through this field.
        /// </summary>
        public static readonly DependencyProperty ArtFontImgPathPropty = DependencyProperty.Register("ArtFontImgPath", typeof(String), typeof(ArtFontDisplayDataSource));
    }
}
