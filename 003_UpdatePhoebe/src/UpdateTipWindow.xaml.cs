/*
 * Asks the user whether to apply a downloaded, non-forced program update. The radio buttons set
 * m_bNeedUpdate and the button closes the window. On load, the list box is filled with the text of
 * each child of the first Descs element in ProgramDownloaded.xml.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Xml;

namespace UpdatePhoebe
{
    /// <summary>
    /// Interaction logic for UpdateTipWindow.xaml
    /// </summary>
    public partial class UpdateTipWindow : Window
    {
        /// <summary>
        /// False by default, so closing the window without checking the update radio button means
        /// no update.
        /// </summary>
        private bool m_bNeedUpdate;
        public bool m_bNeedUpdateProp
        {
            get
            {
                return m_bNeedUpdate;
            }
        }

        public UpdateTipWindow()
        {
            InitializeComponent();
        }

        private void updateRadio_Checked(object sender, RoutedEventArgs e)
        {
            this.m_bNeedUpdate = true;
        }

        private void cancelRadio_Checked(object sender, RoutedEventArgs e)
        {
            this.m_bNeedUpdate = false;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                string sLoadXmlPath = PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml"; 
                if (File.Exists(sLoadXmlPath))
                {    
                    doc.Load(sLoadXmlPath);
                    // The indexer returns null when no Descs element exists, and the check below
                    // handles that case.
                    XmlNode node = doc.GetElementsByTagName("Descs")[0];
                    if (node != null)
                    {
                        foreach (XmlNode single in node.ChildNodes)
                        {
                            this.VersionDescListBox.Items.Add(single.InnerText);
                        }
                    }                
                }
            }
            catch (Exception)
            {
            }
            

        }
    }
}
