/*
 * Shows one point size as the text of a list entry, formatted with the current culture so the
 * decimal separator matches the user's locale.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    /// <summary>
    /// 字号List中的项，显示字号的数值
    /// </summary>
    public class FontSizeListItem : TextBlock
    {
        private double m_sizeInPoints;

        public FontSizeListItem(double sizeInPoints)
        {
            m_sizeInPoints = sizeInPoints;
            // The visible text is set once here from ToString, so both always match.
            this.Text = ToString();
        }

        public override string ToString()
        {
            return m_sizeInPoints.ToString(CultureInfo.CurrentCulture);
        }
    }
}
