using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using ComLib;
using LsmDevice;
using Xunit;

namespace LSMPAK.Tests
{
    /// <summary>
    /// TCPPort connects to the fixed port 20000, so every device test shares one stand-in in this
    /// collection and none runs in parallel with another.
    /// </summary>
    [CollectionDefinition("Device")]
    public class DeviceCollection : ICollectionFixture<DeviceFixture> { }

    public sealed class DeviceFixture : IDisposable
    {
        public const string Serial = "SIM0001";
        public LsmDeviceServer Server { get; }
        readonly List<BasePort> openPorts = new List<BasePort>();

        public DeviceFixture()
        {
            var options = new LsmDeviceOptions { Serial = Serial, Label = "SIM_1" };
            // Another test run on this machine may hold the port for a while.
            for (int attempt = 1; Server == null; attempt++)
            {
                var server = new LsmDeviceServer(options);
                try { Server = server.Start(); }
                catch (SocketException) when (attempt < 120) { server.Dispose(); Thread.Sleep(500); }
            }
        }

        /// <summary>The program's Ethernet search over the range 127.0.0.1..127.0.0.1.</summary>
        internal async Task<TCPPortsManager> Search()
        {
            var manager = new TCPPortsManager { IPAddress_Min = IPAddress.Loopback, IPAddress_Max = IPAddress.Loopback };
            await manager.Search();
            return manager;
        }

        /// <summary>Joins the found device as LSMsManager.SearchLSMs does: Port.Open, PortBuffer, Commander.</summary>
        internal async Task<Commander> Connect()
        {
            BasePort port = (await Search()).Ports[Serial];
            port.Open();
            openPorts.Add(port);
            return new Commander { thePortBuffer = new PortBuffer { thePort = port } };
        }

        public void Dispose()
        {
            foreach (BasePort port in openPorts) port.Close();
            Server.Dispose();
        }
    }
}
