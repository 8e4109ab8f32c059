/*
 * Holds the values shown in one price row for a print size: the size label, the per-sheet paper
 * price, the sheet count, the row total and three unit captions. Each value is a string dependency
 * property, so bindings are notified when it changes. The numeric defaults are fixed text, such as
 * a paper price of 0.45 and a count and total of 0. The caption defaults come from
 * PhoebeGlobalUtil.GetStringByID.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class RulyPrice : DependencyObject
    {
        /// <summary>
        /// Defaults to an empty string until the owner assigns a size label.
        /// </summary>
        public static readonly DependencyProperty RulyProperty =
            DependencyProperty.Register("Ruly", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty PaperPriceProperty =
            DependencyProperty.Register("PaperPrice", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata("0.45"));
        public static readonly DependencyProperty CountProperty =
            DependencyProperty.Register("Count", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata("0"));
        public static readonly DependencyProperty TotalPricePerRulyProperty =
            DependencyProperty.Register("TotalPricePerRuly", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata("0"));
        /// <summary>
        /// Metadata defaults are built in static initializers, so the localized strings are looked
        /// up once when the type is first used. A later change of language does not alter these
        /// defaults, only values that are explicitly assigned.
        /// </summary>
        public static readonly DependencyProperty YuanPerZhangDisplayProperty =
            DependencyProperty.Register("YuanPerZhangDisplay", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Print_YuanPerSheet")));
        public static readonly DependencyProperty ZhangDisplayProperty =
            DependencyProperty.Register("ZhangDisplay", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Public_Sheet")));
        public static readonly DependencyProperty YuanDisplayProperty =
            DependencyProperty.Register("YuanDisplay", typeof(string), typeof(RulyPrice),
            new FrameworkPropertyMetadata(PhoebeGlobalUtil.GetStringByID("SID_Print_Yuan")));

        /// <summary>
        /// A plain field rather than a dependency property, so assigning it sends no change
        /// notification to bindings.
        /// </summary>
        public PhotoSize Size;
        public RulyPrice()
        {
        }

        public string Ruly
        {
            get { return (string)GetValue(RulyProperty); }
            set { SetValue(RulyProperty, value); }
        }
        public string PaperPrice
        {
            get { return (string)GetValue(PaperPriceProperty); }
            set { SetValue(PaperPriceProperty, value); }
        }
        /// <summary>
        /// Stored as text, so any arithmetic on the count or prices must parse these strings first.
        /// </summary>
        public string Count
        {
            get { return (string)GetValue(CountProperty); }
            set { SetValue(CountProperty, value); }
        }
        public string TotalPricePerRuly
        {
            get { return (string)GetValue(TotalPricePerRulyProperty); }
            set { SetValue(TotalPricePerRulyProperty, value); }
        }
        public string YuanPerZhangDisplay
        {
            get { return (string)GetValue(YuanPerZhangDisplayProperty); }
            set { SetValue(YuanPerZhangDisplayProperty, value); }
        }
        public string ZhangDisplay
        {
            get { return (string)GetValue(ZhangDisplayProperty); }
            set { SetValue(ZhangDisplayProperty, value); }
        }
        public string YuanDisplay
        {
            get { return (string)GetValue(YuanDisplayProperty); }
            set { SetValue(YuanDisplayProperty, value); }
        }
    }
}
