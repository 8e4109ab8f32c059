/*
 * Runs one update pass over resources and the program, then launches a program. The constructor
 * points UpdateProcess's progress and completion delegates at the progress window.
 * UpdatebyStartPhoebe or UpdatebyPhoebe reads each category's status from UpdateProcess:
 * "DownloadCompleted" leads to Update, and "UpdateCompleted" leads to Delete and, if that
 * succeeds, to "DeleteCompleted". Resource updates run on the caller's thread, while program
 * updates run on a worker thread as the progress window blocks modally. The worker's Update call
 * fills startProgram, which Start reads at the end to choose what to launch.
 */
using System;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using System.Windows.Markup;
using System.IO;
using System.Xml;

namespace UpdatePhoebe
{
    class UpdateInterpreter
    {
        private UpdateTipWindow updateTipWindow;
        private UpdateProcess updateProcess;
        private UpdatePhoebeProcessWindow updatePhoebeProcessWindow;

        public delegate void NoArgDelegate();

        public enum StartProgram
        {
            Phoebe,
            UpdatePhoebe
        }

        /// <summary>
        /// Written only by UpdateProgramThread. Without a program update it keeps the default enum
        /// value, Phoebe (the first member), so Start launches Phoebe.exe.
        /// </summary>
        private StartProgram startProgram;

        /// <summary>
        /// Returns true when nothing needs killing: for the updater's own name a single match is
        /// just this process, and for other names there are no matches. Otherwise it kills each
        /// match except this process and waits for it to exit. Example: two UpdatePhoebe instances
        /// give two matches, so the other one is killed and the current one is skipped.
        /// </summary>
        private bool KillOtherProcess(string processname)
        {
            try
            {
                Process[] arProcesses = Process.GetProcessesByName(processname);
                Process currentProcess = Process.GetCurrentProcess();

                //All of the same process name
                if (processname == currentProcess.ProcessName)
                {
                    //The only one is the current process itself
                    if (arProcesses.Length == 1) return true;
                }
                else
                {
                    if (arProcesses.Length == 0) return true;
                }

                foreach (Process process in arProcesses)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        process.Kill();
                        process.WaitForExit();
                    }
                }
            }
            catch (Exception ee)
            {
                // Any failure, including one after some processes were already killed, is logged
                // and reported as false, which makes the callers return before Start.
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Kill " + processname + " ]: " + ee.ToString(), true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The window is created before the delegates, so UpdateProcess's progress and result
        /// callbacks go straight to its UpdatingDisp and UpdateResDisp.
        /// </summary>
        public UpdateInterpreter()
        {
            updateTipWindow = new UpdateTipWindow();
            updatePhoebeProcessWindow = new UpdatePhoebeProcessWindow();
            updateProcess = new UpdateProcess();
            updateProcess.m_updatingDelegate = new UpdateProcess.UpdatingDelegate(updatePhoebeProcessWindow.UpdatingDisp);
            updateProcess.m_updateCompleteDelegate = new UpdateProcess.UpdateCompleteDelegate(updatePhoebeProcessWindow.UpdateResDisp);
        }

        /// <summary>
        /// The result depends only on UpdateProcess's force flag being exactly "yes", compared
        /// case-sensitively.
        /// </summary>
        public bool IsForceUpdate(string loadedXMLPath)
        {            
            if (updateProcess.m_sForceProp == "yes") return true;
            return false;
        }

