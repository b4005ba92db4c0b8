using System;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Windows.Forms;
using Ionic.Zip;

namespace Locker_gui
{
    static class Backend
    {
        private static string ipDomain = "primary.update-server.example";

        public static EventHandler UpdateComplete;
        public static EventHandler<Exception> UpdateFailed;

        public static string ReceiveVersion(string subDomain = null)
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    if (subDomain != null)
                    {
                        // A passed host replaces the stored one for good, so ReceiveUpdateFile
                        // later downloads from whichever host was passed last.
                        ipDomain = subDomain;
                    }

                    var result = tcpClient.BeginConnect(Dns.GetHostAddresses(ipDomain)[0], 9080, null, null);
                    // The connect wait is capped at one second. A timeout throws here and ends up
                    // as a null return.
                    bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1));

                    if (!success)
                    {
                        throw new Exception("Failed to connect server");
                    }
                    tcpClient.SendTimeout = 2000;
                    tcpClient.ReceiveTimeout = 2000;
                
                    NetworkStream stream = tcpClient.GetStream();

                    Byte[] data = Encoding.UTF8.GetBytes("v");
                    stream.Write(data, 0, data.Length);

                    byte[] buffer = new byte[5];
                    stream.Read(buffer, 0, buffer.Length);

                    // Only the first four bytes are decoded as a float and the fifth is ignored.
                    // The text comes from float.ToString, which uses the current culture, and Init
                    // compares it verbatim with the ini value.
                    float version = BitConverter.ToSingle(buffer, 0);

                    stream.Close();
                    tcpClient.Close();

                    return version.ToString().Trim();
                }
            }
            catch (Exception)
            {
                // Any failure (DNS, connect, timeout, read) yields null, which Init treats as an
                // unreachable server and retries.
                return null;       
            }
            
        }

        public static void ReceiveUpdateFile()
        {
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    var result = tcpClient.BeginConnect(Dns.GetHostAddresses(ipDomain)[0], 9080, null, null);
                    bool success = result.AsyncWaitHandle.WaitOne(TimeSpan.FromSeconds(1));

                    if (!success)
                    {
                        throw new Exception("Failed to connect server");
                    }
                    tcpClient.SendTimeout = 2000;
                    tcpClient.ReceiveTimeout = 4000;

                    NetworkStream stream = tcpClient.GetStream();

                    Byte[] data = Encoding.UTF8.GetBytes("u");
                    stream.Write(data, 0, data.Length);

                    using (FileStream writefile = File.Create(Path.Combine(Application.StartupPath, "Update.zip")))
                    {
                        int numByteRead;
                        byte[] buffer = new byte[4096];

                        // Read returns 0 only when the server closes the connection, so that close
                        // marks the end of the zip. A four-second gap with no data throws, and the
                        // update is reported as failed.
                        while ((numByteRead = stream.Read(buffer, 0, buffer.Length)) != 0)
                        {
                            writefile.Write(buffer, 0, numByteRead);
                        }
                    }
                    stream.Close();
                    tcpClient.Close();
                }

                if (!File.Exists(Path.Combine(Application.StartupPath, "Update.zip")))
                {
                    throw new FileNotFoundException("For unknown reasons file deleted");
                }

                using (ZipFile readZip = ZipFile.Read(Path.Combine(Application.StartupPath, "Update.zip")))
                {
                    // Extraction overwrites the installed files in the startup folder. Each file
                    // entry is then checked, so a file that vanishes right after extraction raises
                    // FileNotFoundException.
                    readZip.ExtractAll(Application.StartupPath, ExtractExistingFileAction.OverwriteSilently);

                    foreach (ZipEntry entry in readZip)
                    {
                        if (!entry.IsDirectory && !File.Exists(Path.Combine(Application.StartupPath, entry.FileName)))
                        {
                            throw new FileNotFoundException("For unknown reasons file deleted");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Results go out through the events instead of a return value, so handlers must be
                // attached before this runs.
                UpdateFailed(null, ex);
                return;
            }

            UpdateComplete(null, null);
        }

        
    }
}
