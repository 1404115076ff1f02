// A stand-in for the measuring controller, NOT the device: the TCP side. It listens where
// TCPPort.Open connects (port 20000), takes the 0x1E-prefixed, CR LF-ended command lines, and
// writes each reply of Device.Handle in one write. Several connections share one Device.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace LsmDevice
{
    public sealed class LsmDeviceOptions
    {
        public IPAddress Address = IPAddress.Loopback;
        public int Port = 20000;
        /// <summary>INSP USBSERIAL and MSERIAL: the program's key and folder name for the device.</summary>
        public string Serial = "SIM0001";
        /// <summary>COND S_NAME, the device label.</summary>
        public string Label = "";
        /// <summary>SYS UNIT: M (mm) or I (inch).</summary>
        public string Unit = "M";

        /// <summary>--ip, --port, --serial, --label, --unit mm|inch.</summary>
        public static LsmDeviceOptions Parse(string[] args)
        {
            var o = new LsmDeviceOptions();
            if (args.Length % 2 != 0) throw new ArgumentException("options come in pairs: --name value");
            for (int i = 0; i < args.Length; i += 2)
            {
                string v = args[i + 1];
                switch (args[i])
                {
                    case "--ip": o.Address = IPAddress.Parse(v); break;
                    case "--port": o.Port = int.Parse(v); break;
                    case "--serial": o.Serial = v; break;
                    case "--label": o.Label = v; break;
                    case "--unit": o.Unit = v == "inch" || v == "I" ? "I" : v == "mm" || v == "M" ? "M" : throw new ArgumentException("--unit mm|inch"); break;
                    default: throw new ArgumentException("unknown option " + args[i]);
                }
            }
            // TCPPort.Open reads the serial reply in at most 50 bytes; the serial is also a folder name.
            if (!Regex.IsMatch(o.Serial, "^[A-Za-z0-9_-]{1,26}$")) throw new ArgumentException("--serial: 1 to 26 of A-Z a-z 0-9 _ -");
            if (!Regex.IsMatch(o.Label, "^[A-Za-z0-9_]*$")) throw new ArgumentException("--label: A-Z a-z 0-9 _");
            return o;
        }
    }

    public sealed class LsmDeviceServer : IDisposable
    {
        readonly TcpListener listener;
        readonly List<TcpClient> clients = new List<TcpClient>();

        public Device Device { get; }

        public LsmDeviceServer(LsmDeviceOptions options)
        {
            Device = new Device(options);
            listener = new TcpListener(options.Address, options.Port);
        }

        public LsmDeviceServer Start()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true, Name = "LsmDevice accept" }.Start();
            return this;
        }

        void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    client.NoDelay = true;
                    lock (clients) clients.Add(client);
                    new Thread(() => Serve(client)) { IsBackground = true, Name = "LsmDevice session" }.Start();
                }
            }
            catch (SocketException) { }          // listener stopped
            catch (ObjectDisposedException) { }
        }

        void Serve(TcpClient client)
        {
            var line = new List<byte>();
            var buffer = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                int n;
                while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    for (int i = 0; i < n; i++)
                    {
                        byte b = buffer[i];
                        if (b == 0x1E || b == '\r') continue;
                        if (b != '\n') { line.Add(b); continue; }
                        if (line.Count == 0) continue;
                        stream.Write(Device.Handle(Encoding.ASCII.GetString(line.ToArray())));
                        line.Clear();
                    }
                }
            }
            catch (IOException) { }              // the program closed or dropped the connection
            catch (ObjectDisposedException) { }
            finally
            {
                client.Close();
                lock (clients) clients.Remove(client);
            }
        }

        /// <summary>Closes every open session, as a controller that is switched off does.</summary>
        public void DropConnections()
        {
            lock (clients) foreach (TcpClient c in clients) c.Close();
        }

        public void Dispose()
        {
            listener.Stop();
            DropConnections();
            Device.Dispose();
        }

        // dotnet run --project stubs/LsmDevice -- --ip 127.0.0.1 --serial SIM0001 --label SIM_1 --unit mm
        static void Main(string[] args)
        {
            LsmDeviceOptions o = LsmDeviceOptions.Parse(args);
            using (new LsmDeviceServer(o).Start())
            {
                Console.WriteLine($"LsmDevice stand-in (not the device) on {o.Address}:{o.Port}, serial {o.Serial}, label '{o.Label}', unit {o.Unit}. Ctrl+C stops it.");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (s, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }
        }
    }
}
