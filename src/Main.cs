using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using Microsoft.Win32;

namespace Locker
{
    public partial class Main : Form
    {
        private bool autoDel;
        /// <summary>
        /// Registry names already taken, so each is listed once even after its list entry is
        /// renamed to or from ".locker" and no longer matches it.
        /// </summary>
        private HashSet<string> takenNames = new HashSet<string>();

        /// <summary>
        /// Replaceable so tests can capture or throw instead of blocking on a modal box.
        /// </summary>
        internal Func<string, string, DialogResult> ShowMessage = MessageBox.Show;

        public Main(bool autoDel, string[] args)
        {
            InitializeComponent();
            this.autoDel = autoDel;

            if (args != null)
            {
                foreach (string s in args)
                {
                    // Arguments that are not existing files, such as "startup", are skipped.
                    if (File.Exists(s))
                    {
                        fileList.Items.Add(s);
                    }
                }
            }
        }

        // take the names that a later launch put onto registry
        private void registryTimer_Tick(object sender, EventArgs e)
        {
            using (RegistryKey tempkey = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Locker\Temp"))
            {
                if (tempkey == null)
                {
                    return;
                }

                foreach (string s in tempkey.GetValueNames())
                {
                    if (takenNames.Add(s) && !fileList.Items.Contains(s))
                    {
                        fileList.Items.Add(s);
                    }
                }
            }
        }

        private void lockButton_Click(object sender, EventArgs e)
        {
            ForEachFile(false, name =>
            {
                using (ZipFile zip = new ZipFile())
                {
                    zip.Password = passwordBox.Text;
                    zip.Encryption = EncryptionAlgorithm.WinZipAes256;
                    // An empty entry path stores the file at the zip root, so unlocking extracts
                    // it beside the archive.
                    zip.AddFile(name, "");
                    zip.Save(name + ".locker");
                }
                return name + ".locker";
            });
        }

        private void unlockButton_Click(object sender, EventArgs e)
        {
            ForEachFile(true, name =>
            {
                using (ZipFile zip = ZipFile.Read(name))
                {
                    zip.Password = passwordBox.Text;
                    // GetFullPath first, because GetDirectoryName of a bare file name gives an
                    // empty string.
                    zip.ExtractAll(Path.GetDirectoryName(Path.GetFullPath(name)), ExtractExistingFileAction.OverwriteSilently);
                }
                // Only ".locker" names reach here, so "a.txt.locker" (12 chars) minus 7 gives
                // "a.txt".
                return name.Substring(0, name.Length - ".locker".Length);
            });
        }

        // convert each listed file that is locked (or not), and list what it became
        private void ForEachFile(bool locked, Func<string, string> convert)
        {
            // An empty password stops the whole run before any file is touched.
            if (passwordBox.Text.Length == 0)
            {
                ShowMessage("Enter a password first", "Locker");
                return;
            }

            for (int i = 0; i < fileList.Items.Count; i++)
            {
                string name = (string)fileList.Items[i];

                // Lock takes only plain names and unlock only ".locker" names, so nothing is
                // wrapped twice.
                if (name.EndsWith(".locker") != locked)
                {
                    continue;
                }

                try
                {
                    // If convert throws, the list entry is kept and the source file is not
                    // deleted.
                    fileList.Items[i] = convert(name);

                    if (autoDel)
                    {
                        File.Delete(name);
                    }
                }
                catch (Exception ex)
                {
                    ShowMessage(name + Environment.NewLine + ex.Message, "Locker Error");
                }
            }
        }
    }
}
