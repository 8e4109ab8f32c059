using System;
using System.Windows;
using System.Xml;
using System.IO;
using System.Windows.Markup;
using System.Diagnostics;

namespace UpdatePhoebe
{
    public static class GaloblManager
    {
        /// <summary>
        /// Merges updateStringid.xaml from the executable's folder into the application resources.
        /// If the file cannot be read or parsed, the error is logged and nothing is merged.
        /// </summary>
        public static void LoadResources()
        {
            string dicPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName) + "\\" + "updateStringid.xaml";
            XmlTextReader reader = null;
            object loadResDic = null;
            try
            {
                reader = new XmlTextReader(dicPath);
                loadResDic = XamlReader.Load(reader);
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Read UpdateStringid.xaml]: " + e.ToString(), true);
                return;
            }
            if (loadResDic != null && (loadResDic is ResourceDictionary))
            {
                Application.Current.Resources.MergedDictionaries.Add((ResourceDictionary)loadResDic);
            }
        }

        /// <summary>
        /// Never returns null. A missing id or a non-string resource gives an empty string.
        /// </summary>
        public static string GetStringByID(string id)
        {
            string str = Application.Current.Resources[id] as string;
            if (str == null)
            {
                return string.Empty;
            }
            return str;
        }
    }
}
