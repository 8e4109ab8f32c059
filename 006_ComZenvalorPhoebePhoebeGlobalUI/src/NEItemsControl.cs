using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    public class NEItemsControl : ItemsControl
    {
        /// <summary>
        /// Name of the category
        /// </summary>
        internal const string CATEGORYNAME = "NEItemsControlProperties";

        /// <summary>
        /// Allow multiple expanded sections ?
        /// </summary>
        public static readonly DependencyProperty AllowMultipleExpandsProperty = DependencyProperty.Register(
                        "AllowMultipleExpands",
                        typeof(bool),
                        typeof(NEItemsControl),
                        new FrameworkPropertyMetadata(true, new PropertyChangedCallback(OnAllowMultipleExpandsChanged)));

        /// <summary>
        /// An extended items control that groups items in expandable sections.<br/>
        /// Items must be <see cref="NEItemSection"/>.
        /// <seealso cref="NEItemSection"/>
        /// </summary>
        static NEItemsControl()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NEItemsControl), new FrameworkPropertyMetadata(typeof(NEItemsControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NEItemsControl"/> class.
        /// </summary>
        public NEItemsControl()
        {
            // Binding for the NEItemSection expanded event
            this.AddHandler(NEItemSection.ExpandedEvent, new RoutedEventHandler(OnExpanderHasExpanded));
        }

        public delegate void ExpandedChangedDelegate();

        #region Public Properties

        /// <summary>
        /// Gets or sets a value indicating whether
        /// [allow multiple expands] is expanded.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [allow multiple expands]; it's collapsed<c>false</c>.
        /// </value>
        [Browsable(true)]
        [Category(NEItemsControl.CATEGORYNAME)]
        public bool AllowMultipleExpands
        {
            get { return (bool)GetValue(AllowMultipleExpandsProperty); }
            set { SetValue(AllowMultipleExpandsProperty, value); }
        }

        #endregion

        #region Event Handling Methods

        /// <summary>
        /// The allow multiple expands property  changed event handler for setting 
        /// nice menu group's expanded property is false. 
        /// </summary>
        /// <param name="sender">
        /// The source of the event. 
        /// </param>
        /// <param name="e">
        /// A <see cref="DependencyPropertyChangedEventArgs"/> that contains the event data.
        /// </param>
        private static void OnAllowMultipleExpandsChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Switching to single mode immediately collapses all but the first expanded section.
            NEItemsControl neItemsControl = (NEItemsControl)sender;
            bool newVal = (bool)e.NewValue;
            if (!newVal)
            {
                neItemsControl.ManageSingleExpand(null);
            }
        }

        /// <summary>
        /// The on nice menu section has expanded event handler.
        /// </summary>
        /// <param name="sender">
        /// The source of the event. 
        /// </param>
        /// <param name="args">
        /// A <see cref="RoutedEventArgs"/> that contains the event data.
        /// </param>
        private void OnExpanderHasExpanded(object sender, RoutedEventArgs args)
        {
            // Only NEItemSection sources are handled here; any other source gives null, which
            // collapses all but the first open section.
            NEItemSection expandedSection = args.OriginalSource as NEItemSection;

            if (!AllowMultipleExpands)
            {
                ManageSingleExpand(expandedSection);
            }
        }

        /// <summary>
        /// Manages the single expand.
        /// </summary>
        /// <param name="neSection">The ne section.</param>
        private void ManageSingleExpand(NEItemSection neSection)
        {
            // With a given section, every other section is collapsed. With null, the first
            // expanded section in item order is kept and all later ones are collapsed.
            bool hasExpandedItem = false;

            for (int i = 0; i < Items.Count; i++)
            {
                // Items that are not NEItemSection are skipped, and their state is left untouched.
                NEItemSection itemSection = Items[i] as NEItemSection;

                if (itemSection != null)
                {
                    if (neSection != null)
                    {
                        if (!itemSection.Equals(neSection))
                        {
                            itemSection.IsExpanded = false;
                        }
                    }
                    else
                    {
                        if (hasExpandedItem)
                        {
                            itemSection.IsExpanded = false;
                        }
                        else if (itemSection.IsExpanded)
                        {
                            hasExpandedItem = true;
                        }
                    }
                }
            }
        }

        #endregion
    }
}
