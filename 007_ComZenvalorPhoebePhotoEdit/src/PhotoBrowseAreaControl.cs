/*
 * Provides the photo browse area, with a photo list, previous and next buttons, and a button to
 * return to the main view. When the template is applied, it finds its named parts, binds the list
 * to the shared FManagerDatas.s_EditBrowsePhotoDataSource and attaches the button handlers.
 * Previous and next only move that shared source's Index, so the current-photo state lives there
 * and not in this control. The return button calls a delegate that the owner supplies. Loaded sets
 * m_contentLoaded and OnRemoveControl clears it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using Com.Zenvalor.Phoebe.FManager;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
using System.Windows.Controls.Ribbon;

namespace Com.Zenvalor.Phoebe.PhotoEdit
{
    public class PhotoBrowseAreaControl : PhotoControlBase
    {
        private const string m_xaml = "PhotoBrowseAreaRes.xaml";
        internal ButtonItem m_ReturnPhoebeButton;

        internal PhotoEditListViewControl m_PhotoEditListViewControl;

        /// <summary>
        /// The return handler calls this without a null check, so the owner must assign it before
        /// the return button can be clicked.
        /// </summary>
        public GlobalDelegateWithNoArgs m_ReturnPhoebeButtonDelegate;
        public Grid m_PhotoListGrid;

        //前一张照片
        internal Button m_PrePhotoButton;
        //后一张照片
        internal Button m_NextPhotoButton;
        public PhotoBrowseAreaControl()
            : base(m_xaml)
        {
        }


        public override void OnApplyTemplate()
        {
            // Each part lookup uses as, so a part missing from the XAML gives null and its setup
            // below is skipped.
            m_ReturnPhoebeButton = this.FindName("PART_ReturnPhoebeBtn") as ButtonItem;

            m_PhotoEditListViewControl = this.FindName("PART_BrowsePhotoListControl") as PhotoEditListViewControl;
            m_PhotoListGrid = this.FindName("Part_BrowsePhotoGrid") as Grid;
            this.Loaded += new RoutedEventHandler(OnLoaded);
            if (m_ReturnPhoebeButton != null)
            {
                m_ReturnPhoebeButton.Click += new RoutedEventHandler(m_ReturnPhoebeButton_Click);
            }


            if (m_PhotoEditListViewControl != null)
            {
                // The list and the navigation handlers use this same object, so an Index change
                // made by the previous or next buttons reaches the list through this DataContext.
                m_PhotoEditListViewControl.DataContext = FManagerDatas.s_EditBrowsePhotoDataSource;

            }

            m_PrePhotoButton = this.FindName("PART_PrePhotoButton") as Button;
            if (m_PrePhotoButton != null)
            {
                m_PrePhotoButton.Click += new RoutedEventHandler(PrePhotoButton_Click);
            }

            m_NextPhotoButton = this.FindName("PART_NextPhotoButton") as Button;
            if (m_NextPhotoButton != null)
            {
                m_NextPhotoButton.Click += new RoutedEventHandler(NextPhotoButton_Click);
            }
            
        }

        private void NextPhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // Index stays within 0..Count-1 and never wraps: with 5 photos, Index 4 is the last
            // one, 4 < 4 fails, and a click changes nothing.
            if (FManagerDatas.s_EditBrowsePhotoDataSource != null && FManagerDatas.s_EditBrowsePhotoDataSource.Index < FManagerDatas.s_EditBrowsePhotoDataSource.EditDataSource.Count - 1)
            {
                FManagerDatas.s_EditBrowsePhotoDataSource.Index += 1;
            }
        }


        private void PrePhotoButton_Click(object sender, RoutedEventArgs e)
        {
            // At Index 0 the click does nothing, so going back from the first photo never reaches
            // the last one.
            if (FManagerDatas.s_EditBrowsePhotoDataSource != null && FManagerDatas.s_EditBrowsePhotoDataSource.Index > 0)
            {
                FManagerDatas.s_EditBrowsePhotoDataSource.Index -= 1;
            }
        }



        private void m_ReturnPhoebeButton_Click(object sender, RoutedEventArgs e)
        {

            m_ReturnPhoebeButtonDelegate();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_contentLoaded = true;
        }

        public override void OnRemoveControl(RoutedEventArgs e)
        {
            // Clearing the flag marks the content as not loaded once the control is removed.
            m_contentLoaded = false;
        }
    }
}
