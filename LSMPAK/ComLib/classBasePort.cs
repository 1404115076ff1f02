/*
 * Finds device ports over virtual COM (USB) or Ethernet and returns them in a dictionary keyed by
 * serial number. BasePort is the abstract transport the rest of the program sends through and
 * receives from. Each BasePortsManager fills Ports in Search and returns how many ports it kept.
 * The COM manager asks WMI for plug-and-play entities whose device ID and name match, checks each
 * COM name against the ports Windows reports, and tries to open every remaining one. The Ethernet
 * manager pings every address in a range and asks each host that answers for its serial number
 * through a Commander.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;
using System.IO.Ports;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace ComLib
{
	/// <summary>
	/// Derived ports supply open, close, reconnect, send and receive; the base holds only identity,
	/// timeouts and a disposed flag.
	/// </summary>
	public abstract class BasePort : IDisposable
	{
		public enum enumPortType
		{
			VCP,
			TCP
		}
		/// <summary>
		/// Placeholder until a manager assigns the real serial number.
		/// </summary>
		public string LSMSerNo = "Unknwn";
		public enumPortType PortType;

		public int SendTimeout = 1000;
		public int ReceiveTimeout = 3000;

		private bool _disposed;

		public BasePort()
		{

		}
		~BasePort()
		{

		}

		bool _ExceptionInRead = false;
		public bool ExceptionInRead { get { return _ExceptionInRead; } set { _ExceptionInRead = value; } }


		public void Dispose()
		{
			// Dispose of resources held by this instance.
			Dispose(true);
		}

		/// <summary>
		/// Only records that disposal happened, so a second call does nothing; derived ports can
		/// override this to release their own resources.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if (!_disposed)
			{
				// Note disposing has been done.
				_disposed = true;

			}
		}

		public abstract void Open();
		public abstract void Close();

		public abstract Task Reconnect();
		public abstract void SendBytes(byte[] Bytes);
		public abstract void SendLine(string Line);

		public abstract bool SleepUntilReceivedEvent();
		public abstract int GetExistingBytes(byte[] Bytes, int offset, int count);
	}



	public abstract class BasePortsManager
	{
		/// <summary>
		/// Result of the last Search, keyed by serial number.
		/// </summary>
		public Dictionary<string, BasePort> Ports;

		public BasePortsManager()
		{
		}
		~BasePortsManager()
		{

		}
		public abstract Task<int> Search();
	}


	/// <summary>
	/// Sorts candidates in stages: AllPorts, then ValidNamePorts or InvalidNamePorts by whether
	/// Windows lists the COM name, then Ports or UnopenableValidNamePorts by whether the port
	/// opens; the side dictionaries stay readable after a search.
	/// </summary>
	class VCPPortsManager : BasePortsManager
	{
		public Dictionary<string, VCPPort> AllPorts;
		public Dictionary<string, VCPPort> InvalidNamePorts;
		public Dictionary<string, VCPPort> ValidNamePorts;
		public Dictionary<string, VCPPort> UnopenableValidNamePorts;

		public VCPPortsManager()
		{
			Ports = new Dictionary<string, BasePort>();

		}
		~VCPPortsManager()
		{

		}

		public override async Task<int> Search()
		{
			ManagementClass TheManagementClass = new ManagementClass("Win32_PnPEntity");
			ManagementObjectCollection TheManagementObjectCollection = TheManagementClass.GetInstances();

			AllPorts = new Dictionary<string, VCPPort>();
			foreach (ManagementObject EachManagementObject in TheManagementObjectCollection.OfType<ManagementObject>().Where(mo => FilterLSMPortInfo(mo)))
			{
				string mo_DeviceID = EachManagementObject.GetPropertyValue("PNPDeviceID").ToString();
				// The group takes everything after the backslash that follows the ID string; for
				// example "USB\VID_0FE7&PID_2020\ABC123" gives "ABC123".
				Regex TempRegexObj = new Regex(@"^.*VID_0FE7&PID_2020\\(?<USBSerNo>.*)$");
				Match TheMatch = TempRegexObj.Match(mo_DeviceID);
				if (TheMatch.Success)
				{
					string USBSerNo = TheMatch.Groups["USBSerNo"].Value;

					string mo_Name = EachManagementObject.GetPropertyValue("Name").ToString();
					// The name must end with a COM name in parentheses: "... (COM12)" gives
					// "COM12", while COM0 or four-digit numbers do not match and the entity is
					// skipped.
					Regex RegexObj = new Regex(@"^.*\((?<COMn>COM[1-9][0-9]?[0-9]?)\)$");
					Match TheMatch2 = RegexObj.Match(mo_Name);

					if (TheMatch2.Success)
					{
						string PortName = TheMatch2.Groups["COMn"].Value;

						VCPPort TempPort = new VCPPort();
						TempPort.LSMSerNo = USBSerNo;
						TempPort.PortName = PortName;
						// Dictionary.Add throws if two entities report the same serial number.
						AllPorts.Add(USBSerNo, TempPort);
					}
				}
			}

			string[] SystemReportedPortsOnComputer = SerialPort.GetPortNames();

			ValidNamePorts = new Dictionary<string, VCPPort>();
			InvalidNamePorts = new Dictionary<string, VCPPort>();
			foreach (KeyValuePair<string, VCPPort> KeyValue in AllPorts)
			{
				bool Exists = SystemReportedPortsOnComputer.Contains(KeyValue.Value.PortName);
				if (Exists)
				{
					ValidNamePorts.Add(KeyValue.Key, KeyValue.Value);
				}
				else
				{
					InvalidNamePorts.Add(KeyValue.Key, KeyValue.Value);
				}

			}




			Ports = new Dictionary<string, BasePort>();
			UnopenableValidNamePorts = new Dictionary<string, VCPPort>();
			foreach (KeyValuePair<string, VCPPort> KeyValue in ValidNamePorts)
			{
				// Ports are tried one at a time, and CheckOpenable closes each port again, so
				// Ports holds closed ports that the caller must open.
				if (await CheckOpenable(KeyValue.Value))
				{
					Ports.Add(KeyValue.Key, KeyValue.Value);
				}
				else
				{
					UnopenableValidNamePorts.Add(KeyValue.Key, KeyValue.Value);
				}
			}

			return Ports.Count;
		}

		/// <summary>
		/// Matches anywhere in the strings, unlike the anchored patterns in Search, and rejects any
		/// entity that lacks either property.
		/// </summary>
		static bool FilterLSMPortInfo(ManagementObject mo)
		{
			object objDeviceId = mo.GetPropertyValue("PNPDeviceID");
			if (objDeviceId == null)
			{
				return false;
			}

			Regex RegObjDeviceId = new Regex("VID_0FE7&PID_2020");
			bool IsDevideIdMatch = RegObjDeviceId.IsMatch(objDeviceId.ToString());

			object objName = mo.GetPropertyValue("Name");
			if (objName == null)
			{
				return false;
			}

			Regex RegObjName = new Regex(@"(COM[1-9][0-9]?[0-9]?)");
			bool IsNameMatch = RegObjName.IsMatch(objName.ToString());

			if (IsDevideIdMatch)
			{
				if (IsNameMatch)
				{
					return true;
				}   //if (IsNameMatch)
				else
				{
					return false;
				}
			}   //if (IsDevideIdMatch)
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Any exception from Open means not openable, and the port is closed in every case; after
		/// a successful open the method waits one millisecond before closing.
		/// </summary>
		static async Task<bool> CheckOpenable(VCPPort Port)
		{
			bool Success = false;
			try
			{
				Port.Open();
				Success = true;
			}
			catch (Exception e)
			{
				Success = false;
			}
			finally
			{
				if (Success)
				{
					await Task.Delay(1);
				}
				Port.Close();
			}
			return Success;
		}
	}   //class VCPsManager

	class TCPPortsManager : BasePortsManager
	{
		/// <summary>
		/// Default range; LSMsManager overwrites both values from settings before every Ethernet
		/// search.
		/// </summary>
		public IPAddress IPAddress_Min = IPAddress.Parse("192.168.1.16");
		public IPAddress IPAddress_Max = IPAddress.Parse("192.168.1.18");

		public TCPPortsManager()
		{
			Ports = new Dictionary<string, BasePort>();

		}
		~TCPPortsManager()
		{

		}

		public override async Task<int> Search()
		{
			Ports.Clear();

			List<IPAddress> IPAddressList = new List<IPAddress>();

			// GetAddressBytes is in network order, and BitConverter followed by HostToNetworkOrder
			// turns it into a number that grows with the address, so a.b.c.255 is followed by
			// a.b.(c+1).0; if Min is above Max, nothing is scanned.
			uint MinInUInt32 = (uint)IPAddress.HostToNetworkOrder(BitConverter.ToInt32(IPAddress_Min.GetAddressBytes(), 0));
			uint MaxInUInt32 = (uint)IPAddress.HostToNetworkOrder(BitConverter.ToInt32(IPAddress_Max.GetAddressBytes(), 0));

			for (uint EachInUInt32 = MinInUInt32; EachInUInt32 <= MaxInUInt32; EachInUInt32++)
			{
				IPAddress TheAddress = new IPAddress(BitConverter.GetBytes(IPAddress.NetworkToHostOrder((int)EachInUInt32)));

				if (CheckPing(TheAddress.ToString()))
				{
					IPAddressList.Add(TheAddress);
				}

				// Stops at the top value so the increment cannot wrap to zero and loop forever.
				if (EachInUInt32 == UInt32.MaxValue) { break; }

				// Yields between pings, each of which can block for up to 100 ms.
				await Task.Delay(1);
			}

			// Each host that answered is asked for its USB serial, and that string becomes the
			// key; any failure, including a duplicate key, is swallowed and the host is skipped.
			foreach (IPAddress Into in IPAddressList)
			{
				using (TCPPort Port = new TCPPort())
				{
					Port.PortAddress = Into;

					try
					{
						Port.Open();

						PortBuffer pb = new PortBuffer();
						pb.thePort = Port;
						Commander TheCommander = new Commander();
						TheCommander.thePortBuffer = pb;

						string Ret = TheCommander.GINSP_USBSERIAL();
						Port.LSMSerNo = Ret;

						Ports.Add(Port.LSMSerNo, Port);

					}
					catch
					{

					}
					finally
					{
						Port.Close();
					}
				}
			}

			return Ports.Count;
		}

		/// <summary>
		/// Any exception from Send counts as no reply, and only an IPStatus.Success reply returns
		/// true.
		/// </summary>
		public static bool CheckPing(string IPAddres)
		{
			bool Result = false;	// return value
			Ping PingObj = new Ping();

			PingReply Reply;
			try
			{
				Reply = PingObj.Send(IPAddres, 100);
			}
			catch (Exception)
			{
				return false;
			}
			if (Reply.Status == IPStatus.Success)
			{
				Result = true;
			}
			else
			{
				Result = false;
			}

			return Result;
		}


	}   //class TCPsManager
}