        /// <summary>
        /// Launches the program picked by startProgram; if launching throws, it logs and returns
        /// false.
        /// </summary>
        private bool Start()
        {
            try
            {                
                if (startProgram == StartProgram.UpdatePhoebe)
                {                    
                    // These arguments route the new updater instance through OnStartup into
                    // UpdatebyStartPhoebe.
                    Process.Start(Path.Combine(PhoebeGlobalUtil.GetAppPath(), "UpdatePhoebe.exe"),"/ZenvaLor163 /StartPhoebe");
                }
                else
                {                    
                    try
                    {
                        // A result other than 1, or an exception from the native call, falls back
                        // to Process.Start.
                        int res = NativeMethods.RunNonElevated(IntPtr.Zero, Path.Combine(PhoebeGlobalUtil.GetAppPath(), "Phoebe.exe"), "ilovephoebe2009", null, IntPtr.Zero);
                        if (res != 1)
                        {
                            // The fallback starts Phoebe.exe only if no process named Phoebe is
                            // running, so a launch that already took effect is not doubled.
                            Process[] arProcesses = Process.GetProcessesByName("Phoebe");
                            if (arProcesses.Length == 0)
                            {
                                Process.Start(Path.Combine(PhoebeGlobalUtil.GetAppPath(), "Phoebe.exe"), "ilovephoebe2009");
                            }
                        }
                    }
                    catch (Exception e01)
                    {
                        Process[] arProcesses = Process.GetProcessesByName("Phoebe");
                        if (arProcesses.Length == 0)
                        {
                            Process.Start(Path.Combine(PhoebeGlobalUtil.GetAppPath(), "Phoebe.exe"), "ilovephoebe2009");
                        }
                    }                    
                }
            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When Start "+startProgram .ToString()+ " ]: " + e.ToString(), true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Each branch kills the updater's other instances, PhoebeView and Phoebe before touching
        /// files; a failed kill returns at once, so nothing is relaunched.
        /// </summary>
        public void UpdatebyStartPhoebe()
        {
            try
            {
                if (updateProcess.GetDownloadedXmlStatus("Resource")=="DownloadCompleted")
                {                    
                    //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
                    //started again if PhoebeView is killed after one of these 3 statements executed    
               	    if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
               		    return;

                    // Resource updates discard the program choice that Update returns; only the
                    // program update sets startProgram.
                    StartProgram nouse;
                    updateProcess.Update(false, out nouse);
                }
                else if (updateProcess.GetDownloadedXmlStatus("Resource")=="UpdateCompleted")
                {
                    //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
                    //started again if PhoebeView is killed after one of these 3 statements executed     
              	    if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
              		    return;

                    // The status moves to "DeleteCompleted" only when Delete succeeds, so a failed
                    // delete is tried again on a later run.
                    if (updateProcess.Delete(false))
                    {
                        updateProcess.UpdateDownloadedXmlStatus("Resource", "DeleteCompleted");
                    }
                }
                if (updateProcess.GetDownloadedXmlStatus("Program")=="DownloadCompleted")
                {
                    if (updateProcess.m_sForceProp == "yes")
                    {
                        //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
                        //started again if PhoebeView is killed after one of these 3 statements executed     
                        if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
                            return;

                        Thread thread = new Thread(new ThreadStart(UpdateProgramThread));
                        thread.Start();
                        // ShowDialog blocks until UpdateResDisp closes the window on success or
                        // the user closes it; Start runs only after that.
                        updatePhoebeProcessWindow.ShowDialog();
                    }
                    else
                    {
                        // For a non-forced update the user decides; m_bNeedUpdateProp stays false
                        // unless the update radio button was checked.
                        updateTipWindow.ShowDialog();
                        if (updateTipWindow.m_bNeedUpdateProp)
                        {
                            //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
                            //started again if PhoebeView is killed after one of these 3 statements executed     
                            if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
                                return;
                            // Before updating, the ForceUpdate element in ProgramDownloaded.xml is
                            // set to "yes". If Downloaded, Program or ForceUpdate is missing, the
                            // indexer yields null, and the resulting exception is caught below
                            // after the processes were already killed.
                            XmlDocument doc = new XmlDocument();
                            doc.Load(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml");
                            doc["Downloaded"]["Program"]["ForceUpdate"].InnerText = "yes";
                            doc.Save(PhoebeGlobalUtil.GetPublicAppDataPath() + "\\Update\\ProgramDownloaded.xml");
                            Thread thread = new Thread(new ThreadStart(UpdateProgramThread));
                            thread.Start();
                            updatePhoebeProcessWindow.ShowDialog();
                        }
                    }
                }
                else if (updateProcess.GetDownloadedXmlStatus("Program") == "UpdateCompleted")
                {
                    //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
                    //started again if PhoebeView is killed after one of these 3 statements executed     
              	    if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
              			return;

                    if (updateProcess.Delete(true))
                    {
                        updateProcess.UpdateDownloadedXmlStatus("Program", "DeleteCompleted");
                    }                    
                }                

            }
            catch (Exception e)
            {
                // Exceptions other than kill failures are only logged, and Start still runs, so a
                // program is launched even after a failed update.
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When UpdatebyStartPhoebe]: " + e.ToString() , true);
            }
            Start();
        }

        /// <summary>
        /// Uses the same status handling as UpdatebyStartPhoebe, but kills the processes up front
        /// whatever the status, and applies a downloaded program update without checking the force
        /// flag or asking the user.
        /// </summary>
        public void UpdatebyPhoebe()
        {
            try
            {
           	    //We need put 3 KillProcess() statements together with if() {}, otherwise, PhoebeView or Phoebe will be
           	    //started again if PhoebeView is killed after one of these 3 statements executed     
            	if (!KillOtherProcess("UpdatePhoebe") || !KillOtherProcess("PhoebeView") || !KillOtherProcess("Phoebe"))
            		return;
                StartProgram nouse;
                if (updateProcess.GetDownloadedXmlStatus("Resource")=="DownloadCompleted")
                {
                    updateProcess.Update(false, out nouse);
                }
                else if (updateProcess.GetDownloadedXmlStatus("Resource") == "UpdateCompleted")
                {
                    if (updateProcess.Delete(false))
                    {
                        updateProcess.UpdateDownloadedXmlStatus("Resource", "DeleteCompleted");
                    }
                }
                if (updateProcess.GetDownloadedXmlStatus("Program")=="DownloadCompleted")
                {
                    Thread thread = new Thread(new ThreadStart(UpdateProgramThread));
                    thread.Start();                    
                    updatePhoebeProcessWindow.ShowDialog();
                }
                else if (updateProcess.GetDownloadedXmlStatus("Program") == "UpdateCompleted")
                {
                    if (updateProcess.Delete(true))
                    {
                        updateProcess.UpdateDownloadedXmlStatus("Program", "DeleteCompleted");
                    }
                }

            }
            catch (Exception e)
            {
                PhoebeGlobalTrace.WriteMsgLog("[ERROR Occurred When UpdatebyPhoebe]: " + e.ToString() , true);
            }
            Start();
        }

        /// <summary>
        /// Runs on a worker thread; Update(true, ...) applies the program update and writes
        /// startProgram through its out parameter.
        /// </summary>
        public void UpdateProgramThread()
        {
            updateProcess.Update(true, out this.startProgram);
        }
    }
}
