/*
 * Declares two native entry points: MoveFileExA from kernel32, which sets the last error, and
 * RunNonElevated from VistaLib32.dll, whose result Start compares with 1.
 */
using System;
using System.Runtime.InteropServices;

namespace UpdatePhoebe
{
    public static class NativeMethods
    {
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int MoveFileExA(string lpExistingFileName, string lpNewFileName, int dwFlags);

        [DllImport("VistaLib32.dll")]
        public static extern int RunNonElevated(IntPtr hwnd, [MarshalAs(UnmanagedType.LPTStr)]string filePath, [MarshalAs(UnmanagedType.LPTStr)]string argument, [MarshalAs(UnmanagedType.LPTStr)]string workingDir, IntPtr hProcess);
    }
}
