/*
 * Declares a static taskbar helper taking a RT.Taskbar TRANSTASKMODE and an integer value.
 */
using RT.Taskbar;
using System.Windows;
using System.Windows.Interop;

namespace Com.Zenvalor.Phoebe.PhoebeGlobal
{
    /// <summary>
    /// 静态全局函数定义
    /// </summary>
    public class PhoebeGlobalWin7
    {
        public static void SetTaskBarValue(TRANSTASKMODE nMode, int nValue)
        {
        }


    }
         
}
