/*
 * Presents one LSM device's settings to a WPF view and sends the user's edits back to the device.
 * Most values are ReactiveProperty objects kept in two-way sync with ComLib.LSMModel, and changes
 * turn into that model's Send_ calls. The constructor runs ViewModel_Galdetix, then
 * ViewModel_Zalnolio, then binds the common measurement settings with restore points, and finally
 * reads the device unless it is rebooting. Main and sub parameter-set numbers are paired by adding
 * or subtracting 5, and every stepping method re-derives the info pane, overviews and device
 * selection from that pair. Common-setting edits pass a one-time yes/no confirmation and are
 * rolled back from their restore points when declined.
 */
using ComLib;
using static ComLib.Commander;
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using static ComLib.LSMModel;

namespace LSMPAK
{
	/// <summary>
	/// Most public properties stay null until the constructor has run both setup methods. Members
	/// such as ParameterSetInc or LightAmountMemoryEnabled_Command_Execute read them, so they need
	/// a fully constructed instance.
	/// </summary>
	public class ViewModel : BindableBase, System.ComponentModel.INotifyPropertyChanged
	{
		private System.Windows.FrameworkElement _View;
		/// <summary>
		/// The constructor takes these from the device object passed in. The model receives every
		/// Send_ and Get_ call. The measurement model's ListLines decides whether the main
		/// parameter set may be stepped.
		/// </summary>
		private ComLib.LSMclass TheLSMclass;
		private ComLib.LSMModel TheLSMModel;
		private ComLib.classLSMMeasurementModel TheLSMMeasurementModel;

		/// <summary>
		/// Restore points for the settings guarded by ConfirmCommonSetting1Modify. Each holds the
		/// value to put back when the user declines, and moves to the new value when the user
		/// accepts.
		/// </summary>
		private bool TransparentWorkPrev;
		private enumSpecificationMethod SpecificationMethodPrev;
		private bool UltraFinePrev;
		private bool TwoItemsPrev;
		private enumDetectionMethod DetectionMethodPrev;
		private enumAveragingMethod AveragingMethodPrev;
		private enumAbnormalValueElimination AbnormalValueEliminationPrev;
		private enumJudgeMethod JudgeMethodPrev;

		// Reactive protperty
		public ReactiveProperty<bool> IsFatal { get; set; }

		// Detail
		public ReactiveProperty<string> LSMLabel { get; set; }

		public ReactiveProperty<ComLib.Commander.enumLengthUnit> LengthUnit { get; set; }

		/// <summary>
		/// Backing store for the averaging counts offered to the view. When AveragingMethod or
		/// UltraFine changes, it is replaced with a fresh copy of one of the three fixed lists.
		/// </summary>
		private System.Collections.Generic.Dictionary<enumNumberOfAveraging, string> _numberOfAveragingItemDictionary;

		/// <summary>
		/// SetProperty raises PropertyChanged only when the reference differs, because Dictionary
		/// compares by reference. So callers assign a new Dictionary instead of editing this one in
		/// place.
		/// </summary>
		public Dictionary<enumNumberOfAveraging, string> NumberOfAveragingItemDictionary { get => _numberOfAveragingItemDictionary; set => SetProperty(ref _numberOfAveragingItemDictionary, value); }

		public ReactiveProperty<int> VoltageWhenNoWork { get; set; }

		public ReactiveProperty<enumRunType> ActionOnRunSignal { get; set; }

		public ReactiveProperty<enumSTBorACK> STBorACK { get; set; }

		public ReactiveProperty<enumEnabledSelection> THLSettingEnabled { get; set; }

		public ReactiveProperty<decimal?> THLValue { get; set; }

		public ReactiveProperty<enumEnabledSelection> DustDetection { get; set; }

		public ReactiveProperty<enumSTBLength> STBLength { get; set; }

		/// <summary>
		/// ViewModel_Zalnolio fills this list and UpdateComboBoxItemsDependLanguage refills it.
		/// Only the automatic entry takes its text from application resources; the timed entries
		/// are fixed text.
		/// </summary>
		public System.Collections.Generic.Dictionary<enumSTBLength, string> STBLengthItemDictionary { get; } = new Dictionary<enumSTBLength, string>();

		public ReactiveProperty<enumInFilter> InputFilter { get; set; }

		public ReactiveProperty<enumCalibrationRange> CalibrationRange { get; set; }

		public ReactiveProperty<enumPresetRange> PresetRange { get; set; }

        /// <summary>
        /// Elsewhere this is indexed directly by parameter-set number. The stepping methods can
        /// produce numbers up to 19, so the array must reach index 19.
        /// </summary>
        public ReactiveProperty<ParameterSetModel[]> ParameterSets { get; set; }

		/// <summary>
		/// MeasurementOverview commands read this number at execution time to choose which set they
		/// change.
		/// </summary>
		public ReactiveProperty<int> EditParameterSetNo { get; set; }

		/// <summary>
		/// The set shown in the info pane. It equals the main or the sub number, depending on
		/// TabInfoParameterSet.
		/// </summary>
		public ReactiveProperty<int> InfoParameterSetNo { get; set; }

		public ReactiveProperty<string> EditParameterSetNoLabel { get; set; }

		public ReactiveProperty<string> InfoParameterSetNoLabel { get; set; }

		public ReactiveProperty<ParameterSetModel> EditParameterSet { get; set; }

		public ReactiveProperty<ParameterSetModel> CurMainParameterSet { get; set; }

		public ReactiveProperty<ParameterSetModel> CurSubParameterSet { get; set; }

		public ReactiveProperty<ParameterSetModel> InfoParameterSet { get; set; }

		public ReactiveProperty<string> MainParameterSetNoLabel { get; set; }

		public ReactiveProperty<string> SubParameterSetNoLabel { get; set; }

		public ReactiveProperty<string> MainParameterSetLabel { get; set; }

		public ReactiveProperty<string> SubParameterSetLabel { get; set; }

		/// <summary>
		/// 0 points the info pane at the main set and 1 at the sub set. The subscription in
		/// ViewModel_Zalnolio ignores any other value.
		/// </summary>
		public ReactiveProperty<int> TabInfoParameterSet { get; set; }

		public ReactiveProperty<int> LSMItemNo { get; set; }

		public ReactiveProperty<string> LSMItemID { get; set; }

		public ReactiveProperty<bool> NetIFisInstallled { get; set; }

		public ReactiveProperty<ParameterSetModel.enumMeasurementOverview?> SubMeasurementOverview { get; set; }

		public ReactiveProperty<string> SensorSerialNo { get; set; }

		public ReactiveProperty<string> NetIFSerialNo { get; set; }

		public ReactiveProperty<string> ControllerModelCode { get; set; }

		public ReactiveProperty<string> SensorModelCode { get; set; }

		public ReactiveProperty<string> NetIFModelCode { get; set; }

		public ReactiveProperty<decimal?> HighCal { get; set; }

		public ReactiveProperty<decimal?> LowCal { get; set; }

		public ReactiveProperty<bool> HighCalValid { get; set; }

		public ReactiveProperty<bool> LowCalValid { get; set; }

		public ReactiveProperty<enumPresetDirection> PresetDirection { get; set; }

		public ReactiveProperty<bool> PresetIsEnabled { get; set; }

		public ReactiveProperty<decimal> PresetValue { get; set; }

		public ReactiveProperty<classPresetSettings> PresetSettings { get; set; }

		public ReactiveProperty<bool> OffsetIsEnabled { get; set; }

		public ReactiveProperty<decimal> OffsetValue { get; set; }

		public ReactiveProperty<classOffsetSettings> OffsetSettings { get; set; }

		public ReactiveProperty<bool> PresetValueValid { get; set; }

		public ReactiveProperty<bool> OffsetValueValid { get; set; }

		public ReactiveProperty<bool> LightAmountMemoryEnabled { get; set; }

		public ReactiveProperty<string> DeviceEntryNo { get; set; }

		public ReactiveProperty<string> IPAddressText { get; set; }

		public ReactiveProperty<string> SubnetMaskText { get; set; }

		public ReactiveProperty<string> DefaultGatewayText { get; set; }

		public ReactiveProperty<bool> DeviceNameValid { get; set; }

		public ReactiveProperty<bool> IPAddressValid { get; set; }

		public ReactiveProperty<bool> SubnetMaskValid { get; set; }

		public ReactiveProperty<bool> DefaultGatewayValid { get; set; }

		public ReactiveProperty<bool> IFBoardSettingNG { get; set; }

		public ReactiveProperty<bool> IFBoardNameSettingNG { get; set; }

		public ReactiveProperty<bool> IPAddressSettingNG { get; set; }

		public ReactiveProperty<bool> SubnetMaskSettingNG { get; set; }

		public ReactiveProperty<bool> DefaultGatewaySettingNG { get; set; }

		public ReactiveProperty<bool> THLValueValid { get; set; }

		public ReactiveProperty<string> MeasurementSettingFileName { get; set; }

		public ReactiveProperty<bool> IsParametersetAutoAdjusted { get; set; }

		public System.Collections.Generic.Dictionary<enumNumberOfAveraging, string> NumberOfAveragingItemDictionaryFull { get; } = new Dictionary<enumNumberOfAveraging, string>();

		public System.Collections.Generic.Dictionary<enumNumberOfAveraging, string> NumberOfAveragingItemDictionaryUltraFine { get; } = new Dictionary<enumNumberOfAveraging, string>();

		public System.Collections.Generic.Dictionary<enumNumberOfAveraging, string> NumberOfAveragingItemDictionaryMovingAVG { get; } = new Dictionary<enumNumberOfAveraging, string>();

		public System.Collections.Generic.Dictionary<enumAnalogScale, string> AnalogScaleItemDictionary { get; } = new Dictionary<enumAnalogScale, string>();

		public System.Collections.Generic.Dictionary<enumMultilimitsNumberOfStages, string> MultilimitsNumberOfStagesItemDictionary { get; } = new Dictionary<enumMultilimitsNumberOfStages, string>();

		/// <summary>
		/// Each command resends the current value of its setting, even if nothing changed. Of these
		/// settings, VoltageWhenNoWork, ActionOnRunSignal, STBorACK, DustDetection, STBLength,
		/// InputFilter, CalibrationRange and PresetRange are also sent automatically on every
		/// change. THLSettingEnabled and THLValue are sent only through their commands.
		/// </summary>
		public ReactiveCommand VoltageWhenNoWork_Command { get; private set; }
		public ReactiveCommand ActionOnRunSignal_Command { get; private set; }
		public ReactiveCommand STBorACK_Command { get; private set; }
		public ReactiveCommand THLSettingEnabled_Command { get; private set; }
		public ReactiveCommand THLValue_Command { get; private set; }
		public ReactiveCommand DustDetection_Command { get; private set; }
		public ReactiveCommand STBLength_Command { get; private set; }
		public ReactiveCommand InputFilter_Command { get; private set; }
		public ReactiveCommand CalibrationRange_Command { get; private set; }
		public ReactiveCommand PresetRange_Command { get; private set; }
		/// <summary>
		/// Inc/Dec step the main set. CheckInc/CheckDec step the set shown in the info pane and
		/// derive the main from it. Main/Sub point the info pane at one of the pair.
		/// </summary>
		public ReactiveCommand ParameterSetInc_Command { get; private set; }
		public ReactiveCommand ParameterSetDec_Command { get; private set; }
		public ReactiveCommand ParameterSetCheckInc_Command { get; private set; }
		public ReactiveCommand ParameterSetCheckDec_Command { get; private set; }
		public ReactiveCommand ParameterSetMain_Command { get; private set; }
		public ReactiveCommand ParameterSetSub_Command { get; private set; }

