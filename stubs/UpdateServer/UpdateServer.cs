// Stand-in for Locker's update server, which Backend asks on TCP port 9080.
// UpdateServer VERSION ZIPFILE listens on 127.0.0.1:9080; on each connection
// it reads one byte: 'v' answers VERSION as the bytes of a float, 'u' answers
// the bytes of ZIPFILE; then it closes the connection.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace UpdateServer
{
    static class UpdateServer
    {
        static void Main(string[] args)
        {
            byte[] version = BitConverter.GetBytes(float.Parse(args[0], CultureInfo.InvariantCulture));
            TcpListener listener = new TcpListener(IPAddress.Loopback, 9080);
            listener.Start();
            Console.WriteLine("Serving version " + args[0] + " and " + args[1] + " on 127.0.0.1:9080");

            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    client.ReceiveTimeout = 2000;
                    NetworkStream stream = client.GetStream();

                    try
                    {
                        int request = stream.ReadByte();

                        if (request == 'v')
                        {
                            stream.Write(version, 0, version.Length);
                        }
                        else if (request == 'u')
                        {
                            byte[] file = File.ReadAllBytes(args[1]);
                            stream.Write(file, 0, file.Length);
                        }
                    }
                    catch (IOException ex)
                    {
                        Console.WriteLine(ex.Message);
                    }
                }
            }
        }
    }
}
