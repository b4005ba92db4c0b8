using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Locker;
using Microsoft.Win32;
using Xunit;

namespace Locker_gui.Tests
{
    public class ProgramTests
    {
        private static object Call(Type type, string method, params object[] args)
        {
            // GetMethod gives null for a renamed method, which fails here with a
            // NullReferenceException.
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
        }

        [Fact]
        public void SettingsAreReadFromAndWrittenToTheIniBesideTheProgram()
        {
            string ini = Path.Combine(Application.StartupPath, "Locker_setting.ini");

            try
            {
                // Before the ini exists, the version reads as "error".
                Assert.Equal("error", Call(typeof(Init), "GetParseVersionInfo"));
                // Keys are passed with the trailing space exactly as written before "=".
                File.WriteAllText(ini, "[ User Options ]\n:: Update = true\n:: AutoDelete = false\n\n[ Locker Version ]\n:: Version = 1.0\n");

                Assert.Equal(true, Call(typeof(Init), "GetParseUserInfo", ":: Update "));
                Assert.Equal(false, Call(typeof(Init), "GetParseUserInfo", ":: AutoDelete "));
                Assert.Equal("1.0", Call(typeof(Init), "GetParseVersionInfo"));

                Call(typeof(Init), "SetParseVersionInfo", "2.5");
                Assert.Equal("2.5", Call(typeof(Init), "GetParseVersionInfo"));
                // Writing the version leaves the user options readable.
                Assert.Equal(true, Call(typeof(Init), "GetParseUserInfo", ":: Update "));
            }
            finally
            {
                File.Delete(ini);
            }
        }

        [Fact]
        public void SecondLaunchHandsItsNamesToTheRunningWindow()
        {
            // Clears names left by earlier runs; false means no throw when the key is absent.
            Registry.CurrentUser.CreateSubKey(@"Software\Classes\Locker").DeleteSubKeyTree("Temp", false);
            MethodInfo launch = typeof(Program).Assembly.EntryPoint;

            // Holding the "Locker" mutex makes each entry-point call act as a second launch.
            using (Mutex running = new Mutex(true, "Locker"))
            using (Main main = new Main(false, null))
            {
                main.Show();

                // "startup" alone creates no Temp key.
                launch.Invoke(null, new object[] { new[] { "startup" } });
                Assert.Null(Registry.CurrentUser.OpenSubKey(@"Software\Classes\Locker\Temp"));

                launch.Invoke(null, new object[] { new[] { "a.txt", "b.txt" } });
                string[] names = Registry.CurrentUser.OpenSubKey(@"Software\Classes\Locker\Temp").GetValueNames();
                // Registry value order is not guaranteed, so both sides are sorted.
                Assert.Equal(new[] { "a.txt", "b.txt" }, names.OrderBy(n => n));

                // Up to 40 × 100 ms = 4 s, pumping messages so the 1000 ms timer can tick.
                for (int i = 0; i < 40 && main.fileList.Items.Count < 2; i++)
                {
                    Thread.Sleep(100);
                    Application.DoEvents();
                }
                Assert.Equal(names.OrderBy(n => n), main.fileList.Items.Cast<string>().OrderBy(n => n));
            }
        }
    }
}
