/*
 * A TextBlock that shows a font family's display name, drawn in that font, as an item in a font
 * list. The constructor resolves the name through NameDictionaryHelper and uses it as both text
 * and tooltip. ToString and CompareTo use the same name, so lists sort by it without regard to
 * case.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Globalization;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 创建一个FontList中项显示的类，继承TextBlock，重载tostring函数
    /// </summary>
    public class FontFamilyListItem : TextBlock, IComparable
    {
        private string _displayName;

        public FontFamilyListItem(FontFamily fontFamily)
        {
            _displayName = GetDisplayName(fontFamily);
            this.FontFamily = fontFamily;
            this.Text = _displayName;
            this.ToolTip = _displayName;
            // For a symbol font, the text range is given the system message font, while the
            // element's FontFamily property keeps the symbol family.
            if (FontFamilyListItem.IsSymbolFont(fontFamily))
            {
                TextRange tr = new TextRange(this.ContentStart, this.ContentEnd);
                tr.ApplyPropertyValue(TextBlock.FontFamilyProperty, SystemFonts.MessageFontFamily);
            }           
        }
        public override string ToString()
        {
            return _displayName;
        }
        // Compare the name to the names of other fonts 
        // when calling Sort.
        int IComparable.CompareTo(object obj)
        {
            // Compares against obj.ToString(), ignoring case, under the current culture. A null
            // obj throws.
            return string.Compare(_displayName, obj.ToString(), true, CultureInfo.CurrentCulture);
        }


        /// <summary>
        /// Decides from the first typeface whose glyph data loads and does not check later
        /// typefaces. A family with no loadable typeface counts as non-symbol.
        /// </summary>
        public static bool IsSymbolFont(FontFamily fontFamily)
        {
            //根据字体的类别判断是否是字符字体
            foreach (Typeface typeface in fontFamily.GetTypefaces())
            {
                GlyphTypeface glyphTypeface;
                if (typeface.TryGetGlyphTypeface(out glyphTypeface))
                {
                    return glyphTypeface.Symbol;
                }
            }
            return false;
        }
        public static string GetDisplayName(FontFamily family)
        {
            return NameDictionaryHelper.UniqueInstance.GetDisplayName(family.FamilyNames);
        }
    }
}