		/// <summary>
		/// Each keeps Int32.MinValue until its command first runs. After that it holds the code the
		/// model returned for the last calibration send.
		/// </summary>
		public int HighCAL_ReturnCode = Int32.MinValue;
		public int LowCAL_ReturnCode = Int32.MinValue;

		public ReactiveCommand ClearCAL_Command { get; private set; }
		public ReactiveCommand HighCAL_Command { get; private set; }
		public ReactiveCommand LowCAL_Command { get; private set; }

		public ReactiveProperty<int> SelectedParameterSetTabIndex { get; set; }

		/// <summary>
		/// These await the model's send, so an exception thrown by the send reaches the code that
		/// awaits these methods.
		/// </summary>
		public async Task PresetOff_Command_Execute()
		{
			await this.TheLSMModel.Send_PresetOff();
		}

		public async Task PresetOn_Command_Execute()
		{
			await this.TheLSMModel.Send_PresetOn();
		}

		public async Task OffsetOff_Command_Execute()
		{
			await this.TheLSMModel.Send_OffsetOff();
		}

		public async Task OffsetOn_Command_Execute()
		{
			await this.TheLSMModel.Send_OffsetOn();
		}

		public async Task LighAmountAuto_Command_Execute()
		{
			await this.TheLSMModel.Send_LightAmountAuto();
		}

		/// <summary>
		/// The returned status goes into LightAmountMemoryStatus, which is synchronized back into
		/// the model's property of the same name. That property is created in ViewModel_Zalnolio,
		/// so calling this earlier would dereference null.
		/// </summary>
		public async Task LightAmountMemoryEnabled_Command_Execute()
		{
			this.LightAmountMemoryStatus.Value = await this.TheLSMModel.Send_LightAmountMemoryEnabled();
		}

		public ReactiveProperty<int> LightAmountMemoryStatus { get; set; }



        public ReactiveCommand ControllerName_Command { get; private set; }
		public ReactiveCommand IPAddress_Command { get; private set; }
		public ReactiveCommand SubnetMask_Command { get; private set; }
		public ReactiveCommand DefaultGateway_Command { get; private set; }
		public ReactiveCommand LEDBlinkingOn_Command { get; private set; }
		public ReactiveCommand LEDBlinkingOff_Command { get; private set; }

		/// <summary>
		/// All four texts come from application resources, so language changes rebuild this list.
		/// </summary>
		public System.Collections.Generic.Dictionary<enumSampleCalc, string> SampleCalcItemDictionary { get; } = new Dictionary<enumSampleCalc, string>();


