using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;
using Xunit;

namespace Locker_gui.Tests
{
    public class BackendTests
    {
        private const string Primary = "primary.update-server.example";

        // runs the stand-in update server until the action is done
        private static void WithServer(string version, string file, Action action)
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateServer.exe");
            // Paths are quoted so spaces in them stay within one argument.
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" " + version + " \"" + file + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;

            using (Process server = Process.Start(start))
            {
                try
                {
                    // The action waits for the server's first output line, so it does not run
                    // before the server starts.
                    server.StandardOutput.ReadLine();
                    action();
                }
                finally
                {
                    // In finally so a failed assertion does not leave the server running;
                    // WaitForExit lets it end before the next test.
                    server.Kill();
                    server.WaitForExit();
                }
            }
        }

        // the update served from file: null when it completed, else what failed
        private static Exception Update(string file)
        {
            // Stays non-null if neither event fires, so silence counts as a failure.
            Exception failure = new Exception("no event raised");
            Backend.UpdateComplete = (sender, e) => failure = null;
            Backend.UpdateFailed = (sender, ex) => failure = ex;

            WithServer("2", file, () =>
            {
                Assert.Equal("2", Backend.ReceiveVersion(Primary));
                Backend.ReceiveUpdateFile();
            });
            // The downloaded file left beside the program is removed so it does not reach other
            // tests.
            File.Delete(Path.Combine(Application.StartupPath, "Update.zip"));
            return failure;
        }

        [Fact]
        public void ReceiveVersionGivesTheServersVersionOrNull()
        {
            // With no server running, the version is null.
            Assert.Null(Backend.ReceiveVersion(Primary));
            WithServer("1.5", "none", () => Assert.Equal("1.5", Backend.ReceiveVersion(Primary)));
        }

        [Fact]
        public void UpdateZipIsExtractedBesideTheProgram()
        {
            string zipFile = Path.GetTempFileName();
            string extracted = Path.Combine(Application.StartupPath, "update_probe.txt");

            using (ZipFile zip = new ZipFile())
            {
                zip.AddEntry("update_probe.txt", "new");
                // An empty directory entry checks that directories are extracted as well.
                zip.AddDirectoryByName("update_probe_dir");
                zip.Save(zipFile);
            }

            try
            {
                Assert.Null(Update(zipFile));
                Assert.Equal("new", File.ReadAllText(extracted));
            }
            finally
            {
                File.Delete(extracted);
                // Directory.Delete without recursion throws unless the directory is empty.
                Directory.Delete(Path.Combine(Application.StartupPath, "update_probe_dir"));
                File.Delete(zipFile);
            }
        }

        [Fact]
        public void DownloadThatIsNoZipRaisesUpdateFailed()
        {
            string notZip = Path.GetTempFileName();
            File.WriteAllText(notZip, "no zip");

            Assert.NotNull(Update(notZip));
            File.Delete(notZip);
        }
    }
}
