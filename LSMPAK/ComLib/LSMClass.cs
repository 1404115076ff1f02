/*
 * Finds the devices, builds one connected device object per port, and runs a shared calculation
 * over their measurement data. LSMsManager exists as a single instance. SearchLSMs picks the
 * Ethernet or virtual COM port manager from app settings, opens each port it finds, and wraps the
 * port in a PortBuffer and a Commander. Each resulting LSMclass reads its settings from the device
 * before it joins the list, and the list is then sorted by label. Calculation_Start clears every
 * device's calculation FIFO and the shared data, and each later ProcessSimultaniousData call
 * drains the collected sets into the calculation model until Calculation_Stop.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using System.Management;
using System.IO.Ports;
using System.Net;
using LSMPAK.ViewModels;
using LSMPAK.Model;
using System.Windows.Controls.Primitives;
using System.Net.NetworkInformation;

namespace ComLib
{
	/// <summary>
	/// One sample holding two values and a time stamp in milliseconds.
	/// </summary>
	public class classFifoElement
	{
		public double AValue = 0;
		public double BValue = 0;
		public long TimeStamp_ms = 0;
	}
	/// <summary>
	/// One device reached through a Commander; ID is the key its port manager stored the port
	/// under.
	/// </summary>
	public class LSMclass
	{
		private LSMPAK.ViewModel _ViewModel = null;
		public LSMPAK.ViewModel ViewModel { get { return _ViewModel; } set { _ViewModel = value; } }

		public string ID = "";


		public Commander TheCommander;

		public LSMModel TheLSMModel;
		public LSMclass(string argID, Commander argCommander)
		{
			ID = argID;

			TheCommander = argCommander;

			// The model gets a back reference to this object and the same Commander, so both talk
			// over one port.
			TheLSMModel = new LSMModel(this, TheCommander);

		}
		~LSMclass()
		{

		}

		public void LoadSettingsFromLSM()
		{
			this.TheLSMModel.LSMLabel = TheCommander.GCOND_S_NAME();

			// Only the first parameter set of the GSTS_B reply is used, and its error history is
			// cast to a flags enum, so several errors can be set at once.
			enumErrorFlags TheErrorFlags = (enumErrorFlags)TheCommander.GSTS_B().ParameterSets[0].ErrorStatusHistory;

			TheLSMModel.LSMMeasurementModel.SetErrorInfoFromFWErrorFlags(TheErrorFlags);

			// Any one of these six flags makes the device fatal.
			bool IsFatal = (TheErrorFlags &
			(enumErrorFlags.ERROR_EEPROM |
			enumErrorFlags.ERROR_EEPROM_MEAS |
			enumErrorFlags.ERROR_FPGA |
			enumErrorFlags.ERROR_LD_ERROR |
			enumErrorFlags.ERROR_WATCH_DOG |
			enumErrorFlags.ERROR_DIRTY)
			) != 0;

			TheLSMModel.IsFatal = IsFatal;

			// A fatal device keeps only its label and error info: no settings are read and polling
			// never starts.
			if (IsFatal)
			{
				return;
			}

			// The return values of these command calls are discarded.
			TheCommander.PMEAS_CL().ToString();

			int CurrParaSet = TheCommander.GCOND_P();
			// Sets 0 to 19 (20 in all) are selected in turn so PSTAT_C and PSTAT_E act on each
			// one, and the set that was active on entry is restored afterwards; an exception
			// inside the loop skips that restore.
			for (int ParaSet = 0; ParaSet <= 19; ParaSet++)
			{
				TheCommander.SCOND_P(ParaSet);
				TheCommander.PSTAT_C(true).ToString();	//全パラメータセットの設定情報を
				TheCommander.PSTAT_E(true).ToString();	//全パラメータセットの測定結果取得設定情報を
			}
			TheCommander.SCOND_P(CurrParaSet);

			

			TheLSMModel.LoadLSMSettingsFromLSM();	//処理順序の関係で、この上の行にあったものをここにもってきた

			TheLSMModel.UpdateParameterSetsRef();

			TheLSMModel.ClearAutoAdjustStatus();

			TheCommander.SCOND_PRC(Commander.enumOutputCondition.None).ToString();
			TheCommander.SRING_T(1).ToString();
			TheCommander.PRING_C().ToString();


			// Polling starts only after the settings, references and output conditions above are
			// in place.
			TheLSMModel.LSMMeasurementModel.StartPolling();
		}

	}


	/// <summary>
	/// Singleton: the static initialiser creates the only instance, and with a private constructor
	/// GetInstance is the only way to reach it.
	/// </summary>
	class LSMsManager
	{
		private static LSMsManager _LSMsManagerObj = new LSMsManager();

		private BasePortsManager BasePortsManagerObj;
		private VCPPortsManager VCPPortsManagerObj;
		private TCPPortsManager TCPPortsManagerObj;

		public List<LSMclass> LSMsList;

		public static LSMsManager GetInstance()
		{
			return _LSMsManagerObj;
		}

		private LSMsManager()
		{
			// BasePortsManagerObj stays null until SearchLSMs picks one of these two.
			VCPPortsManagerObj = new VCPPortsManager();
			TCPPortsManagerObj = new TCPPortsManager();
			LSMsList = new List<LSMclass>();
			SimultaniousData = new classSimultaniousData();
		}

		public async Task SearchLSMs()
		{
			// A new search drops every earlier device from the list before looking again.
			LSMsList.Clear();

			string CommunicationMethod = LSMPAK.App.AppSettings.CommunicationMethod;
			string IPAddressSearchRangeMin = LSMPAK.App.AppSettings.IPAddressSearchRange_Min;
			string IPAddressSearchRangeMax = LSMPAK.App.AppSettings.IPAddressSearchRange_Max;
			string IPAddressSearchCount = LSMPAK.App.AppSettings.IPAddressSearchCount;

			// The comparison is exact, so any other value selects virtual COM ports;
			// IPAddress.Parse throws if a range string is malformed.
			if (CommunicationMethod == "Ethernet")
			{
				TCPPortsManagerObj.IPAddress_Min = IPAddress.Parse(IPAddressSearchRangeMin);
				TCPPortsManagerObj.IPAddress_Max = IPAddress.Parse(IPAddressSearchRangeMax);
				BasePortsManagerObj = TCPPortsManagerObj;
			}
			else
			{
				BasePortsManagerObj = VCPPortsManagerObj;
			}

			await BasePortsManagerObj.Search();


			// Each port is opened and kept open, and its key becomes the device ID; if Open or
			// LoadSettingsFromLSM throws, the search ends and later ports are not added.
			foreach (KeyValuePair<string, BasePort> KV in BasePortsManagerObj.Ports)
			{
				string LSMSerNo = KV.Key;
				BasePort Port = KV.Value;
				Port.Open();
				PortBuffer pb = new PortBuffer();
				pb.thePort = Port;
				Commander CH1Commander = new Commander();
				CH1Commander.thePortBuffer = pb;
				LSMclass TheLSM = new LSMclass(LSMSerNo, CH1Commander);

				TheLSM.LoadSettingsFromLSM();

				LSMsList.Add(TheLSM);

			}

			// Devices with a non-empty label come first (true sorts above false when descending),
			// then by label; for example labels "B", "", "A" end as "A", "B", "".
			IEnumerable<LSMclass> OrderedLSMsList =
				new List<LSMclass>(LSMsList)
				.OrderByDescending(d => !string.IsNullOrEmpty(d.TheLSMModel.LSMLabel))
				.ThenBy(d => d.TheLSMModel.LSMLabel);

			LSMsList = OrderedLSMsList.ToList();

			// CalculationModel is set only here, so processing needs a completed search first.
			CalculationModel = classCalculationModel.GetInstance();
		}

		public classSimultaniousData SimultaniousData;
		public classCalculationModel CalculationModel;
		bool _IsCalculating = false;

		/// <summary>
		/// FIFOs and shared data are cleared before the flag is set, so samples from before the
		/// start are not combined.
		/// </summary>
		public void Calculation_Start()
		{
			foreach (LSMclass Each in LSMsList)
			{
				Each.TheLSMModel.LSMMeasurementModel.ClearFifoForCalculation();
			}

			SimultaniousData.Clear();
			_IsCalculating = true;
		}
		public void Calculation_Stop()
		{
			_IsCalculating = false;
		}

		/// <summary>
		/// Returns at once unless calculation is started and enabled in the common settings;
		/// otherwise it calculates once per set that TryCollecting reports ready, so one call may
		/// run zero or many calculations.
		/// </summary>
		public void ProcessSimultaniousData()
		{
			if (!_IsCalculating) { return; }

			if (!CommonSettingViewModel.Instance.Calculation.Enabled.Value)
			{
				return;
			}

			while (true)
			{
				bool IsCollected = SimultaniousData.TryCollecting();

				if (!IsCollected)
				{
					break;
				}

				CalculationModel.Calculate(SimultaniousData);
			}
		}
		/// <summary>
		/// Applies the same sort as SearchLSMs again, for example after a label has changed.
		/// </summary>
		public void UpdateLSMs()
		{
			IEnumerable<LSMclass> OrderedLSMsList =
				new List<LSMclass>(LSMsList)
				.OrderByDescending(d => !string.IsNullOrEmpty(d.TheLSMModel.LSMLabel))
				.ThenBy(d => d.TheLSMModel.LSMLabel);

			LSMsList = OrderedLSMsList.ToList();

		}
	}//class LSMsManager

}//namespace ComLib
