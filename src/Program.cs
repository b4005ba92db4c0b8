using System;
using Microsoft.Win32;
using Locker;
using System.Threading;
using System.Runtime.InteropServices;

namespace Locker_gui
{
    static class Program
    {
        static public Mutex mutex;

        [DllImport("USER32.DLL", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("USER32.DLL")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);


        [STAThread]
        static void Main(string[] args = null)
        {
            bool isnew;
            
            mutex = new Mutex(true, "Locker", out isnew);

            if (isnew)
            {
                // clear the converted files from locker automatically
                using (RegistryKey registryKey = Registry.CurrentUser.CreateSubKey(@"Software\Classes\Locker"))
                {
                    registryKey.DeleteSubKey("Temp", false);
                }

                Init.Initialize(args);
            }
            else
            {
                // do not edit registry because automatically to startup locker
                if (args != null && args.Length > 0 && args[0] == "startup")
                {
                    return;
                }
                else
                {
                    if (args != null && args.Length > 0)
                    {
                        SetNameToRegistry(args);
                    }

                    IntPtr hWnd = FindWindow(null, "Locker_gui");
                    ShowWindow(hWnd, 5);
                    SetForegroundWindow(hWnd);
                    ShowWindow(hWnd, 5);
                }
            }
        }

        private static void SetNameToRegistry(string[] args)
        {
            // set name onto registry
            using (RegistryKey registryKey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Locker", true))
            {
                RegistryKey tempkey = registryKey.OpenSubKey("Temp", true);

                if (tempkey == null)
                {
                    tempkey = registryKey.CreateSubKey("Temp", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }

                using (tempkey)
                {
                    foreach (string s in args)
                    {
                        tempkey.SetValue(s, s);
                    }
                }
            }
        }
    }
}