		/// <summary>
		/// Second setup step, called by the constructor after ViewModel_Galdetix, whose numbers,
		/// addresses and chart inputs it derives from. It fills the choice lists, reads common
		/// settings unless rebooting, binds properties, wires auto-send subscriptions and commands,
		/// and sets up the computed chart and optical-position values. It uses Add on get-only
		/// dictionaries, and Dictionary.Add throws on a duplicate key, so a second call on one
		/// instance would fail.
		/// </summary>
		public void ViewModel_Zalnolio(ComLib.LSMclass LSMobj, System.Windows.FrameworkElement View, ComLib.LSMModel TheLSMModel)
		{
			#region リソースを使用
			// FindResource throws when a key is missing, so every resource key used here must
			// exist in the application resources.
			this.STBLengthItemDictionary.Add(enumSTBLength._AUTO, (string)Application.Current.FindResource("CRDKS_MR"));
			this.STBLengthItemDictionary.Add(enumSTBLength._0c1ms, "0.1ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._0c3ms, "0.3ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._2ms, "2.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._5ms, "5.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._10ms, "10.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._20ms, "20.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._50ms, "50.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._100ms, "100.0ms");
			#endregion


			// アイテム値を設定
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N1, "1");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N2, "2");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N4, "4");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N8, "8");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N16, "16");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N32, "32");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N64, "64");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N128, "128");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N256, "256");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N512, "512");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N1024, "1024*");
			this.NumberOfAveragingItemDictionaryFull.Add(enumNumberOfAveraging.N2048, "2048");

			// Ultra-fine mode offers only counts from 16 up.
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N16, "16");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N32, "32");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N64, "64");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N128, "128");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N256, "256");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N512, "512");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N1024, "1024*");
			this.NumberOfAveragingItemDictionaryUltraFine.Add(enumNumberOfAveraging.N2048, "2048");

			// Moving averaging offers only counts from 32 up. When both moving averaging and
			// ultra-fine apply, this list is the one chosen.
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N32, "32");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N64, "64");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N128, "128");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N256, "256");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N512, "512");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N1024, "1024*");
			this.NumberOfAveragingItemDictionaryMovingAVG.Add(enumNumberOfAveraging.N2048, "2048");

			// The view starts with a copy of the full list until the AveragingMethod or UltraFine
			// subscriptions in the constructor select another. Because it is a copy, later
			// replacements never alter the source list.
			this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryFull);

			// The analog-scale and multi-limit stage texts are fixed, not language dependent, so
			// UpdateComboBoxItemsDependLanguage leaves them alone.
			this.AnalogScaleItemDictionary.Add(enumAnalogScale.x1, "1*");
			this.AnalogScaleItemDictionary.Add(enumAnalogScale.x10, "2");
			this.AnalogScaleItemDictionary.Add(enumAnalogScale.x100, "3");
			this.AnalogScaleItemDictionary.Add(enumAnalogScale.x1000, "4");
			this.AnalogScaleItemDictionary.Add(enumAnalogScale.x10000, "5");

			this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N3, "3");
			this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N4, "4");
			this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N5, "5");
			this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N6, "6");
			this.MultilimitsNumberOfStagesItemDictionary.Add(enumMultilimitsNumberOfStages.N7, "7*");

			#region リソースを使用
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Average, (string)Application.Current.FindResource("CRDKS_SampleCalcAverageDefault"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Max, (string)Application.Current.FindResource("CRDKS_SampleCalcMaximum"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Min, (string)Application.Current.FindResource("CRDKS_SampleCalcMinimum"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Range, (string)Application.Current.FindResource("CRDKS_SampleCalcRange"));
			#endregion


			// Commander通信(LSM-450/B4)を使用する項目の初期化読込
			if (TheLSMModel.Rebooting == false)
			{
				// During a reboot these reads are skipped, and the bindings below start from the
				// values the model already holds.
				TheLSMModel.GetPropertiesCommon2();
				TheLSMModel.GetPreset();
				TheLSMModel.GetOffset();
				TheLSMModel.GetLightAmountMemoryEnabled();
			}

			// Two-way sync: the view's edits write into the model property, and the model's
			// changes update this property.
			this.VoltageWhenNoWork = TheLSMModel.ToReactivePropertyAsSynchronized<ComLib.LSMModel, int>(x => x.VoltageWhenNoWork);
			// Zip with Skip(1) pairs each emitted value with the one before it; emitted values 0,
			// 5, 10 give the pairs (0,5) and (5,10). Only pairs with differing values send. A
			// change made on the model side also arrives here and is sent back to the device.
			this.VoltageWhenNoWork.Zip(this.VoltageWhenNoWork.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
								  .Subscribe(t =>
								   {
									   if (t.OldValue != t.NewValue)
									   {
										   TheLSMModel.Send_VoltageWhenNoWork();
									   }
								   });

			// Uses the same old/new pairing and send-on-change rule as VoltageWhenNoWork.
			this.ActionOnRunSignal = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ActionOnRunSignal);
			this.ActionOnRunSignal.Zip(this.ActionOnRunSignal.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
								  .Subscribe(t =>
								  {
									  if (t.OldValue != t.NewValue)
									  {
										  TheLSMModel.Send_ActionOnRunSignal();
									  }
								  });

			this.STBorACK = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.STBorACK);
			this.STBorACK.Zip(this.STBorACK.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
						  .Subscribe(t =>
						  {
							  if (t.OldValue != t.NewValue)
							  {
								  TheLSMModel.Send_STBorACK();
							  }
						  });

			// THLSettingEnabled has no change subscription. It reaches the device only through
			// THLSettingEnabled_Command.
			this.THLSettingEnabled = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.THLSettingEnabled);
			// Uses DistinctUntilChanged mode, so equal consecutive values are not raised. It is
			// sent only through THLValue_Command.
			this.THLValue = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.THLValue, ReactivePropertyMode.DistinctUntilChanged);
			this.DustDetection = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DustDetection);
			this.DustDetection.Zip(this.DustDetection.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
							  .Subscribe(t =>
							  {
								  if (t.OldValue != t.NewValue)
								  {
									  TheLSMModel.Send_DustDetection();
								  }
							  });

			this.STBLength = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.STBLength);
			this.STBLength.Zip(this.STBLength.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
						  .Subscribe(t =>
						  {
							  if (t.OldValue != t.NewValue)
							  {
								  TheLSMModel.Send_STBLength();
							  }
						  });

			this.InputFilter = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.InputFilter);
			this.InputFilter.Zip(this.InputFilter.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
							.Subscribe(t =>
							{
								if (t.OldValue != t.NewValue)
								{
									TheLSMModel.Send_InputFilter();
								}
							});

			this.CalibrationRange = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.CalibrationRange);
			this.CalibrationRange.Zip(this.CalibrationRange.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
								 .Subscribe(t =>
								 {
									 if (t.OldValue != t.NewValue)
									 {
										 TheLSMModel.Send_CalibrationRange();

										 // 「センサ毎」かつ「全体」の場合は「全体」→「現在のパラメータセット」に変更する
										 if (this.CalibrationRange.Value == enumCalibrationRange.CurrentParametersetPair && this.PresetRange.Value == enumPresetRange.AllParameterset)
										 {
											 // This assignment triggers PresetRange's own change
											 // subscription, which sends it. That subscription
											 // then sees CurrentParameterset rather than
											 // AllParameterset, so it does not change
											 // CalibrationRange back, and the two rules never
											 // loop.
											 this.PresetRange.Value = enumPresetRange.CurrentParameterset;
										 }
									 }
								 });

			this.PresetRange = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetRange);
			this.PresetRange.Zip(this.PresetRange.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
							.Subscribe(t =>
							{
								if (t.OldValue != t.NewValue)
								{
									TheLSMModel.Send_PresetRange();

									// 「全体」かつ「センサ毎」の場合は「センサ毎」→「センサ共通」に変更する
									if (this.PresetRange.Value == enumPresetRange.AllParameterset && this.CalibrationRange.Value == enumCalibrationRange.CurrentParametersetPair)
									{
										// Mirror of the CalibrationRange rule. The forced value
										// triggers CalibrationRange's subscription, which sends
										// it, and that subscription's check then fails because the
										// value is no longer CurrentParametersetPair.
										this.CalibrationRange.Value = enumCalibrationRange.AllParametersetPair;
									}
								}
							});

			// Holds the same array reference as the model. The stepping methods read labels and
			// overviews through TheLSMModel.ParameterSets directly.
			this.ParameterSets = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ParameterSets);

			this.EditParameterSetNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.EditParameterSetNo);
			this.EditParameterSetNoLabel = new ReactiveProperty<string>();
			// Read-only text form of the edit number; for example, 3 gives "3". It follows every
			// change of EditParameterSetNo.
			this.EditParameterSetNoLabel = this.EditParameterSetNo.Select(x => x.ToString()).ToReactiveProperty();
			this.EditParameterSet = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.EditParameterSet);

			this.InfoParameterSetNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.InfoParameterSetNo);
			this.InfoParameterSetNoLabel = new ReactiveProperty<string>();
			this.InfoParameterSetNoLabel = this.InfoParameterSetNo.Select(x => x.ToString()).ToReactiveProperty();
			this.InfoParameterSet = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.InfoParameterSet);

			// 主パラメータセット番号とラベルの表示データ
			this.MainParameterSetNoLabel = new ReactiveProperty<string>();
			// Produces text such as "No. 3". MainParameterSetNo must already be bound by
			// ViewModel_Galdetix, otherwise this dereferences null.
			this.MainParameterSetNoLabel = this.MainParameterSetNo.Select(x => $"No. {x.ToString()}").ToReactiveProperty();
			// 副パラメータセット番号とラベルの表示データ
			this.SubParameterSetNoLabel = new ReactiveProperty<string>();
			// Null when there is no sub set (not two-item mode), so the view shows nothing instead
			// of a number.
			this.SubParameterSetNoLabel = this.SubParameterSetNo.Select(x => (x != null) ? $"No. {x.ToString()}" : null).ToReactiveProperty();
			// 主パラメータセットのラベルの表示データ
			this.MainParameterSetLabel = new ReactiveProperty<string>();
			// Looks up the label only when the main number changes. Editing a set's label text
			// does not update this until the number changes again or UpdateParameterSetInfo
			// assigns it directly.
			this.MainParameterSetLabel = this.MainParameterSetNo.Select(x => TheLSMModel.ParameterSets[x].ParameterSetLabel).ToReactiveProperty();
			// 副パラメータセットのラベルの表示データ
			this.SubParameterSetLabel = new ReactiveProperty<string>();
			// Empty text, not null, when there is no sub set.
			this.SubParameterSetLabel = this.SubParameterSetNo.Select(x => (x != null ? TheLSMModel.ParameterSets[x.Value].ParameterSetLabel : "")).ToReactiveProperty();

			this.TabInfoParameterSet = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.TabInfoParameterSet);
			// Keeps the info pane on the selected tab. Tab 1 calls ParameterSetSub, which needs a
			// sub number, so tab 1 is meaningful only in two-item mode. The Check methods set this
			// tab before the main number, so this handler briefly sees the old numbers.
			this.TabInfoParameterSet.Subscribe(x =>
			{
				if (x == 0)
				{
					this.ParameterSetMain();
				}
				else if (x == 1)
				{
					this.ParameterSetSub();
				}
			});

			this.LSMItemNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LSMItemNo);
			this.LSMItemID = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LSMItemID);
			this.NetIFisInstallled = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NetIFisInstallled);
			this.SubMeasurementOverview = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SubMeasurementOverview);
			this.SensorSerialNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SensorSerialNo);
			this.NetIFSerialNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NetIFSerialNo);
			this.ControllerModelCode = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ControllerModelCode);
			this.SensorModelCode = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SensorModelCode);
			this.NetIFModelCode = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NetIFModelCode);

			// Sends each new distinct label to the device. The model reads the label itself, so
			// the emitted value is not passed on.
			this.LSMLabel.DistinctUntilChanged().Subscribe(_ =>
			{
				// LSMラベル名称設定を送信
				TheLSMModel.Send_LSMLabelName();
			});

			this.HighCal = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.HighCal);
			this.LowCal = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LowCal);
			this.HighCalValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.HighCalValid);
			this.LowCalValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LowCalValid);

			this.PresetDirection = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetDirection);
			this.PresetIsEnabled = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetIsEnabled);
			this.PresetValue = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetValue);
			this.PresetSettings = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetSettings);

			this.OffsetIsEnabled = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OffsetIsEnabled);
			this.OffsetValue = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OffsetValue);
			this.OffsetSettings = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OffsetSettings);

			this.PresetValueValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.PresetValueValid);
			this.OffsetValueValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OffsetValueValid);

			this.LightAmountMemoryEnabled = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LightAmountMemoryEnabled);

			this.DeviceEntryNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DeviceEntryNo);

			// Text forms of the addresses bound in ViewModel_Galdetix; a null address shows as an
			// empty string. These are one-way: writing to the text does not change IPAddress,
			// SubnetMask or DefaultGateway.
			this.IPAddressText = new ReactiveProperty<string>();
			this.IPAddressText = this.IPAddress.Select(x => (x != null) ? x.ToString() : "").ToReactiveProperty();
			this.SubnetMaskText = new ReactiveProperty<string>();
			this.SubnetMaskText = this.SubnetMask.Select(x => (x != null) ? x.ToString() : "").ToReactiveProperty();
			this.DefaultGatewayText = new ReactiveProperty<string>();
			this.DefaultGatewayText = this.DefaultGateway.Select(x => (x != null) ? x.ToString() : "").ToReactiveProperty();
			this.DeviceNameValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DeviceNameValid);
			this.IPAddressValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IPAddressValid);
			this.SubnetMaskValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SubnetMaskValid);
			this.DefaultGatewayValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DefaultGatewayValid);

			this.IFBoardSettingNG = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IFBoardSettingNG);
			this.IFBoardNameSettingNG = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IFBoardNameSettingNG);
			this.IPAddressSettingNG = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IPAddressSettingNG);
			this.SubnetMaskSettingNG = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SubnetMaskSettingNG);
			this.DefaultGatewaySettingNG = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DefaultGatewaySettingNG);
			this.THLValueValid = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.THLValueValid);

			this.MeasurementSettingFileName = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.MeasurementSettingFileName);
			this.IsParametersetAutoAdjusted = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IsParametersetAutoAdjusted);


			// Explicit resend commands. Unlike the Zip subscriptions, they send whether or not the
			// value has changed.
			this.VoltageWhenNoWork_Command = new ReactiveCommand();
			this.VoltageWhenNoWork_Command.Subscribe(() =>
			{
				TheLSMModel.Send_VoltageWhenNoWork();
			});

			this.ActionOnRunSignal_Command = new ReactiveCommand();
			this.ActionOnRunSignal_Command.Subscribe(() =>
			{
				TheLSMModel.Send_ActionOnRunSignal();
			});

			this.STBorACK_Command = new ReactiveCommand();
			this.STBorACK_Command.Subscribe(() =>
			{
				TheLSMModel.Send_STBorACK();
			});

			this.THLSettingEnabled_Command = new ReactiveCommand();
			this.THLSettingEnabled_Command.Subscribe(() =>
			{
				TheLSMModel.Send_THLSettingEnabled();
			});

			this.THLValue_Command = new ReactiveCommand();
			this.THLValue_Command.Subscribe(() =>
			{
				TheLSMModel.Send_THLValue();
			});

			this.DustDetection_Command = new ReactiveCommand();
			this.DustDetection_Command.Subscribe(() =>
			{
				TheLSMModel.Send_DustDetection();
			});

			this.STBLength_Command = new ReactiveCommand();
			this.STBLength_Command.Subscribe(() =>
			{
				TheLSMModel.Send_STBLength();
			});

			this.InputFilter_Command = new ReactiveCommand();
			this.InputFilter_Command.Subscribe(() =>
			{
				TheLSMModel.Send_InputFilter();
			});

			// Sends the range and then applies the same interlock with PresetRange as the change
			// subscription. The forced PresetRange is sent explicitly here as well.
			this.CalibrationRange_Command = new ReactiveCommand();
			this.CalibrationRange_Command.Subscribe(() =>
			{
				TheLSMModel.Send_CalibrationRange();

				// 「センサ毎」かつ「全体」の場合は「全体」→「現在のパラメータセット」に変更する
				if (this.CalibrationRange.Value == enumCalibrationRange.CurrentParametersetPair && this.PresetRange.Value == enumPresetRange.AllParameterset)
				{
					this.PresetRange.Value = enumPresetRange.CurrentParameterset;
					TheLSMModel.Send_PresetRange();
				}
			});

			// Sends the range and, when the interlock forces CalibrationRange to
			// AllParametersetPair, sends that too.
			this.PresetRange_Command = new ReactiveCommand();
			this.PresetRange_Command.Subscribe(() =>
			{
				TheLSMModel.Send_PresetRange();

				// 「全体」かつ「センサ毎」の場合は「センサ毎」→「センサ共通」に変更する
				if (this.PresetRange.Value == enumPresetRange.AllParameterset && this.CalibrationRange.Value == enumCalibrationRange.CurrentParametersetPair)
				{
					this.CalibrationRange.Value = enumCalibrationRange.AllParametersetPair;
					TheLSMModel.Send_CalibrationRange();
				}
			});

			// Refuses to step the main set while the measurement model holds lines. It shows a
			// notice with only an OK caption and returns without calling ParameterSetInc. The
			// Check, Main and Sub commands below have no such guard.
			this.ParameterSetInc_Command = new ReactiveCommand();
			this.ParameterSetInc_Command.Subscribe(() =>
			{
				// パラメータセットが未計測かどうか
				if (TheLSMMeasurementModel.ListLines.Count > 0)
				{
					// 上書きの確認を行う
					string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
					string msg = (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage1") + "\n" + (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage2");
					string okButtonCaption = (string)Application.Current.FindResource("CRDKS_OK");
					string cancelButtonCaption = "";
					// The empty cancel caption leaves a single button. The result of ShowDialog is
					// not read, because the only outcome is to stop.
					LSMPAK.View.MessageDlgNoneIcon dialog = new LSMPAK.View.MessageDlgNoneIcon(title, msg, okButtonCaption, cancelButtonCaption, false);
					MainWindow owner = Application.Current.MainWindow as MainWindow;
					dialog.Owner = owner;

					dialog.ShowDialog();

					return;
				}

				// Reached only when no measurement lines exist, which means the set has not been
				// measured.
				this.ParameterSetInc();
			});
			this.ParameterSetInc_Command.CanExecute();

			this.ParameterSetDec_Command = new ReactiveCommand();
			this.ParameterSetDec_Command.Subscribe(() =>
			{
				// パラメータセットが未計測かどうか
				if (TheLSMMeasurementModel.ListLines.Count > 0)
				{
					// 上書きの確認を行う
					string title = (string)Application.Current.FindResource("CRDKS_Confirmation");
					string msg = (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage1") + "\n" + (string)Application.Current.FindResource("CRDKS_MeasDataExistMessage2");
					string okButtonCaption = (string)Application.Current.FindResource("CRDKS_OK");
					string cancelButtonCaption = "";
					LSMPAK.View.MessageDlgNoneIcon dialog = new LSMPAK.View.MessageDlgNoneIcon(title, msg, okButtonCaption, cancelButtonCaption, false);
					MainWindow owner = Application.Current.MainWindow as MainWindow;
					dialog.Owner = owner;

					dialog.ShowDialog();

					return;
				}

				this.ParameterSetDec();

			});
			this.ParameterSetDec_Command.CanExecute();

			// The info-pane stepping commands call straight through, with no check for existing
			// measurement lines.
			this.ParameterSetCheckInc_Command = new ReactiveCommand();
			this.ParameterSetCheckInc_Command.Subscribe(() =>
			{
				this.ParameterSetCheckInc();

			});
			this.ParameterSetCheckInc_Command.CanExecute();

			this.ParameterSetCheckDec_Command = new ReactiveCommand();
			this.ParameterSetCheckDec_Command.Subscribe(() =>
			{
				this.ParameterSetCheckDec();

			});
			this.ParameterSetCheckDec_Command.CanExecute();

			this.ParameterSetMain_Command = new ReactiveCommand();
			this.ParameterSetMain_Command.Subscribe(() =>
			{
				this.ParameterSetMain();

			});
			this.ParameterSetMain_Command.CanExecute();

			this.ParameterSetSub_Command = new ReactiveCommand();
			this.ParameterSetSub_Command.Subscribe(() =>
			{
				this.ParameterSetSub();

			});
			this.ParameterSetSub_Command.CanExecute();

			this.ClearCAL_Command = new ReactiveCommand();
			this.ClearCAL_Command.Subscribe(() =>
			{
				TheLSMModel.Send_ClearCAL();
			});

			// The model's return codes are stored on public fields for the caller to inspect after
			// executing the command.
			this.HighCAL_Command = new ReactiveCommand();
			this.HighCAL_Command.Subscribe(() =>
			{
				this.HighCAL_ReturnCode = TheLSMModel.Send_HighCAL();
			});

			this.LowCAL_Command = new ReactiveCommand();
			this.LowCAL_Command.Subscribe(() =>
			{
				this.LowCAL_ReturnCode = TheLSMModel.Send_LowCAL();
			});

			// These reread the calibration or the preset/offset info of the current parameter set
			// from the device. The stepping methods make the same two calls after every selection
			// change.
			this.CurrentParametersetCalib_Command = new ReactiveCommand();
			this.CurrentParametersetCalib_Command.Subscribe(() =>
			{
				TheLSMModel.Get_CurrentPSCalibrationInfo();
			});

			this.CurrentParametersetPresetOffset_Command = new ReactiveCommand();
			this.CurrentParametersetPresetOffset_Command.Subscribe(() =>
			{
				TheLSMModel.Get_CurrentPSPresetOffsetInfo();
			});


			// Created here, after the commands above, so LightAmountMemoryEnabled_Command_Execute
			// cannot be used before this method has run.
			this.LightAmountMemoryStatus = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LightAmountMemoryStatus);

			// Each network command sends the model's current value for its item. The text
			// properties above do not write into the model, so they are not what gets sent.
			this.ControllerName_Command = new ReactiveCommand();
			this.ControllerName_Command.Subscribe(() =>
			{
				TheLSMModel.Send_ControllerName();
			});

			this.IPAddress_Command = new ReactiveCommand();
			this.IPAddress_Command.Subscribe(() =>
			{
				TheLSMModel.Send_IPAddress();
			});

			this.SubnetMask_Command = new ReactiveCommand();
			this.SubnetMask_Command.Subscribe(() =>
			{
				TheLSMModel.Send_SubnetMask();
			});

			this.DefaultGateway_Command = new ReactiveCommand();
			this.DefaultGateway_Command.Subscribe(() =>
			{
				TheLSMModel.Send_DefaultGateway();
			});

			this.LEDBlinkingOn_Command = new ReactiveCommand();
			this.LEDBlinkingOn_Command.Subscribe(() =>
			{
				TheLSMModel.Send_LEDBlinkingOn();
			});

			this.LEDBlinkingOff_Command = new ReactiveCommand();
			this.LEDBlinkingOff_Command.Subscribe(() =>
			{
				TheLSMModel.Send_LEDBlinkingOff();
			});

			// ParallelChart
			this.UpDownChart_EdgesRate = new ReactiveProperty<uint[]>();
			// Outputs of the chart computation below. These are plain properties, not synchronized
			// with the model.
			this.UpDownChart_EdgesHeight = new ReactiveProperty<uint[]>();
			this.UpDownChart_WorkCenterRate = new ReactiveProperty<uint>();
			// Recomputed only when the work center value is pushed; a change to the edges or
			// limits alone does not redraw. It also runs once on subscription with the chart
			// values bound in ViewModel_Galdetix, which therefore has to run first.
			this.UpDownChart_WorkCenter.Subscribe(x =>
			{
				// With up to 8 edges, every edge is converted. With more, only the first four
				// edges, which form two pairs, are converted.
				if (this.UpDownChart_NumberOfEdges.Value <= 8)
				{
					// 上下限までの割合を算出
					uint[] rates = new uint[this.UpDownChart_NumberOfEdges.Value + 1];
					// rates has one slot per edge plus an unused slot 0, because edges are
					// numbered from 1. heights has one slot per edge pair, so with an odd count
					// the last edge gets a rate but no height.
					uint[] heights = new uint[this.UpDownChart_NumberOfEdges.Value / 2];

					double work;
					uint maxunit;

					// Each rate inverts the edge's position between the limits and doubles it to
					// 0..200. With limits 0..1000 and an edge at 250, work is 0.25 and the rate is
					// (100 - 25) * 2 = 150. An edge at the upper limit gives 0, and one at the
					// lower limit gives 200.
					for (int i = 1; i <= this.UpDownChart_NumberOfEdges.Value; i++)
					{
						// Unsigned subtraction: the fraction lies in 0..1 only for edges between
						// LowerLimit and UpperLimit, with UpperLimit above LowerLimit.
						uint unit = this.UpDownChart_Edges.Value[i] - this.UpDownChart_LowerLimit.Value;
						maxunit = this.UpDownChart_UpperLimit.Value - this.UpDownChart_LowerLimit.Value;
						work = (double)unit / maxunit;

						// The uint cast truncates, so a work of 0.257 gives 25 and a rate of 150.
						rates[i] = (100u - (uint)(work * 100)) * 2u;
					}

					this.UpDownChart_EdgesRate.Value = rates;

					// 高さを算出
					int s;

					// Pairs edges (1,2), (3,4) and so on: for pair i, s is 2i+1, and the height is
					// rates[s+1] - rates[s]. With edges at 750 and 250 in 0..1000, the rates are
					// 50 and 150 and the height is 100. The subtraction is unsigned, so the second
					// rate of a pair must not be below the first.
					for (int i = 0; i < (this.UpDownChart_NumberOfEdges.Value / 2); i++)
					{
						s = 2 * (i + 1) - 1;

						heights[i] = rates[s + 1] - rates[s];
					}

					this.UpDownChart_EdgesHeight.Value = heights;


					// Work

					{
						// The work center is neither inverted nor doubled; a center of 500 within
						// 0..1000 gives 50.
						uint unit = this.UpDownChart_WorkCenter.Value - this.UpDownChart_LowerLimit.Value;
						maxunit = this.UpDownChart_UpperLimit.Value - this.UpDownChart_LowerLimit.Value;
						work = (double)unit / maxunit;

						this.UpDownChart_WorkCenterRate.Value = (uint)(work * 100);
					}
				}
				else
				{
					// 上下限までの割合を算出
					uint[] rates = new uint[5];
					uint[] heights = new uint[2];

					double work;
					uint maxunit;

					// Fixed sizes when there are more than 8 edges: five rate slots with slot 0
					// unused, and two heights. Only Edges[1] to Edges[4] are read, and later edges
					// are ignored.
					for (int i = 1; i <= 4; i++)
					{
						uint unit = this.UpDownChart_Edges.Value[i] - this.UpDownChart_LowerLimit.Value;
						maxunit = this.UpDownChart_UpperLimit.Value - this.UpDownChart_LowerLimit.Value;
						work = (double)unit / maxunit;

						rates[i] = (100u - (uint)(work * 100)) * 2u;
					}

					this.UpDownChart_EdgesRate.Value = rates;

					// 高さを算出
					int s;

					for (int i = 0; i < heights.Length; i++)
					{
						s = 2 * (i + 1) - 1;

						heights[i] = rates[s + 1] - rates[s];
					}

					this.UpDownChart_EdgesHeight.Value = heights;

					// Work

					{
						uint unit = this.UpDownChart_WorkCenter.Value - this.UpDownChart_LowerLimit.Value;
						maxunit = this.UpDownChart_UpperLimit.Value - this.UpDownChart_LowerLimit.Value;
						work = (double)unit / maxunit;

						this.UpDownChart_WorkCenterRate.Value = (uint)(work * 100);
					}
				}
			});

			// Raw optical position values from the model. The rates and blur text below are
			// computed here and are not synchronized back.
			this.OptPosCurrent = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OptPosCurrent);
			this.OptPosMax = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OptPosMax);
			this.OptPosRange = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.OptPosRange);
			this.OptPosBlurEffectRadius = new ReactiveProperty<string>();
			this.OptPosCurrentRate = new ReactiveProperty<int>();
			// The current position becomes a truncated percentage of OptPosRange, and the blur
			// radius text is its complement. For example, 30 in a range of 120 gives 25 and "75".
			// Both are recomputed only when the current position changes, not when the range
			// changes.
			this.OptPosCurrent.Subscribe(_ =>
			{
				double work;
				int unit = this.OptPosCurrent.Value;
				int maxunit = 0;

				maxunit = this.OptPosRange.Value;
				work = (double)unit / maxunit;

				this.OptPosCurrentRate.Value = (int)(work * 100);

				this.OptPosBlurEffectRadius.Value = (100 - this.OptPosCurrentRate.Value).ToString();

			});

			this.OptPosMaxRate = new ReactiveProperty<int>();
			// The peak position is clamped to the range before the percentage is taken, so the max
			// rate never exceeds 100. A max of 150 in a range of 120 counts as 120 and gives 100.
			this.OptPosMax.Subscribe(_ =>
			{
				double work;
				int unit = 0;
				int maxunit;

				unit = this.OptPosMax.Value;
				// Only the maximum is clamped; the current-position rate above is not.
				if (unit > this.OptPosRange.Value)
				{
					unit = this.OptPosRange.Value;
				}
				maxunit = this.OptPosRange.Value;
				work = (double)unit / maxunit;

				this.OptPosMaxRate.Value = (int)(work * 100);

			});

			// Reset_OptPosMax resets the peak on the model side. OptPosMaxRate follows through the
			// OptPosMax subscription when the model raises the change.
			this.OptPosReset_Command = new ReactiveCommand();
			this.OptPosReset_Command.Subscribe(() =>
			{
				TheLSMModel.Reset_OptPosMax();
			});

			this.ClearAutoAdjustStatus_Command = new ReactiveCommand();
			this.ClearAutoAdjustStatus_Command.Subscribe(() =>
			{
				TheLSMModel.ClearAutoAdjustStatus();
			});

			// The int given at execution time goes to CopyParameterset unchanged.
			this.CopyParameterset_Command = new ReactiveCommand<int>();
			this.CopyParameterset_Command.Subscribe(x =>
			{
				TheLSMModel.CopyParameterset(x);
			});


			// Rebooting also gates the initial device reads in the constructor and in this method.
			this.QueryResetLSM = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.QueryResetLSM);
			this.QueryReboot = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.QueryReboot);
			this.Rebooting = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.Rebooting);
			// Visible while not rebooting and Hidden while rebooting. In WPF, Hidden keeps the
			// element's layout space.
			this.Rebooting_Visibility = this.Rebooting.Select(x => (x == false) ? Visibility.Visible : Visibility.Hidden).ToReactiveProperty();

			this.DecimalDigitLSM = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DecimalDigitLSM);
			this.ParametersetMAINorSUB = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ParametersetMAINorSUB);

			this.LSMLabelEdited = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LSMLabelEdited);
			this.IsSelectedCalcTarget = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IsSelectedCalcTarget);


			// 言語変更後、コンボボックスの項目を、言語依存で更新
			this.UpdateComboBoxItemsDependLanguage_Command = new ReactiveCommand();
			// Rebuilds only the lists that hold resource texts. The view must call this after the
			// application's resources have switched language.
			this.UpdateComboBoxItemsDependLanguage_Command.Subscribe(() =>
			{
				this.UpdateComboBoxItemsDependLanguage();
			});

			this.SelectedParameterSetTabIndex = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SelectedParameterSetTabIndex);
		}

		/// <summary>
		/// Pairs sets whose numbers differ by 5 within each block of ten: 3 gives 8, 8 gives 3, 12
		/// gives 17 and 17 gives 12. Applying it twice returns the original number.
		/// </summary>
		private int GetSubParemeterSetNo(int MainNo)
		{
			int thisSubNo = (MainNo % 10 < 5) ? MainNo + 5 : MainNo - 5;

			return thisSubNo;
		}

		/// <summary>
		/// Moves the main set one step up and re-derives everything that depends on it. In two-item
		/// mode, mains are 0-4 and 10-14 and their subs are 5-9 and 15-19, so 4 jumps to 10 and 14
		/// stays. Otherwise every number 0-19 is a main set, with 19 as the top.
		/// </summary>
		public void ParameterSetInc()
		{
			int curMainNo = this.MainParameterSetNo.Value;

			if (this.TwoItems.Value)
			{
				if (curMainNo >= 0 && curMainNo < 4)
				{
					//  1 => 2
					//  2 => 3
					//  3 => 4
					curMainNo++;
				}
				else if (curMainNo == 4)
				{
					//  4 => 10
					curMainNo = 10;
				}
				else if (curMainNo >= 10 && curMainNo < 14)
				{
					// Steps 10 to 11 up through 13 to 14. 14 is the top of the second block and
					// does not move.
					curMainNo++;
				}
			}
			else
			{
				if (curMainNo >= 0 && curMainNo < 19)
				{
					curMainNo++;
				}
			}

			// Setting the main number also updates the main labels derived in ViewModel_Zalnolio.
			this.MainParameterSetNo.Value = curMainNo;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);
			}
			else
			{
				this.SubParameterSetNo.Value = null;
			}

			// Keeps the info pane on the same tab: tab 0 follows the main set and tab 1 the sub
			// set. With no sub set, tab 1 leaves the old info number in place.
			switch (this.TabInfoParameterSet.Value)
			{
				case (0):
					this.InfoParameterSetNo.Value = this.MainParameterSetNo.Value;
					break;
				case (1):
					if (this.SubParameterSetNo.Value != null)
					{
						this.InfoParameterSetNo.Value = this.SubParameterSetNo.Value.Value;
					}
					break;
			}


			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			// When there is no sub set, the sub overview keeps its previous value.
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}

			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			// The selection is sent only after all local numbers are settled. Then the calculation
			// target resets to MAIN, and the calibration and preset/offset info is reloaded for
			// the newly selected set.
			TheLSMModel.Send_SelectParameterSet();

			// [計算対象]
			TheLSMModel.ParametersetMAINorSUB = LSMModel.enumParametersetMAINorSUB.MAIN;
			TheLSMModel.Get_CurrentPSCalibrationInfo();
			TheLSMModel.Get_CurrentPSPresetOffsetInfo();
		}

		/// <summary>
		/// Mirror of ParameterSetInc. In two-item mode 10 drops to 4, and in both modes 0 is the
		/// floor and does not move.
		/// </summary>
		public void ParameterSetDec()
		{
			int curMainNo = this.MainParameterSetNo.Value;

			if (this.TwoItems.Value)
			{
				if (curMainNo > 0 && curMainNo <= 4)
				{
					//  2 => 1
					//  3 => 2
					//  4 => 3
					curMainNo--;
				}
				else if (curMainNo == 10)
				{
					// 10 => 4
					curMainNo = 4;
				}
				else if (curMainNo > 10 && curMainNo <= 14)
				{
					// Steps 14 to 13 down through 11 to 10; 10 itself is handled above by jumping
					// to 4.
					curMainNo--;
				}
			}
			else
			{
				if (curMainNo > 0 && curMainNo <= 19)
				{
					curMainNo--;
				}
			}

			this.MainParameterSetNo.Value = curMainNo;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);
			}
			else
			{
				this.SubParameterSetNo.Value = null;
			}

			switch (this.TabInfoParameterSet.Value)
			{
				case (0):
					this.InfoParameterSetNo.Value = this.MainParameterSetNo.Value;
					break;
				case (1):
					if (this.SubParameterSetNo.Value != null)
					{
						this.InfoParameterSetNo.Value = this.SubParameterSetNo.Value.Value;
					}
					break;
			}


			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}

			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			TheLSMModel.Send_SelectParameterSet();

			// [計算対象]
			TheLSMModel.ParametersetMAINorSUB = LSMModel.enumParametersetMAINorSUB.MAIN;
			TheLSMModel.Get_CurrentPSCalibrationInfo();
			TheLSMModel.Get_CurrentPSPresetOffsetInfo();
		}

		/// <summary>
		/// Steps the number shown in the info pane rather than the main set, then picks the main
		/// set that contains it. In two-item mode, an info number in 5-9 or 15-19 is a sub, so the
		/// main is 5 lower and tab 1 is selected. For example, 4 steps to 5, giving main 0, sub 5
		/// and tab 1; 9 steps to 10, giving main 10, sub 15 and tab 0.
		/// </summary>
		public void ParameterSetCheckInc()
		{
			int curMainNo = this.MainParameterSetNo.Value;
			int infoMainNo = this.InfoParameterSetNo.Value;

			// Info で選択されている値を change
			if (infoMainNo >= 0 && infoMainNo <= 18)
			{
				// 19 is the top and does not move.
				infoMainNo++;
			}


			if (this.TwoItems.Value)
			{

				if (infoMainNo >= 5 && infoMainNo <= 9)
				{
					curMainNo = infoMainNo - 5;
				}
				else if (infoMainNo >= 15 && infoMainNo <= 19)
				{
					curMainNo = infoMainNo - 5;
				}
				else
				{
					curMainNo = infoMainNo;
				}

				if ((infoMainNo >= 0 && infoMainNo <= 4) || (infoMainNo >= 10 && infoMainNo <= 14))
				{
					// Setting TabInfoParameterSet can fire its subscription, which copies the
					// not-yet-updated main or sub number into InfoParameterSetNo. The assignment
					// of infoMainNo further down overwrites that, so it must stay after these
					// lines.
					this.TabInfoParameterSet.Value = 0;
					this.SelectedParameterSetTabIndex.Value = 0;
				}
				else
				{
					this.TabInfoParameterSet.Value = 1;
					this.SelectedParameterSetTabIndex.Value = 1;
				}
			}
			else
			{
				// Without pairing, every number is a main set, so the info pane is always on tab
				// 0.
				curMainNo = infoMainNo;
				this.TabInfoParameterSet.Value = 0;
				this.SelectedParameterSetTabIndex.Value = 0;
			}

			this.MainParameterSetNo.Value = curMainNo;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);
			}
			else
			{
				this.SubParameterSetNo.Value = null;
			}

			// Restores the stepped number after the tab subscription may have replaced it with an
			// old main or sub number.
			this.InfoParameterSetNo.Value = infoMainNo;

			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}
			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			TheLSMModel.Send_SelectParameterSet();

			// [計算対象]
			TheLSMModel.ParametersetMAINorSUB = LSMModel.enumParametersetMAINorSUB.MAIN;
			TheLSMModel.Get_CurrentPSCalibrationInfo();
			TheLSMModel.Get_CurrentPSPresetOffsetInfo();
		}




		/// <summary>
		/// Mirror of ParameterSetCheckInc: the info number steps down, with 0 as the floor. For
		/// example, 10 steps to 9, giving main 4, sub 9 and tab 1.
		/// </summary>
		public void ParameterSetCheckDec()
		{
			int curMainNo = this.MainParameterSetNo.Value;
			int infoMainNo = this.InfoParameterSetNo.Value;

			// Info で選択されている値を change
			if (infoMainNo >= 1 && infoMainNo <= 19)
			{
				// 0 is the floor and does not move.
				infoMainNo--;
			}


			if (this.TwoItems.Value)
			{

				if (infoMainNo >= 5 && infoMainNo <= 9)
				{
					curMainNo = infoMainNo - 5;
				}
				else if (infoMainNo >= 15 && infoMainNo <= 19)
				{
					curMainNo = infoMainNo - 5;
				}
				else
				{
					curMainNo = infoMainNo;
				}

				if ((infoMainNo >= 0 && infoMainNo <= 4) || (infoMainNo >= 10 && infoMainNo <= 14))
				{
					this.TabInfoParameterSet.Value = 0;
					this.SelectedParameterSetTabIndex.Value = 0;
				}
				else
				{
					this.TabInfoParameterSet.Value = 1;
					this.SelectedParameterSetTabIndex.Value = 1;
				}
			}
			else
			{
				curMainNo = infoMainNo;
				this.TabInfoParameterSet.Value = 0;
				this.SelectedParameterSetTabIndex.Value = 0;
			}

			this.MainParameterSetNo.Value = curMainNo;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);
			}
			else
			{
				this.SubParameterSetNo.Value = null;
			}

			this.InfoParameterSetNo.Value = infoMainNo;

			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}
			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			TheLSMModel.Send_SelectParameterSet();

			// [計算対象]
			TheLSMModel.ParametersetMAINorSUB = LSMModel.enumParametersetMAINorSUB.MAIN;
			TheLSMModel.Get_CurrentPSCalibrationInfo();
			TheLSMModel.Get_CurrentPSPresetOffsetInfo();
		}

		/// <summary>
		/// Re-derives the sub set and all dependent display values from the current main number,
		/// for when the main number or the pairing mode changed elsewhere. Unlike the stepping
		/// methods, it also assigns both labels directly. In two-item mode it makes the lower
		/// number of the pair the main.
		/// </summary>
		public void UpdateParameterSetInfo()
		{
			int curMainNo = this.MainParameterSetNo.Value;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);

				// swap main and sub
				if(this.MainParameterSetNo.Value > this.SubParameterSetNo.Value)
                {
					// For example, main 7 gives sub 2, and since 7 > 2 they swap to main 2 and sub
					// 7. The lifted comparison is false for a null sub, but the sub was just set
					// to a number.
					int s = this.SubParameterSetNo.Value.Value;
					this.SubParameterSetNo.Value = this.MainParameterSetNo.Value;
					this.MainParameterSetNo.Value = s;
				}
            }
            else
            {
                this.SubParameterSetNo.Value = null;
            }

			switch (this.TabInfoParameterSet.Value)
			{
				case (0):
					this.InfoParameterSetNo.Value = this.MainParameterSetNo.Value;
					break;
				case (1):
					if (this.SubParameterSetNo.Value != null)
					{
						this.InfoParameterSetNo.Value = this.SubParameterSetNo.Value.Value;
					}
					break;
			}

			// Labels are read again from ParameterSets, so they also pick up label text that was
			// edited since the number last changed.
			this.MainParameterSetLabel.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ParameterSetLabel;
			this.SubParameterSetLabel.Value = (this.SubParameterSetNo.Value == null) ?
				"" :
				this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].ParameterSetLabel;

			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}
			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			TheLSMModel.Send_SelectParameterSet();

			// [計算対象]
			TheLSMModel.ParametersetMAINorSUB = LSMModel.enumParametersetMAINorSUB.MAIN;
			TheLSMModel.Get_CurrentPSCalibrationInfo();
			TheLSMModel.Get_CurrentPSPresetOffsetInfo();
		}

		/// <summary>
		/// Points the info pane at the main set. It is called from the tab subscription and from
		/// ParameterSetMain_Command.
		/// </summary>
		public void ParameterSetMain()
		{
			this.InfoParameterSetNo.Value = this.MainParameterSetNo.Value;
		}

		/// <summary>
		/// Points the info pane at the sub set. It requires a sub number, because Nullable.Value
		/// throws InvalidOperationException when SubParameterSetNo is null, as it is outside
		/// two-item mode.
		/// </summary>
		public void ParameterSetSub()
		{
			this.InfoParameterSetNo.Value = this.SubParameterSetNo.Value.Value;
		}

		/// <summary>
		/// Chart refresh and real-time update control are handled entirely by the model; these only
		/// forward the calls.
		/// </summary>
		public void ParallelChart_Refresh()
		{
			this.TheLSMModel.ParallelChart_Refresh();
		}

		public void ParallelChart_RealtimeUpdate_Start()
		{
			this.TheLSMModel.ParallelChart_RealtimeUpdate_Start();
		}

		public void ParallelChart_RealtimeUpdate_Stop()
		{
			this.TheLSMModel.ParallelChart_RealtimeUpdate_Stop();
		}


		/// <summary>
		/// Loads a measurement settings file into the model and then stores the parameter condition
		/// on the device. The measurement view model's polling is stopped around the store step and
		/// started again afterwards. Returns whether the file load succeeded.
		/// </summary>
		public bool LoadCurrentMeasurementConfig(string filename)
		{
			bool ret = TheLSMModel.LoadMeasurementConfigFile(filename);

			// Polling is stopped before the wait dialog so that it does not run while the store
			// call is in progress.
			this.Measurement.StopPolling();

			string title = "LSMPAK";
			string msg = (string)Application.Current.FindResource("CRDKS_SearchLSMMsg2");
			LSMPAK.View.MessageDlgWait dialog = new LSMPAK.View.MessageDlgWait(title, msg);
			dialog.WindowStartupLocation = WindowStartupLocation.CenterScreen;
			// The store call is handed to the dialog as FuncToAwait instead of being called here.
			// ShowDialog blocks until the dialog closes, so polling restarts only afterwards.
			dialog.FuncToAwait = TheLSMModel.Send_StoreParameterCondition_Async;
			MainWindow owner = Application.Current.MainWindow as MainWindow;
			dialog.Owner = owner;

			dialog.ShowDialog();

			this.Measurement.StartPolling();

			// Only a successful load rereads the device settings. The store step and the polling
			// restart run either way.
			if (ret == true)
			{
				TheLSMModel.LoadLSMSettingsFromLSM();

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Returns the model's result for writing the file; no device traffic happens here.
		/// </summary>
		public bool SaveCurrentMeasurementConfig(string filename)
		{
			return TheLSMModel.SaveMeasurementConfigFile(filename);
		}

		/// <summary>
		/// 言語依存のコンボボックスの項目値を更新
		/// </summary>
		public void UpdateComboBoxItemsDependLanguage()
		{
			// Clears and refills the same dictionary instances, since their properties are
			// get-only. Entries are added in the same order as in ViewModel_Zalnolio.
			this.STBLengthItemDictionary.Clear();
			this.STBLengthItemDictionary.Add(enumSTBLength._AUTO, (string)Application.Current.FindResource("CRDKS_MR"));
			this.STBLengthItemDictionary.Add(enumSTBLength._0c1ms, "0.1ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._0c3ms, "0.3ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._2ms, "2.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._5ms, "5.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._10ms, "10.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._20ms, "20.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._50ms, "50.0ms");
			this.STBLengthItemDictionary.Add(enumSTBLength._100ms, "100.0ms");

			this.SampleCalcItemDictionary.Clear();
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Average, (string)Application.Current.FindResource("CRDKS_SampleCalcAverageDefault"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Max, (string)Application.Current.FindResource("CRDKS_SampleCalcMaximum"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Min, (string)Application.Current.FindResource("CRDKS_SampleCalcMinimum"));
			this.SampleCalcItemDictionary.Add(enumSampleCalc.Range, (string)Application.Current.FindResource("CRDKS_SampleCalcRange"));
		}

		/// <summary>
		/// 情報表示欄のパラメータセットの情報を更新
		/// </summary>
		public void UpdateInfoParameterSet()
		{
			// Uses the same mapping from info number to main set as the Check methods, but without
			// stepping, without changing the tab, and without resetting the calculation target or
			// reloading calibration and preset/offset info. TwoItems_Command calls it after the
			// pairing mode may have changed.
			int curMainNo = this.MainParameterSetNo.Value;
			int infoMainNo = this.InfoParameterSetNo.Value;

			if (this.TwoItems.Value)
			{

				if (infoMainNo >= 5 && infoMainNo <= 9)
				{
					curMainNo = infoMainNo - 5;
				}
				else if (infoMainNo >= 15 && infoMainNo <= 19)
				{
					curMainNo = infoMainNo - 5;
				}
				else
				{
					curMainNo = infoMainNo;
				}
			}
			else
			{
				curMainNo = infoMainNo;
			}

			this.MainParameterSetNo.Value = curMainNo;

			if (this.TwoItems.Value)
			{
				this.SubParameterSetNo.Value = this.GetSubParemeterSetNo(curMainNo);
			}
			else
			{
				this.SubParameterSetNo.Value = null;
			}

			// 測定概要を切り替える
			this.MainMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].MeasurementOverview;
			if (this.SubParameterSetNo.Value != null)
			{
				this.SubMeasurementOverview.Value = this.TheLSMModel.ParameterSets[this.SubParameterSetNo.Value.Value].MeasurementOverview;
			}
			this.IsZeroRun.Value = this.TheLSMModel.ParameterSets[this.MainParameterSetNo.Value].ZeroRun_Allowed;
			TheLSMModel.Send_SelectParameterSet();
		}



		/// <summary>
		/// Main number and its paired sub number; the sub is null outside two-item mode. Both are
		/// synchronized with the model in ViewModel_Galdetix.
		/// </summary>
		public ReactiveProperty<int> MainParameterSetNo { get; set; }

		public ReactiveProperty<int?> SubParameterSetNo { get; set; }

		/// <summary>
		/// Built once in ViewModel_Galdetix, for example "No.3, No.8". It does not follow later
		/// number changes.
		/// </summary>
		public ReactiveProperty<string> ParameterSetNosText { get; set; }

		public ReactiveProperty<ParameterSetModel.enumMeasurementOverview> MainMeasurementOverview { get; set; }

		public ReactiveProperty<string> ControllerModelName { get; set; }

		public ReactiveProperty<string> SensorModelName { get; set; }

		public ReactiveProperty<string> NetIFModelName { get; set; }

		public ReactiveProperty<bool> IsCalibrated { get; set; }

		public ReactiveProperty<bool> IsZeroRun { get; set; }

		public ReactiveProperty<bool> SensorIsConnected { get; set; }

		public ReactiveProperty<string> ControllerSerialNo { get; set; }

		public ReactiveProperty<string> COMNo { get; set; }

		public ReactiveProperty<bool> NetIFExist { get; set; }

		public ReactiveProperty<string> DeviceName { get; set; }

		public ReactiveProperty<System.Net.IPAddress> IPAddress { get; set; }

		public ReactiveProperty<System.Net.IPAddress> SubnetMask { get; set; }

		public ReactiveProperty<System.Net.IPAddress> DefaultGateway { get; set; }



		// Detail

		// Up/Down, Parallel Chart Setting

		public ReactiveProperty<uint> UpDownChart_UpperLimit { get; set; }
		/// <summary>
		/// Chart inputs in raw counts, synchronized with the model. The rate computation in
		/// ViewModel_Zalnolio runs only when UpDownChart_WorkCenter changes.
		/// </summary>
		public ReactiveProperty<uint> UpDownChart_LowerLimit { get; set; }
		public ReactiveProperty<uint> UpDownChart_NumberOfEdges { get; set; }
		/// <summary>
		/// Read from index 1 up to NumberOfEdges, or only up to 4 when there are more than 8 edges.
		/// Index 0 is never read.
		/// </summary>
		public ReactiveProperty<uint[]> UpDownChart_Edges { get; set; }
		public ReactiveProperty<uint> UpDownChart_WorkCenter { get; set; }

		public ReactiveProperty<uint> UpDownChart_MeasurementArea_UpperLimit { get; set; }
		public ReactiveProperty<uint> UpDownChart_MeasurementArea_LowerLimit { get; set; }
		public ReactiveProperty<double> UpDownChart_LengthPerCount { get; set; }

		/// <summary>
		/// Computed values: edge rates 0..200 with slot 0 unused, one height per edge pair, and the
		/// work center as a 0..100 percentage.
		/// </summary>
		public ReactiveProperty<uint[]> UpDownChart_EdgesRate { get; set; }
		public ReactiveProperty<uint[]> UpDownChart_EdgesHeight { get; set; }
		public ReactiveProperty<uint> UpDownChart_WorkCenterRate { get; set; }


		/// <summary>
		/// Raw optical positions from the model. The two rate properties are truncated percentages
		/// of OptPosRange, and the blur radius is 100 minus the current rate, as text.
		/// </summary>
		public ReactiveProperty<int> OptPosCurrent { get; set; }
		public ReactiveProperty<int> OptPosMax { get; set; }
		public ReactiveProperty<int> OptPosRange { get; set; }
		public ReactiveProperty<int> OptPosCurrentRate { get; set; }
		public ReactiveProperty<int> OptPosMaxRate { get; set; }
		public ReactiveProperty<string> OptPosBlurEffectRadius { get; set; }
		public ReactiveCommand OptPosReset_Command { get; private set; }
		public ReactiveCommand ClearAutoAdjustStatus_Command { get; private set; }

		public ReactiveCommand<int> CopyParameterset_Command { get; set; }

		public ReactiveProperty<bool> QueryResetLSM { get; set; }
		public ReactiveProperty<bool> QueryReboot { get; set; }
		public ReactiveProperty<bool> Rebooting { get; set; }
		public ReactiveProperty<System.Windows.Visibility> Rebooting_Visibility { get; set; }

		// UI elements

		public ReactiveCommand MeasurementOverview_Command_OuterDiameter { get; private set; }
		/// <summary>
		/// Each overview command changes the set numbered by the model's EditParameterSetNo at
		/// execution time, which need not be the selected main set.
		/// </summary>
		public ReactiveCommand MeasurementOverview_Command_AverageOuterDiameter { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_RunoutSEG1 { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_RunoutSEG3 { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_Roundness { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_Cylindricity { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_GapSEG1 { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_GapSEG3 { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_Edge { get; private set; }
		public ReactiveCommand MeasurementOverview_Command_Other { get; private set; }

		public ReactiveProperty<int> DecimalDigitLSM { get; set; }

		public ReactiveProperty<enumParametersetMAINorSUB> ParametersetMAINorSUB { get; set; }
		public ReactiveCommand CurrentParametersetCalib_Command { get; private set; }
		public ReactiveCommand CurrentParametersetPresetOffset_Command { get; private set; }

		/// <summary>
		/// ResetLSMisCompleted turns false when a reset starts and true when the awaited reset
		/// finishes. Executing the command returns before that happens.
		/// </summary>
		public ReactiveCommand<ComLib.Commander.enumResetOption> ResetLSM_Command { get; set; }
		public ReactiveProperty<bool> ResetLSMisCompleted { get; set; }

		public ReactiveProperty<bool> LSMLabelEdited { get; set; }
		public ReactiveProperty<bool> IsSelectedCalcTarget { get; set; }

		public ReactiveCommand UpdateComboBoxItemsDependLanguage_Command { get; private set; }

		/// <summary>
		/// First setup step: binds the parameter-set numbers, device identity, network addresses
		/// and chart inputs, builds the one-off number text, and creates the overview and reset
		/// commands. ViewModel_Zalnolio derives labels, address text and chart values from what is
		/// bound here.
		/// </summary>
		public void ViewModel_Galdetix(ComLib.LSMclass LSMobj, System.Windows.FrameworkElement View, ComLib.LSMModel TheLSMModel)
		{
			this.MainParameterSetNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.MainParameterSetNo);
			this.SubParameterSetNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SubParameterSetNo);

			// 文字列 初期化
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// Formats the pair as, for example, "No.3, No.8"; without a sub number it is just
			// "No.3".
			sb.Append(string.Format("No.{0}", this.MainParameterSetNo.Value));
			if (this.SubParameterSetNo.Value.HasValue)
			{
				sb.Append(string.Format(", No.{0}", this.SubParameterSetNo.Value));
			}
			this.ParameterSetNosText = new ReactiveProperty<string>();
			this.ParameterSetNosText.Value = sb.ToString();

			this.MainMeasurementOverview = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.MainMeasurementOverview);

			this.ControllerModelName = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ControllerModelName);
			this.SensorModelName = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SensorModelName);
			this.NetIFModelName = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NetIFModelName);
			this.IsCalibrated = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IsCalibrated);
			this.IsZeroRun = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IsZeroRun);
			this.SensorIsConnected = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SensorIsConnected);

			this.ControllerSerialNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.ControllerSerialNo);
			this.COMNo = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.COMNo);
			this.NetIFExist = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NetIFExist);
			this.DeviceName = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DeviceName);
			this.IPAddress = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IPAddress);
			this.SubnetMask = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SubnetMask);
			this.DefaultGateway = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DefaultGateway);


			// Up/Down, Parallel Chart Setting

			this.UpDownChart_UpperLimit = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_UpperLimit);
			this.UpDownChart_LowerLimit = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_LowerLimit);
			this.UpDownChart_NumberOfEdges = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_NumberOfEdges);
			this.UpDownChart_Edges = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_Edges);
			this.UpDownChart_WorkCenter = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_WorkCenter);
			this.UpDownChart_MeasurementArea_UpperLimit = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_MeasurementArea_UpperLimit);
			this.UpDownChart_MeasurementArea_LowerLimit = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_MeasurementArea_LowerLimit);
			this.UpDownChart_LengthPerCount = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UpDownChart_LengthPerCount);

			this.MeasurementOverview_Command_OuterDiameter = new ReactiveCommand();
			// ParameterSets is indexed with the model's EditParameterSetNo, so that number must be
			// a valid index when the command runs.
			this.MeasurementOverview_Command_OuterDiameter.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.OuterDiameter); });

			this.MeasurementOverview_Command_AverageOuterDiameter = new ReactiveCommand();
			this.MeasurementOverview_Command_AverageOuterDiameter.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.AverageOuterDiameter); });

			this.MeasurementOverview_Command_RunoutSEG1 = new ReactiveCommand();
			this.MeasurementOverview_Command_RunoutSEG1.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.RunoutSEG1); });

			this.MeasurementOverview_Command_RunoutSEG3 = new ReactiveCommand();
			this.MeasurementOverview_Command_RunoutSEG3.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.RunoutSEG3); });

			this.MeasurementOverview_Command_Roundness = new ReactiveCommand();
			this.MeasurementOverview_Command_Roundness.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.Roundness); });

			this.MeasurementOverview_Command_Cylindricity = new ReactiveCommand();
			this.MeasurementOverview_Command_Cylindricity.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.Cylindricity); });

			this.MeasurementOverview_Command_GapSEG1 = new ReactiveCommand();
			this.MeasurementOverview_Command_GapSEG1.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.GapSEG1); });

			this.MeasurementOverview_Command_GapSEG3 = new ReactiveCommand();
			this.MeasurementOverview_Command_GapSEG3.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.GapSEG3); });

			this.MeasurementOverview_Command_Edge = new ReactiveCommand();
			this.MeasurementOverview_Command_Edge.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.Edge); });

			this.MeasurementOverview_Command_Other = new ReactiveCommand();
			this.MeasurementOverview_Command_Other.Subscribe(_ => { TheLSMModel.ParameterSets[TheLSMModel.EditParameterSetNo].SetMeasurementOverview(ParameterSetModel.enumMeasurementOverview.Other); });

			this.ResetLSM_Command = new ReactiveCommand<enumResetOption>();
			// The handler is an async lambda run by Subscribe, so an exception from ResetLSM is
			// not returned to the code that executed the command.
			this.ResetLSM_Command.Subscribe(async ResetOption =>
			{
				this.ResetLSMisCompleted.Value = false;
				await TheLSMModel.ResetLSM(ResetOption);
				this.ResetLSMisCompleted.Value = true;
			});
			// Creating this after the subscription works only because the handler first touches it
			// when the command runs.
			this.ResetLSMisCompleted = new ReactiveProperty<bool>();
		}

		public void UpDownChart_Refresh()
		{
			this.TheLSMModel.UpDownChart_Refresh();
		}

		public void UpDownChart_RealtimeUpdate_Start()
		{
			this.TheLSMModel.UpDownChart_RealtimeUpdate_Start();
		}

		public void UpDownChart_RealtimeUpdate_Stop()
		{
			this.TheLSMModel.UpDownChart_RealtimeUpdate_Stop();
		}


		/// Measurement with LSM-300
		public classLSMMeasurementVM Measurement
		{
			get => _Measurement;
			set => SetProperty(ref _Measurement, value);
		}



		private classLSMMeasurementVM _Measurement;

		/// <summary>
		/// Becomes true after the user accepts the common-setting confirmation once. While it is
		/// true, ConfirmCommonSetting1Modify returns true without asking. After the constructor
		/// sets it false, nothing in this class sets it back.
		/// </summary>
		public bool IsConfirmedCommonSetting1Modify { get => _IsConfirmedCommonSetting1Modify; set => SetProperty(ref _IsConfirmedCommonSetting1Modify, value); }

		private bool _IsConfirmedCommonSetting1Modify;

		public ReactiveProperty<bool> TransparentWork { get; set; }

		public ReactiveProperty<bool> UltraFine { get; set; }

		public ReactiveProperty<enumSpecificationMethod> SpecificationMethod { get; set; }

		public ReactiveProperty<bool> EdgeAuto { get; set; }

		public ReactiveProperty<bool> TwoItems { get; set; }

		public ReactiveProperty<enumDetectionMethod> DetectionMethod { get; set; }

		public ReactiveProperty<enumNumberOfScans> NumberOfScans { get; set; }

		public ReactiveProperty<enumAveragingMethod> AveragingMethod { get; set; }

		public ReactiveProperty<enumAbnormalValueElimination> AbnormalValueElimination { get; set; }

		public ReactiveProperty<enumJudgeMethod> JudgeMethod { get; set; }

		/// <summary>
		/// Read-only mirrors of the model's permission flags. Each one drives whether its matching
		/// command can execute.
		/// </summary>
		public ReactiveProperty<bool> TransparentWork_Allowed { get; set; }
		public ReactiveProperty<bool> EdgeManual_Allowed { get; set; }
		public ReactiveProperty<bool> EdgeAuto_Allowed { get; set; }
		public ReactiveProperty<bool> UltraFine_Allowed { get; set; }
		public ReactiveProperty<bool> TwoItems_Allowed { get; set; }
		public ReactiveProperty<bool> WorkDetection_Allowed { get; set; }
		public ReactiveProperty<bool> NumberOfScans_Allowed { get; set; }
		/// <summary>
		/// Hidden when scans are not allowed.
		/// </summary>
		public ReactiveProperty<System.Windows.Visibility> NumberOfScans_Visibility { get; set; }
		public ReactiveProperty<bool> MovingAverage_Allowed { get; set; }
		public ReactiveProperty<bool> AbnormalValueElimination_Allowed { get; set; }

		/// <summary>
		/// Each command applies one common setting after the one-time confirmation, or rolls its
		/// property back to the restore point when the user declines. Segment_Command,
		/// SimpleAverage_Command and JudgeMethod_Command are always executable.
		/// </summary>
		public ReactiveCommand TransparentWork_Command { get; private set; }
		public ReactiveCommand EdgeManual_Command { get; private set; }
		public ReactiveCommand EdgeAuto_Command { get; private set; }
		public ReactiveCommand Segment_Command { get; private set; }
		public ReactiveCommand UltraFine_Command { get; private set; }
		public ReactiveCommand TwoItems_Command { get; private set; }
		public ReactiveCommand WorkDetection_Command { get; private set; }
		public ReactiveCommand NumberOfScans_Command { get; private set; }
		public ReactiveCommand MovingAverage_Command { get; private set; }
		public ReactiveCommand SimpleAverage_Command { get; private set; }
		public ReactiveCommand AbnormalValueElimination_Command { get; private set; }
		public ReactiveCommand JudgeMethod_Command { get; private set; }






		public ReactiveProperty<bool> TestRP { get; private set; }

		public ReactiveProperty<int> NNN = new ReactiveProperty<int>(999);

		public void DoFunc(int X)
		{
		}

		/// <summary>
		/// Takes the model and the measurement model from the device object, then runs setup in a
		/// fixed order. It ends by reading all properties from the device, unless it is rebooting,
		/// and resetting the restore points to the values just read.
		/// </summary>
		public ViewModel(LSMclass LSMobj, FrameworkElement View)
		{
			TheLSMclass = LSMobj;
			TheLSMModel = LSMobj.TheLSMModel;
			TheLSMMeasurementModel = TheLSMModel.LSMMeasurementModel;
			_View = View;

			this.IsFatal = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.IsFatal);

			// The measurement view model is created before the setup steps, when only IsFatal has
			// been bound.
			this.Measurement = new classLSMMeasurementVM(this, LSMobj, View);

			this.NNN.Subscribe(x =>
			{
				DoFunc(x);
			});

			IsConfirmedCommonSetting1Modify = false;

			this.LSMLabel = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LSMLabel);
			this.LengthUnit = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.LengthUnit);

			// Order matters. LSMLabel and LengthUnit are bound first because ViewModel_Zalnolio
			// subscribes to LSMLabel. ViewModel_Galdetix runs before ViewModel_Zalnolio because the
			// latter derives labels, address text and chart values from the numbers, addresses and
			// chart settings bound there.
			this.ViewModel_Galdetix(LSMobj, View, TheLSMModel);
			this.ViewModel_Zalnolio(LSMobj, View, TheLSMModel);

			//読み取りと書き込みの同時利用が可能 -->
			this.TransparentWork = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.TransparentWork);
			// The restore point starts at the current value. When a change arrives that differs
			// from the restore point, the Zip subscription moves the restore point to the value
			// before that change. So if A changes to B, the restore point is A; accepting moves it
			// to B, and declining writes A back.
			this.TransparentWorkPrev = this.TransparentWork.Value;
			this.TransparentWork
				    .Zip(this.TransparentWork.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.TransparentWorkPrev != t.NewValue)
					    {
						    this.TransparentWorkPrev = t.OldValue;
					    }
				    });

			this.UltraFine = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.UltraFine);
			this.UltraFinePrev = this.UltraFine.Value;
			this.UltraFine
				    .Zip(this.UltraFine.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.UltraFinePrev != t.NewValue)
					    {
						    this.UltraFinePrev = t.OldValue;
					    }
				    });

			this.SpecificationMethod = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.SpecificationMethod);
			this.SpecificationMethodPrev = this.SpecificationMethod.Value;
			this.SpecificationMethod
				    .Zip(this.SpecificationMethod.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.SpecificationMethodPrev != t.NewValue)
					    {
						    this.SpecificationMethodPrev = t.OldValue;
					    }
				    });

			//<--

			this.EdgeAuto = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.EdgeAuto);

			//読み取りと書き込みの同時利用が可能 -->
			this.TwoItems = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.TwoItems);
			this.TwoItemsPrev = this.TwoItems.Value;
			this.TwoItems
				    .Zip(this.TwoItems.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.TwoItemsPrev != t.NewValue)
					    {
						    this.TwoItemsPrev = t.OldValue;
					    }
				    });

			this.DetectionMethod = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.DetectionMethod);
			this.DetectionMethodPrev = this.DetectionMethod.Value;
			this.DetectionMethod
				    .Zip(this.DetectionMethod.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.DetectionMethodPrev != t.NewValue)
					    {
						    this.DetectionMethodPrev = t.OldValue;
					    }

				    });
			//<--

			this.NumberOfScans = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.NumberOfScans);

			//読み取りと書き込みの同時利用が可能 -->
			this.AveragingMethod = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.AveragingMethod);
			// Unlike the other settings, the restore point here is set to the previous value on
			// every change. Each change also picks the averaging-count list: Moving uses the list
			// from 32, otherwise UltraFine selects the list from 16, and otherwise the full list
			// applies.
			this.AveragingMethodPrev = this.AveragingMethod.Value;
			this.AveragingMethod
				    .Zip(this.AveragingMethod.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    this.AveragingMethodPrev = t.OldValue;

					    if (t.NewValue == enumAveragingMethod.Moving)
					    {
						    // Assigning a fresh copy gives SetProperty a new reference, so it
						    // raises PropertyChanged and the view reloads the list.
						    this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryMovingAVG);
					    }
					    else if (this.UltraFine.Value)
					    {
						    this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryUltraFine);
					    }
					    else
					    {
						    this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryFull);
					    }
				    });

			// UltraFine changes choose the list by the same rule. Whichever of the two settings
			// changes last, the list matches both.
			this.UltraFine.Subscribe(x =>
			{
				if (this.AveragingMethod.Value == enumAveragingMethod.Moving)
				{
					this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryMovingAVG);
				}
				else if (x)
				{
					this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryUltraFine);
				}
				else
				{
					this.NumberOfAveragingItemDictionary = new Dictionary<enumNumberOfAveraging, string>(this.NumberOfAveragingItemDictionaryFull);
				}
			});

			this.AbnormalValueElimination = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueElimination);
			this.AbnormalValueEliminationPrev = this.AbnormalValueElimination.Value;
			this.AbnormalValueElimination
				    .Zip(this.AbnormalValueElimination.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.AbnormalValueEliminationPrev != t.NewValue)
					    {
						    this.AbnormalValueEliminationPrev = t.OldValue;
					    }
				    });

			this.JudgeMethod = TheLSMModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethod);
			this.JudgeMethodPrev = this.JudgeMethod.Value;
			this.JudgeMethod
				    .Zip(this.JudgeMethod.Skip(1), (x, y) => new { OldValue = x, NewValue = y })
				    .Subscribe(t =>
				    {
					    if (this.JudgeMethodPrev != t.NewValue)
					    {
						    this.JudgeMethodPrev = t.OldValue;
					    }
				    });
			//<--

			// Commander通信を使用する項目
			this.TransparentWork_Allowed = TheLSMModel.ObserveProperty(c => c.TransparentWork_Allowed, true).ToReactiveProperty();
			this.EdgeManual_Allowed = TheLSMModel.ObserveProperty(c => c.EdgeManual_Allowed, true).ToReactiveProperty();
			this.EdgeAuto_Allowed = TheLSMModel.ObserveProperty(c => c.EdgeAuto_Allowed, true).ToReactiveProperty();
			this.UltraFine_Allowed = TheLSMModel.ObserveProperty(c => c.UltraFine_Allowed, true).ToReactiveProperty();
			this.TwoItems_Allowed = TheLSMModel.ObserveProperty(c => c.TwoItems_Allowed, true).ToReactiveProperty();
			this.WorkDetection_Allowed = TheLSMModel.ObserveProperty(c => c.WorkDetection_Allowed, true).ToReactiveProperty();
			this.MovingAverage_Allowed = TheLSMModel.ObserveProperty(c => c.MovingAverage_Allowed, true).ToReactiveProperty();
			this.AbnormalValueElimination_Allowed = TheLSMModel.ObserveProperty(c => c.AbnormalValueElimination_Allowed, true).ToReactiveProperty();
			this.NumberOfScans_Allowed = TheLSMModel.ObserveProperty(c => c.NumberOfScans_Allowed, true).ToReactiveProperty();
			// Derived one-way from NumberOfScans_Allowed.
			this.NumberOfScans_Visibility = this.NumberOfScans_Allowed.Select(B => (B == false) ? Visibility.Hidden : Visibility.Visible).ToReactiveProperty();

			// ToReactiveCommand(true) makes the command executable exactly while the flag is true,
			// starting out executable.
			this.TransparentWork_Command = this.TransparentWork_Allowed.ToReactiveCommand(true);
			this.TransparentWork_Command.Subscribe(() =>
			{
				// On acceptance, the transparent, fine and edge settings are sent together and the
				// restore point moves to the new value. On decline, the property is set back, and
				// through synchronization that also reverts the model.
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_Transparent_Fine_Edge();
					this.TransparentWorkPrev = this.TransparentWork.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.TransparentWorkPrev != this.TransparentWork.Value)
					{
						this.TransparentWork.Value = this.TransparentWorkPrev;
					}
				}
			});

			// EdgeManual_Command and Segment_Command both guard SpecificationMethod and send the
			// same transparent, fine and edge group as TransparentWork_Command.
			this.EdgeManual_Command = this.EdgeManual_Allowed.ToReactiveCommand(true);
			this.EdgeManual_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_Transparent_Fine_Edge();
					this.SpecificationMethodPrev = this.SpecificationMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.SpecificationMethodPrev != this.SpecificationMethod.Value)
					{
						this.SpecificationMethod.Value = this.SpecificationMethodPrev;
					}
				}
			});

			this.Segment_Command = new ReactiveCommand();
			this.Segment_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_Transparent_Fine_Edge();
					this.SpecificationMethodPrev = this.SpecificationMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.SpecificationMethodPrev != this.SpecificationMethod.Value)
					{
						this.SpecificationMethod.Value = this.SpecificationMethodPrev;
					}
				}
			});

			// UltraFine uses the same group send as well; its list-selection subscription reacts
			// to both the change and the rollback.
			this.UltraFine_Command = this.UltraFine_Allowed.ToReactiveCommand(true);
			this.UltraFine_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_Transparent_Fine_Edge();
					this.UltraFinePrev = this.UltraFine.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.UltraFinePrev != this.UltraFine.Value)
					{
						this.UltraFine.Value = this.UltraFinePrev;
					}
				}
			});

			this.TwoItems_Command = this.TwoItems_Allowed.ToReactiveCommand(true);
			this.TwoItems_Command.Subscribe(() =>
			{
				// Sends only the pairing mode. Whether the user accepts or declines, the info pane
				// and main/sub pair are then re-derived so they match the final TwoItems value.
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_TwoItems();
					this.TwoItemsPrev = this.TwoItems.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.TwoItemsPrev != this.TwoItems.Value)
					{
						this.TwoItems.Value = this.TwoItemsPrev;
					}
				}

				// 情報表示欄を更新
				this.UpdateInfoParameterSet();
			});

			this.WorkDetection_Command = this.WorkDetection_Allowed.ToReactiveCommand(true);
			this.WorkDetection_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_DetectionMethod();
					this.DetectionMethodPrev = this.DetectionMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.DetectionMethodPrev != this.DetectionMethod.Value)
					{
						this.DetectionMethod.Value = this.DetectionMethodPrev;
					}
				}
			});

			// MovingAverage_Command and SimpleAverage_Command both guard AveragingMethod and send
			// it the same way; only the executability differs.
			this.MovingAverage_Command = this.MovingAverage_Allowed.ToReactiveCommand(true);
			this.MovingAverage_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_AveragingMethod();
					this.AveragingMethodPrev = this.AveragingMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.AveragingMethodPrev != this.AveragingMethod.Value)
					{
						this.AveragingMethod.Value = this.AveragingMethodPrev;
					}
				}
			});

			this.SimpleAverage_Command = new ReactiveCommand();
			this.SimpleAverage_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_AveragingMethod();
					this.AveragingMethodPrev = this.AveragingMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.AveragingMethodPrev != this.AveragingMethod.Value)
					{
						this.AveragingMethod.Value = this.AveragingMethodPrev;
					}
				}
			});

			this.AbnormalValueElimination_Command = this.AbnormalValueElimination_Allowed.ToReactiveCommand(true);
			this.AbnormalValueElimination_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_AbnormalValueElimination();
					this.AbnormalValueEliminationPrev = this.AbnormalValueElimination.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.AbnormalValueEliminationPrev != this.AbnormalValueElimination.Value)
					{
						this.AbnormalValueElimination.Value = this.AbnormalValueEliminationPrev;
					}
				}
			});

			this.JudgeMethod_Command = new ReactiveCommand();
			this.JudgeMethod_Command.Subscribe(() =>
			{
				if (this.ConfirmCommonSetting1Modify())
				{
					this.TheLSMModel.Send_JudgeMethod();
					this.JudgeMethodPrev = this.JudgeMethod.Value;
					this.IsConfirmedCommonSetting1Modify = true;
				}
				else
				{
					if (this.JudgeMethodPrev != this.JudgeMethod.Value)
					{
						this.JudgeMethod.Value = this.JudgeMethodPrev;
					}
				}
			});

			// NumberOfScans is sent without the confirmation dialog and has no restore point.
			this.NumberOfScans_Command = this.NumberOfScans_Allowed.ToReactiveCommand(true);
			this.NumberOfScans_Command.Subscribe(() =>
			{
				this.TheLSMModel.Send_NumberOfScans();
			});


			// 初期化読込
			if (TheLSMModel.Rebooting == false)
			{
				// Full read of the device's properties. It runs after all bindings exist, so the
				// values read flow into this view model's properties.
				TheLSMModel.GetProperties();
			}
			// The restore points start from the values just read from the device.
			this.TransparentWorkPrev = this.TransparentWork.Value;
			this.UltraFinePrev = this.UltraFine.Value;
			this.SpecificationMethodPrev = this.SpecificationMethod.Value;
			this.TwoItemsPrev = this.TwoItems.Value;
			this.DetectionMethodPrev = this.DetectionMethod.Value;
			this.AbnormalValueEliminationPrev = this.AbnormalValueElimination.Value;
			this.JudgeMethodPrev = this.JudgeMethod.Value;
		}

		public void UpdateNonvolatileMemory()
		{
		}

		/// <summary>
		/// 一回切りの操作を許可するか確認する
		/// </summary>
		private bool ConfirmCommonSetting1Modify()
		{
			// Asks only while IsConfirmedCommonSetting1Modify is false. Callers set that flag
			// after a yes, so later changes go through without a dialog. Returns the dialog's
			// result, or true when no dialog is shown.
			bool ret = true;
			if (this.IsConfirmedCommonSetting1Modify == false)
			{
				string title = (string)Application.Current.FindResource("CRDKS_EditCommonSetting");
				string msg = (string)Application.Current.FindResource("CRDKS_EditCommonSettingMsg1") + "\n" +
					         (string)Application.Current.FindResource("CRDKS_EditCommonSettingMsg2");
				string okButtonCaption = (string)Application.Current.FindResource("CRDKS_YES");
				string cancelButtonCaption = (string)Application.Current.FindResource("CRDKS_NO");
				LSMPAK.View.MessageDlgNoneIcon dialog = new LSMPAK.View.MessageDlgNoneIcon(title, msg, okButtonCaption, cancelButtonCaption, true);
				MainWindow owner = Application.Current.MainWindow as MainWindow;
				dialog.Owner = owner;

				// ShowDialog blocks until the user answers, so the calling command sees the answer
				// before deciding to send or roll back.
				ret = (bool)dialog.ShowDialog();
			}

			return ret;
		}
	}
}
