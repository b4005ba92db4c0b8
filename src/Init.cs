using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ionic.Zip;
using Locker;

namespace Locker_gui
{
    static class Init
    {
        private static string ServerVersion;
        private static bool AutoDel;
        private static string[] arg;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private static bool GetParseUserInfo(string key)
        {
            try
            {
                StringBuilder ret = new StringBuilder();
                // Section and key text, spaces included, must match the ini exactly. A missing key
                // gives "error" and so false. At most ten characters are read.
                GetPrivateProfileString(" User Options ", key, "error", ret, 10, Application.StartupPath + "\\Locker_setting.ini");
                if (ret.ToString().Trim() == "true" || ret.ToString().Trim() == "True")
                {
                    return true;
                }
            }
            catch (Exception) {
                return false;       
            }
            return false;
        }

        private static string GetParseVersionInfo()
        {
            try
            {
                StringBuilder ret = new StringBuilder();
                // A missing entry yields "error", which never equals a server version, so the
                // update prompt appears.
                GetPrivateProfileString(" Locker Version ", ":: Version ", "error", ret, 10, Application.StartupPath + "\\Locker_setting.ini");
                return ret.ToString().Trim();
            }
            catch (Exception)
            {
                return "0.1";
            }
        }

        private static void SetParseVersionInfo(string ServerVersion)
        {
            try
            {
                // The leading space is trimmed off again when the value is read.
                WritePrivateProfileString(" Locker Version ", ":: Version ", " " + ServerVersion, Application.StartupPath + "\\Locker_setting.ini");
            }
            catch (Exception)
            {
            }
        }

        public static void Initialize(string[] args)
        {
            arg = args;

            Boolean AutoUpdate = GetParseUserInfo(":: Update ");
            AutoDel = GetParseUserInfo(":: AutoDelete ");
            string LocalVersion = GetParseVersionInfo();

            // Attach before any ReceiveUpdateFile call, since Backend invokes these events
            // directly.
            Backend.UpdateComplete += AfterUpdateComplete;
            Backend.UpdateFailed += AfterUpdateFailed;

            // if not set auto update
            if (!AutoUpdate)
            {
                try
                {
                    if (File.Exists(Path.Combine(Application.StartupPath, "Locker_native.exe")))
                    {
                        File.Delete(Path.Combine(Application.StartupPath, "Locker_native.exe"));
                    }
                }
                catch (Exception)
                {
                    
                }

                ExecuteLockerMain();
                return;
            }

            // try first domain
            ServerVersion = Backend.ReceiveVersion();

            // The primary host is tried implicitly first, and then the secondary. This call leaves
            // the secondary as Backend's stored host.
            if (ServerVersion == null)
            {
                // try second dommain
                ServerVersion = Backend.ReceiveVersion("secondary.update-server.example");
            }

            // if connect failed, repeat it
            while (ServerVersion == null)
            {
                // Retries every six seconds. Once both hosts fail, Cancel ends startup without
                // ever launching the app.
                Thread.Sleep(6000);

                // repeat try first dommain
                ServerVersion = Backend.ReceiveVersion("primary.update-server.example");

                if (ServerVersion == null)
                {
                    // repeat try secondary dommain
                    ServerVersion = Backend.ReceiveVersion("secondary.update-server.example");
                }

                if (ServerVersion == null)
                {
                    if (MessageBox.Show("Due to some antivirus vaccine stopping the app running" + Environment.NewLine +
                                    "Solution 1: Delete it first and try again" + Environment.NewLine +
                                    "Solution 2: Contact your Internet company", "Locker Error",
                                    MessageBoxButtons.RetryCancel, MessageBoxIcon.Information,
                                    MessageBoxDefaultButton.Button1) != DialogResult.Retry)
                    {
                        return;
                    }
                }
            }

            // if current version located with server version, execute locker
            if (LocalVersion == ServerVersion)
            {
                ExecuteLockerMain();
            }
            else // ask if is want to update
            {
                try
                {
                    if (MessageBox.Show("Locker v" + ServerVersion + " is now on available " + Environment.NewLine + "Need to update or this app not working",
                        "Locker Update", MessageBoxButtons.YesNo, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                    {
                        // This runs synchronously, and the completion handlers launch the app from
                        // inside this call. Answering No launches nothing.
                        Backend.ReceiveUpdateFile();
                    }
                }
                catch (Exception ex)
                {
                    // because of detail app crash stop exception, show message
                    MessageBox.Show(ex.Message);
                }
            }
            
        }

        [STAThread]
        public static void ExecuteLockerMain()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the main form closes.
            Application.Run(new Main(AutoDel, arg));
        }

        private static void AfterUpdateComplete(object sender, EventArgs e)
        {
            try
            {
                // delete the update file first
                if (File.Exists(Path.Combine(Application.StartupPath, "Update.zip")))
                {
                    File.Delete(Path.Combine(Application.StartupPath, "Update.zip"));
                }
            }
            catch (Exception)
            {
            }

            // The version is stored only after success, so a failed update prompts again on the
            // next start.
            SetParseVersionInfo(ServerVersion);
            ExecuteLockerMain();
        }

        private static void AfterUpdateFailed(object sender, Exception ex)
        {
            try
            {
                // delete the update file first
                if (File.Exists(Path.Combine(Application.StartupPath, "Update.zip")))
                {
                    File.Delete(Path.Combine(Application.StartupPath, "Update.zip"));
                }

                // The log is overwritten on each failure and keeps only the latest error.
                using (StreamWriter sw = new StreamWriter(Path.Combine(Application.StartupPath, "ErrorLog.txt")))
                {
                    // File-system errors get a hint, since they point to files removed after
                    // download or extraction.
                    if (ex is FileNotFoundException ||
                        ex is UnauthorizedAccessException ||
                        ex is IOException ||
                        ex is InvalidDataException)
                    {
                        sw.WriteLine("[" + DateTime.Now.ToString() + "]");
                        sw.WriteLine("Error : " + ex.Message);
                        sw.WriteLine("Resolution : Sometimes some of vaccines delete the file by wrong detecting as virus. " +
                                     "Make sure that turn the windows vaccine off and try again");
                    }
                    else
                    {
                        sw.WriteLine("[" + DateTime.Now.ToString() + "]");
                        sw.WriteLine("Error Code : " + ex.Message);
                    }
                }
            }
            catch (Exception)
            {
            }

            if (MessageBox.Show("Some error occurred during update" + Environment.NewLine +
                "Do you want to see the error log?", "Locker Update",
                MessageBoxButtons.YesNo, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                try
                {
                    Process.Start(Path.Combine(Application.StartupPath, "ErrorLog.txt"));
                }
                catch (Exception)
                {
                }
            }

            // The app starts even after a failed update, on the files already present.
            ExecuteLockerMain();
        }
    }
}
