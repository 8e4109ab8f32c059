/*
 * Resolves and caches, in static fields, the executing assembly's folder and a shared data folder
 * that the log and update files live under.
 */
using System;

namespace UpdatePhoebe
{
    class PhoebeGlobalUtil
    {
        private static string s_AppPath = "";
        private static string s_PublicAppDataPath = "";

        public static string GetAppPath()
        {
            if (string.IsNullOrEmpty(s_AppPath))
            {
                s_AppPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }

            return s_AppPath;
        }

        public static string GetPublicAppDataPath()
        {
            if (string.IsNullOrEmpty(s_PublicAppDataPath))
            {
                // On OS major version 5 or below, the application folder doubles as the shared
                // data folder.
                if (System.Environment.OSVersion.Version.Major <= 5)
                {
                    s_PublicAppDataPath = PhoebeGlobalUtil.GetAppPath();
                }
                else
                {
                    try
                    {
                        s_PublicAppDataPath = System.Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                        s_PublicAppDataPath = s_PublicAppDataPath + @"\Zenvalor\Phoebe";
                        if (!System.IO.Directory.Exists(s_PublicAppDataPath))
                        {
                            System.IO.Directory.CreateDirectory(s_PublicAppDataPath);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        PhoebeGlobalTrace.WriteMsgLog("[ERROR][GetPublicAppDataPath]: " + ex.ToString(), true);
                        // The field is set before the folder is created, so after a
                        // CreateDirectory failure only this call returns empty; later calls return
                        // the cached path.
                        return string.Empty;
                    }
                }
            }

            return s_PublicAppDataPath;
        }
    }
}
