/*
 * A templated host control shows the panel for one photo-edit operation, and its Operation
 * dependency property drives both a caption and which child panel is created. When the template is
 * applied, the named caption TextBlock and StackPanel are looked up and the caption's text is
 * bound to Operation through a converter. SetContreteOp then builds the matching panel, hands it
 * this control's SetContreteOperation delegate and adds it to the StackPanel.
 * RemoveContreteControl empties that panel again, and a loaded flag is raised on Loaded and
 * cleared when the control is removed.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Data;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public partial class PhotoEditContreteOpControl : PhotoControlBase
    {
        private const string m_xaml = "PhotoEditConcreteOpControlRes.xaml";

        /// <summary>
        /// Forwarded to each child panel as it is created, so assign it before the template is
        /// applied: a panel keeps the delegate it was given, and a later reassignment of this field
        /// does not reach it.
        /// </summary>
        public SetContreteOperationDelegate SetContreteOperation = null;
        private System.Windows.Controls.TextBlock m_OpTxtBlock;
        private System.Windows.Controls.StackPanel m_PhotoEditConcreteOpControl;

        #region LoadComponent
        /// <summary>
        /// The COLOR default means a template applied before Operation is set still builds the
        /// color panel.
        /// </summary>
        public static readonly DependencyProperty OperationProperty =
    DependencyProperty.Register("Operation", typeof(PhotoEditOptTypes), typeof(PhotoEditContreteOpControl),
    new FrameworkPropertyMetadata(PhotoEditOptTypes.COLOR));


        public PhotoEditOptTypes Operation
        {
            get { return (PhotoEditOptTypes)GetValue(OperationProperty); }
            set { SetValue(OperationProperty, value); }
        }
        public PhotoEditContreteOpControl()
            : base(m_xaml)
        {
        }

        /// <summary>
        /// OnLoaded Handler
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        public override void OnApplyTemplate()
        {
            // FindName returns null when the template lacks these names; the caption binding is
            // then skipped, and SetContreteOp creates a panel but has nowhere to add it.
            m_OpTxtBlock = this.FindName("Operate_TxtBlock") as TextBlock;
            m_PhotoEditConcreteOpControl = this.FindName("PART_ContreteControl") as StackPanel;

            // Loaded sets the content-loaded flag, which OnRemoveControl clears again.
            Loaded += OnLoaded;
            if (m_OpTxtBlock != null)
            {
                // Binding to this control's own Operation keeps the caption in step whenever
                // SetContreteOp or a caller changes the operation; the converter turns the enum
                // value into the text shown.
                Binding myBinding = new Binding();
                myBinding.Source = this;
                myBinding.Path = new PropertyPath("Operation");
                myBinding.Converter = new PhotoEditOpToTxtBlockContentConverter();
                m_OpTxtBlock.SetBinding(TextBlock.TextProperty, myBinding);
            }

            // Builds the panel for the current Operation, which is either the COLOR default or a
            // value set before the template arrived.
            SetContreteOp(Operation);
        }

        public override void OnRemoveControl(RoutedEventArgs e)
        {
            m_contentLoaded = false;
        }


        #endregion

        /// <summary>
        /// Clears every child of the StackPanel, and does nothing if the panel was not found or is
        /// already empty.
        /// </summary>
        public void RemoveContreteControl()
        {
            if (m_PhotoEditConcreteOpControl != null)
            {
                if (m_PhotoEditConcreteOpControl.Children.Count > 0)
                {
                    m_PhotoEditConcreteOpControl.Children.Clear();
                }
            }
        }

        /// <summary>
        /// Operation is set first so the bound caption updates even when no panel can be added.
        /// Panels are appended rather than swapped, so switching from CROP to TEXT leaves both
        /// unless RemoveContreteControl runs first. A value matching no case still sets Operation
        /// but adds nothing.
        /// </summary>
        public void SetContreteOp(PhotoEditOptTypes op)
        {
            this.Operation = op;
    	    switch( Operation )
	        {
	        case PhotoEditOptTypes.COLOR:
	            {
		            PhotoEditConcreteColorOp control= new PhotoEditConcreteColorOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.LIGHT:
	            {
                    PhotoEditConcreteLightOp control = new PhotoEditConcreteLightOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.CROP:
	            {
                    PhotoEditConcreteCropOp control = new PhotoEditConcreteCropOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.ROTATE:
	            {
                    PhotoEditConcreteRotateOp control = new PhotoEditConcreteRotateOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.SIZE:
	            {
                    PhotoEditConcreteSizeOp control = new PhotoEditConcreteSizeOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
                case PhotoEditOptTypes.SKIN:
                {
		            PhotoEditConcreteSkinOp control = new PhotoEditConcreteSkinOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.PHOTOEFFECT:
	            {
		            PhotoEditConcretePhotoEffectOp control = new PhotoEditConcretePhotoEffectOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        case PhotoEditOptTypes.TEXT:
	            {
                    PhotoEditConcreteTextOp control = new PhotoEditConcreteTextOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
            case  PhotoEditOptTypes.WATERMARK:
	            {
                    PhotoEditConcreteWaterMarkOp control = new PhotoEditConcreteWaterMarkOp();
		            control.SetContreteOperation = this.SetContreteOperation;
                    if (null != m_PhotoEditConcreteOpControl)
                    {
                        m_PhotoEditConcreteOpControl.Children.Add(control);
                    }
		            break;
	            }
	        }
        }
    }
}
