using System.IO;
using System.Windows.Forms;
using Locker;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Locker_gui.Tests
{
    public class MainTests
    {
        private static Main Open(string file, bool autoDel)
        {
            // "startup" is not an existing file, so only the given file is listed.
            Main main = new Main(autoDel, new[] { "startup", file });
            // Any message becomes an exception, so an unexpected dialog fails the test instead of
            // blocking it.
            main.ShowMessage = (text, caption) => throw new IOException(text);
            // PerformClick does nothing unless the button can be selected, which needs a shown
            // form.
            main.Show();
            main.passwordBox.Text = "pw";
            return main;
        }

        [Fact]
        public void LockThenUnlockWithAutoDelRestoresTheFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, new byte[] { 1, 2, 3 });

            using (Main main = Open(file, true))
            {
                Assert.Equal(file, Assert.Single(main.fileList.Items));
                main.lockButton.PerformClick();
                Assert.Equal(file + ".locker", main.fileList.Items[0]);
                Assert.False(File.Exists(file));

                main.unlockButton.PerformClick();
                Assert.Equal(file, main.fileList.Items[0]);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(file));
                Assert.False(File.Exists(file + ".locker"));
            }
            File.Delete(file);
        }

        [Fact]
        public void WrongOrEmptyPasswordLeavesTheFileLocked()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "secret");

            using (Main main = Open(file, false))
            {
                main.lockButton.PerformClick();
                string shown = null;
                // From here, messages are recorded instead of thrown, since failures are expected.
                main.ShowMessage = (text, caption) => { shown = text; return DialogResult.OK; };

                main.passwordBox.Text = "wrong";
                main.unlockButton.PerformClick();
                // The error text starts with the failing name, followed by the exception message.
                Assert.StartsWith(file + ".locker", shown);
                Assert.Equal(file + ".locker", main.fileList.Items[0]);

                shown = null;
                main.passwordBox.Text = "";
                main.unlockButton.PerformClick();
                // The empty-password prompt appears before any file is tried.
                Assert.NotNull(shown);
                Assert.Equal(file + ".locker", main.fileList.Items[0]);
            }
            File.Delete(file);
            // AutoDel is off, so both the original and the locked file remain.
            File.Delete(file + ".locker");
        }
    }
}
