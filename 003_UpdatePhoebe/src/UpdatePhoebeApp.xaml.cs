/*
 * Entry point of the updater. Main merges two packaged resource dictionaries and runs the
 * application. OnStartup then merges the external string dictionary, hands the update to
 * UpdateInterpreter according to the two command-line arguments, and shuts the application down.
 */
using System;
using System.Windows;

namespace UpdatePhoebe
{
    class UpdateApp : Application
    {
        [STAThread]
        static void Main(string[] args)
        {            
            UpdateApp app = new UpdateApp();
            // Runs before Run, so the dictionaries are in place when OnStartup fires inside Run.
            app.LoadResources();
            app.Run();
        }

        protected void LoadResources()
        {           
            ResourceDictionary resDic = Application.LoadComponent(new Uri("GlobalResource.xaml", UriKind.Relative)) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(resDic);
            resDic = Application.LoadComponent(new Uri(@"Resource\DialogWithTitle.xaml", UriKind.Relative)) as ResourceDictionary;
            this.Resources.MergedDictionaries.Add(resDic);
        }

        protected override void OnStartup(StartupEventArgs e)
        {            
            base.OnStartup(e);
            // Added after the packaged dictionaries; among merged dictionaries the last one added
            // wins a key lookup, so its strings take precedence.
            GaloblManager.LoadResources();
            // With fewer than two arguments, or a first argument other than "/ZenvaLor163",
            // nothing is updated. An unknown second argument also just shuts down.
            if (e.Args.Length < 2)
            {                
                Application.Current.Shutdown();
                return;
            }
            if (e.Args[0] == "/ZenvaLor163")
            {
                UpdateInterpreter updateInterpreter = new UpdateInterpreter();
                if (e.Args[1] == "/StartPhoebe")
                {
                    updateInterpreter.UpdatebyStartPhoebe();
                }
                else if (e.Args[1] == "/Phoebe")
                {
                    updateInterpreter.UpdatebyPhoebe();
                }
            }
            // The update methods block on their dialogs, so shutdown happens only after the update
            // and the launch in Start.
            Application.Current.Shutdown();
        }
    }
}
