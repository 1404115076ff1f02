/*
 * Holds app-wide settings and status as one shared view model reached through Instance: units and
 * decimal digits, connection and IP-search inputs, security and lock state, button enable flags
 * for several step screens, help text, and the calculation view model. CommonUnit drives the digit
 * count and the chart label format, and the digit, formatting and validation helpers use 5 places
 * for mm and 6 for IN. Three initialize commands combine per-device observables into totals and
 * any-true flags once the devices exist. SaveCalculationConfig and both loaders move Calculation
 * settings between the shared App.calculationConfig object and an XML file.
 */
using Prism.Mvvm;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using System.ComponentModel;
using System.Windows;
using System;
using System.Collections.Generic;
using System.Linq;
using ComLib;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml.Serialization;
using System.Text;
using static ComLib.Commander;
using System.ComponentModel.DataAnnotations;
using System.Reactive.Linq;
using System.Data;
using System.Globalization;
using LSMPAK.Model;
using LSMPAK.View;

namespace LSMPAK.ViewModels
{
    /// <summary>
    /// 共通の設定ビュー
    /// 共通の設定ビュー
    /// </summary>
    public class CommonSettingViewModel : BindableBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for Instance. It stays null until the first read of Instance creates the
        /// object, and every later read returns that same object.
        /// </summary>
        private static CommonSettingViewModel instance;

        //Global 
        private int _ConnectedDevicesCount = 0;
        private int _ViewMode;
        private bool _HelpButtonVisible = false;
        private bool _IsRegisterdCalc = false;

        #region prop: ConnectedDevicesCount
        /// <summary>
        /// プロパティ:ConnectedDevicesCount
        /// </summary>
        public int ConnectedDevicesCount
        {
            get { return _ConnectedDevicesCount; }
            set
            {
                // SetProperty from Prism's BindableBase assigns the field and raises
                // PropertyChanged only when the new value differs, so writing the same count again
                // causes no binding update. The other setters here that call SetProperty behave
                // the same way.
                SetProperty(ref _ConnectedDevicesCount, value);
            }
        }
        #endregion

        #region prop: ViewMode
        /// <summary>
        /// プロパティ:ViewMode
        /// </summary>
        public int ViewMode
        {
            get { return _ViewMode; }
            set
            {
                SetProperty(ref _ViewMode, value);
            }
        }
        #endregion

        #region prop: HelpButtonVisible
        /// <summary>
        /// プロパティ:HelpButtonVisible
        /// </summary>
        public bool HelpButtonVisible
        {
            get { return _HelpButtonVisible; }
            set
            {
                SetProperty(ref _HelpButtonVisible, value);
            }
        }
        #endregion

        #region prop: IsRegisterdCalc
        /// <summary>
        /// プロパティ:IsRegisterdCalc
        /// </summary>
        public bool IsRegisterdCalc
        {
            get { return _IsRegisterdCalc; }
            set
            {
                SetProperty(ref _IsRegisterdCalc, value);
            }
        }
        #endregion

        #region prop: AnyLSMIsMeasuring
        /// <summary>
        /// AnyLSMIsMeasuringコマンドの初期化処理
        /// </summary>
        public ReactiveCommand AnyLSMIsMeasuring_Initialize_Command { get; set; }
        /// <summary>
        /// AnyLSMIsMeasuringプロパティ
        /// </summary>
        public List<IObservable<bool>> ListIOIsMeasuring { get; set; }
        #endregion

        #region prop: AnyLSMIsMeasuring
        /// <summary>
        /// AnyLSMIsMeasuringプロパティ
        /// </summary>
        private ReactiveProperty<bool> _AnyLSMIsMeasuring;
        /// <summary>
        /// AnyLSMIsMeasuringプロパティ
        /// </summary>
        public ReactiveProperty<bool> AnyLSMIsMeasuring
        {
            get { return _AnyLSMIsMeasuring; }
            set
            {
                // The notification matters because AnyLSMIsMeasuring_Initialize_Command swaps in a
                // whole new ReactiveProperty rather than changing a value, and bindings reach the
                // new object only through this change. The backing field starts null and in this
                // class is filled only by that command, so reading .Value before the command has
                // run throws NullReferenceException.
                SetProperty(ref _AnyLSMIsMeasuring, value);
            }
        }
        #endregion

        #region prop: AnyLSMIsFatal    
        /// <summary>
        /// AnyLSMIsFatalコマンドの初期化処理
        /// </summary>
        public ReactiveCommand AnyLSMIsFatal_Initialize_Command { get; set; }
        /// <summary>
        /// AnyLSMIsFatalプロパティ
        /// </summary>
        public List<IObservable<bool>> ListIOIsFatal { get; set; }
        #endregion

        #region prop: AnyLSMIsFatal 
        /// <summary>
        /// AnyLSMIsFatalプロパティ
        /// </summary>
        private ReactiveProperty<bool> _AnyLSMIsFatal;
        /// <summary>
        /// AnyLSMIsFatalプロパティ
        /// </summary>
        public ReactiveProperty<bool> AnyLSMIsFatal
        {
            get { return _AnyLSMIsFatal; }
            set
            {
                // Same arrangement as AnyLSMIsMeasuring. AnyLSMIsFatal_Initialize_Command replaces
                // the value wholesale, and it stays null until that command has run at least once.
                SetProperty(ref _AnyLSMIsFatal, value);
            }
        }
        #endregion

        #region プロパティ: 全LSM共通
        /// <summary>
        /// プロパティ:ListLSMModel
        /// </summary>
        public List<LSMModel> ListLSMModel { get; set; }
        #endregion

        #region プロパティ: 全LSM共通
        /// <summary>
        /// プロパティ:ListLSMMeasurementVM
        /// </summary>
        public List<classLSMMeasurementVM> ListLSMMeasurementVM { get; set; }
        #endregion

        #region prop: ErrorsWarningsNGsCounter
        /// <summary>
        /// プロパティ:ListErrorStatus
        /// </summary>
        public List<IObservable<int>> ListIONumberOfErrors { get; set; }
        /// <summary>
        /// プロパティ:ListWarningStatus
        /// </summary>
        public List<IObservable<int>> ListIONumberOfWarnings { get; set; }
        /// <summary>
        /// プロパティ:ListWarningStatus
        /// </summary>
        public List<IObservable<int>> ListIONumberOfNGs { get; set; }
        /// <summary>
        /// ErrorCount, WarningContoの初期化処理
        /// </summary>
        public ReactiveCommand ErrorsWarningsNGsCounterInitialize_Command { get; set; }
        /// <summary>
        /// NumberOfErrors
        /// </summary>
        public ReactiveProperty<int> NumberOfErros { get; set; }
        /// <summary>
        /// NumberOfWarnings
        /// </summary>
        public ReactiveProperty<int> NumberOfWarnings { get; set; }
        /// <summary>
        /// NumberOfNGs
        /// </summary>
        public ReactiveProperty<int> NumberOfNGs { get; set; }

        /// <summary>
        /// プロパティ: エラーカウント(LSM+Cal)
        /// </summary>
        public int ErrorCount
        {
            get
            {
                return _ErrorCount;
            }

            set
            {
                // The int count itself raises no change notification; the notification comes from
                // its text mirror. Writing 3 here stores 3 and sets ErrorContext to "3", which
                // notifies through SetProperty.
                this._ErrorCount = value;
                this.ErrorContext = _ErrorCount.ToString();
            }
        }
        /// <summary>
        /// プロパティ: ワーニングカウント(LSM+Cal)
        /// </summary>
        public int WarningCount
        {
            get
            {
                return _WarningCount;
            }
            set
            {
                // Same mirroring as ErrorCount: the count is stored and WarningContext receives
                // its ToString text, so 0 becomes "0".
                this._WarningCount = value;
                this.WarningContext = _WarningCount.ToString();
            }
        }
        /// <summary>
        /// プロパティ: NGカウント(LSM+Cal)
        /// </summary>
        public int NGCount
        {
            get
            {
                return _NGCount;
            }
            set
            {
                // Stores the NG total fed by the NG subscription and republishes it as NGContext
                // text.
                this._NGCount = value;
                this.NGContext = _NGCount.ToString();
            }
        }
        /// <summary>
        /// プロパティ: エラーコンテキスト
        /// </summary>
        public string ErrorContext
        {
            get
            {
                return _ErrorContext;
            }
            set
            {
                // Text form of the error total. It starts as "0" to match the initial count, and
                // in this class it changes only through the ErrorCount setter.
                SetProperty(ref _ErrorContext, value);
            }
        }
        /// <summary>
        /// プロパティ: ワーニングコンテキスト
        /// </summary>
        public string WarningContext
        {

            get
            {
                return _WarningContext;
            }
            set
            {
                SetProperty(ref _WarningContext, value);
            }
        }

        /// <summary>
        /// プロパティ: NGコンテキスト
        /// </summary>
        public string NGContext
        {

            get
            {
                return _NGContext;
            }
            set
            {
                SetProperty(ref _NGContext, value);
            }
        }
        /// <summary>
        /// プロパティ: エラーカウント(LSM+Cal)
        /// </summary>
        private int _ErrorCount = 0;
        /// <summary>
        /// プロパティ: ワーニングカウント(LSM+Cal)
        /// </summary>
        private int _WarningCount = 0;
        /// <summary>
        /// プロパティ: NGカウント(LSM+Cal)
        /// </summary>
        private int _NGCount = 0;
        /// <summary>
        /// プロパティ: エラーコンテキスト
        /// </summary>
        private string _ErrorContext = "0";
        /// <summary>
        /// プロパティ: ワーニングコンテキスト
        /// </summary>
        private string _WarningContext = "0";
        /// <summary>
        /// プロパティ: NGコンテキスト
        /// </summary>
        private string _NGContext = "0";
        #endregion

        #region : ViewModel
        /// <summary>
        /// 戻るボタン: 有効/無効
        /// </summary>
        public bool IsCancelButtonEnableEditMeas
        {
            get { return _IsCancelButtonEnableEditMeas; }
            set
            {
                SetProperty(ref _IsCancelButtonEnableEditMeas, value);
            }
        }
        /// <summary>
        /// The EditMeas flags start with cancel enabled, previous disabled, next enabled and
        /// complete disabled. The EditCalc and EditParamSet groups below start with the same
        /// combination.
        /// </summary>
        private bool _IsCancelButtonEnableEditMeas = true;
        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsPrevButtonEnableEditMeas
        {
            get { return _IsPrevButtonEnableEditMeas; }
            set
            {
                SetProperty(ref _IsPrevButtonEnableEditMeas, value);
            }
        }
        private bool _IsPrevButtonEnableEditMeas = false;
        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsNextButtonEnableEditMeas
        {
            get { return _IsNextButtonEnableEditMeas; }
            set
            {
                SetProperty(ref _IsNextButtonEnableEditMeas, value);
            }
        }
        private bool _IsNextButtonEnableEditMeas = true;
        /// <summary>
        /// 完了ボタン: 有効/無効
        /// </summary>
        public bool IsCompleteButtonEnableEditMeas
        {
            get { return _IsCompleteButtonEnableEditMeas; }
            set
            {
                SetProperty(ref _IsCompleteButtonEnableEditMeas, value);
            }
        }
        private bool _IsCompleteButtonEnableEditMeas = false;
        #endregion

        #region : ViewModel
        /// <summary>
        /// 戻るボタン: 有効/無効
        /// </summary>
        public bool IsCancelButtonEnableEditCalc
        {
            get { return _IsCancelButtonEnableEditCalc; }
            set
            {
                SetProperty(ref _IsCancelButtonEnableEditCalc, value);
            }
        }
        private bool _IsCancelButtonEnableEditCalc = true;
        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsPrevButtonEnableEditCalc
        {
            get { return _IsPrevButtonEnableEditCalc; }
            set
            {
                SetProperty(ref _IsPrevButtonEnableEditCalc, value);
            }
        }
        private bool _IsPrevButtonEnableEditCalc = false;
        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsNextButtonEnableEditCalc
        {
            get { return _IsNextButtonEnableEditCalc; }
            set
            {
                SetProperty(ref _IsNextButtonEnableEditCalc, value);
            }
        }
        private bool _IsNextButtonEnableEditCalc = true;
        /// <summary>
        /// 完了ボタン: 有効/無効
        /// </summary>
        public bool IsCompleteButtonEnableEditCalc
        {
            get { return _IsCompleteButtonEnableEditCalc; }
            set
            {
                SetProperty(ref _IsCompleteButtonEnableEditCalc, value);
            }
        }
        private bool _IsCompleteButtonEnableEditCalc = false;
        #endregion

        #region : ViewModel
        /// <summary>
        /// 戻るボタン: 有効/無効
        /// </summary>
        public bool IsCancelButtonEnableEditParamSet
        {
            get { return _IsCancelButtonEnableEditParamSet; }
            set
            {
                SetProperty(ref _IsCancelButtonEnableEditParamSet, value);
            }
        }
        private bool _IsCancelButtonEnableEditParamSet = true;
        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsPrevButtonEnableEditParamSet
        {
            get { return _IsPrevButtonEnableEditParamSet; }
            set
            {
                SetProperty(ref _IsPrevButtonEnableEditParamSet, value);
            }
        }
        private bool _IsPrevButtonEnableEditParamSet = false;

        /// <summary>
        /// 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsNextButtonEnableEditParamSet
        {
            get { return _IsNextButtonEnableEditParamSet; }
            set
            {
                SetProperty(ref _IsNextButtonEnableEditParamSet, value);
            }
        }
        private bool _IsNextButtonEnableEditParamSet = true;
        /// <summary>
        /// 完了ボタン: 有効/無効
        /// </summary>
        public bool IsCompleteButtonEnableEditParamSet
        {
            get { return _IsCompleteButtonEnableEditParamSet; }
            set
            {
                SetProperty(ref _IsCompleteButtonEnableEditParamSet, value);
            }
        }
        private bool _IsCompleteButtonEnableEditParamSet = false;
        #endregion

        /// <summary>
        /// IsEnabledCalc
        /// </summary>
        public bool IsEnabledCalc
        {
            get { return _IsEnabledCalc; }
            set
            {
                // SetProperty is called only when the value changes, so writing the same value
                // twice leaves the field alone and raises nothing.
                if (this._IsEnabledCalc != value)
                {
                    SetProperty(ref _IsEnabledCalc, value);
                }
            }
        }
        private bool _IsEnabledCalc = true;

        #region prop: ListSeparator
        /// <summary>
        /// 項目番号をエクセルへ出力する時の区切り文字
        /// </summary>
        public ReactiveProperty<string> ListSeparator
        {
            get { return _ListSeparator; }
            private set
            {
                SetProperty(ref _ListSeparator, value);
            }
        }
        /// <summary>
        /// The field starts as a comma, but the constructor overwrites Value with the current
        /// culture's list separator, for example ";" under many European cultures. The private
        /// setter keeps the ReactiveProperty object itself fixed while its Value can still change.
        /// </summary>
        private ReactiveProperty<string> _ListSeparator = new ReactiveProperty<string>(",");
        #endregion

        #region prop: LanguageCulture
        /// <summary>
        /// プロパティ:LanguageCulture
        /// </summary>
        public ReactiveProperty<string> LanguageCulture { get; set; }
        #endregion

        #region prop: ConnectionMethod
        /// <summary>
        /// プロパティ:ConnectionMethod
        /// </summary>
        public ReactiveProperty<enumConnectionMethod> ConnectionMethod { get; set; }
        #endregion

        #region prop: CommonUnit
        /// <summary>
        /// プロパティ:CommonUnit
        /// </summary>
        public ReactiveProperty<enumLengthUnit> CommonUnit { get; set; }
        #endregion

        #region prop: CommonDecimalDigit
        /// <summary>
        /// プロパティ:CommonDecimalDigit
        /// </summary>
        public ReactiveProperty<int> CommonDecimalDigit { get; set; }
        #endregion

        #region prop: CommonChartAxisYLabelFormat
        /// <summary>
        /// プロパティ:CommonChartAxisYLabelFormat
        /// </summary>
        public ReactiveProperty<string> CommonChartAxisYLabelFormat { get; set; }
        #endregion

        #region prop: InchUnitEnable
        /// <summary>
        /// プロパティ:InchUnitEnable
        /// </summary>
        public ReactiveProperty<bool> InchUnitEnable { get; set; }
        #endregion

        #region prop: IPAddressSearchRange_Min
        /// <summary>
        /// プロパティ:IPAddressSearchRange_Min
        /// </summary>
        public ReactiveProperty<string> IPAddressSearchRange_Min { get; set; }

        #endregion

        #region prop: IPAddressSearchRange_Max
        /// <summary>
        /// プロパティ:IPAddressSearchRange_Max
        /// </summary>
        public ReactiveProperty<string> IPAddressSearchRange_Max { get; set; }
        #endregion

        #region prop: IPAddressSearchRange_MinValid
        /// <summary>
        /// プロパティ: IPAddressSearchRange_MinValid
        /// </summary>
        public ReactiveProperty<bool> IPAddressSearchRange_MinValid { get; set; }

        #endregion

        #region prop: IPAddressSearchRange_MaxValid
        /// <summary>
        /// プロパティ: IPAddressSearchRange_MaxValid
        /// </summary>
        public ReactiveProperty<bool> IPAddressSearchRange_MaxValid { get; set; }

        #endregion

        #region prop: IPAddressSearchCount
        /// <summary>
        /// プロパティ:IPAddressSearchCount
        /// </summary>
        public ReactiveProperty<string> IPAddressSearchCount { get; set; }

        #endregion

        #region prop: IPAddressSearchCountValid
        /// <summary>
        /// プロパティ:IPAddressSearchCountValid
        /// </summary>
        public ReactiveProperty<bool> IPAddressSearchCountValid { get; set; }

        #endregion

        #region プロパティ コンストラクター  
        /// <summary>
        /// プロパティ コンストラクター ViewModel
        /// </summary>
        public CommonSettingViewModel()
        {
            // Errors and warnings
            ErrorCount = 0;
            // Together with the error count on the line above, writing through the setters rather
            // than the fields also resets ErrorContext, WarningContext and NGContext. Each count
            // and its text therefore begin together at 0 and "0".
            WarningCount = 0;
            NGCount = 0;

            // List Separator
            ListSeparator.Value = CultureInfo.CurrentCulture.TextInfo.ListSeparator;

            // Language
            LanguageCulture = new ReactiveProperty<string>("en-US");

            // Connection Method
            ConnectionMethod = new ReactiveProperty<enumConnectionMethod>(enumConnectionMethod.USB);

            // IP address range min
            IPAddressSearchRange_Min = new ReactiveProperty<string>("");

            // IP address range max
            IPAddressSearchRange_Max = new ReactiveProperty<string>("");

            // IP address range min valid
            IPAddressSearchRange_MinValid = new ReactiveProperty<bool>(true);

            // IP address range max valid
            IPAddressSearchRange_MaxValid = new ReactiveProperty<bool>(true);

            // IP address search count
            IPAddressSearchCount = new ReactiveProperty<string>("1");

            // IP address search count valid
            IPAddressSearchCountValid = new ReactiveProperty<bool>(true);

            // Default Unit 
            CommonUnit = new ReactiveProperty<enumLengthUnit>(enumLengthUnit.mm);

            // Common Decimal digit
            CommonDecimalDigit = new ReactiveProperty<int>(5);
            // Replaces the fixed default just created with a projection of CommonUnit: mm gives 5,
            // IN gives 6 and any other unit gives 5. CommonUnit already holds mm, so the
            // projection's first value is 5 at once, and later unit changes update it.
            // LoadCalculationConfig uses this value as its truncation digit count.
            CommonDecimalDigit = CommonUnit.Select(x =>
            {
                switch (x)
                {
                    case enumLengthUnit.mm:
                        {
                            return 5;
                        }
                    case enumLengthUnit.IN:
                        {
                            return 6;
                        }
                    default:
                        {
                            return 5;
                        }
                }

            }).ToReactiveProperty();

            // Y axis label for chart
            CommonChartAxisYLabelFormat = CommonUnit.Select(u =>
            {
                // Maps the unit to a fixed-point format string for chart Y labels: "F5" for mm,
                // "F6" for IN and "F5" otherwise, matching the digit counts of CommonDecimalDigit.
                // For example, 1.5 formatted with "F6" reads 1.500000 under a culture that uses a
                // period.
                switch (u)
                {
                    case enumLengthUnit.mm:
                        {
                            return "F5";
                        }
                    case enumLengthUnit.IN:
                        {
                            return "F6";
                        }
                    default:
                        {
                            return "F5";
                        }
                }
            }).ToReactiveProperty();

            // Inch Unit Enable
            InchUnitEnable = new ReactiveProperty<bool>(false);

            // Common Decimal digit
            DecimalDigit = new ReactiveProperty<int>(5);
            DecimalDigitExample = new ReactiveProperty<string>("0.00000");
            // Makes the example text follow DecimalDigit, so each new digit count rebuilds the
            // preview. The explicit writes in DecimalDigitInc, DecimalDigitDec and
            // ResetDecimalDigit set the same text that this projection produces.
            DecimalDigitExample = DecimalDigit.Select(x =>
            {
                // Formats zero with the chosen number of places in the current culture: x = 3
                // gives "0.000", or "0,000" where the decimal separator is a comma.
                return 0.ToString($"F{x}", CultureInfo.CurrentCulture);

            }).ToReactiveProperty();

            // decimal位桁数
            DecimalDigitInc_Command = new ReactiveCommand();
            DecimalDigitInc_Command.Subscribe(x =>
            {
                // The command only delegates to DecimalDigitInc, which clamps against the unit's
                // maximum. The decrement command below does the same with DecimalDigitDec.
                DecimalDigitInc();
            });
            DecimalDigitInc_Command.CanExecute();

            // decimal位桁数
            DecimalDigitDec_Command = new ReactiveCommand();
            DecimalDigitDec_Command.Subscribe(x =>
            {
                DecimalDigitDec();
            });
            DecimalDigitDec_Command.CanExecute();

            // Runtime Security Code
            RuntimeSecurity = new ReactiveProperty<string>("");

            // Security Enable
            SecurityEnable = new ReactiveProperty<enumSecurity>(enumSecurity.SecurityOff);

            // Security Enable Command
            SecurityEnable_Command = new ReactiveCommand();
            SecurityEnable_Command.Subscribe(x =>
            {
                // Executing this command does not change SecurityEnable. DisableSecurity only sets
                // LockEnable to LockOn, which is also the value the lock starts with below.
                DisableSecurity();
            });
            SecurityEnable_Command.CanExecute();

            // Lock Enable
            LockEnable = new ReactiveProperty<enumLock>(enumLock.LockOn);

            // 設定のファイル名をリセットしておく
            SettingFilename = new ReactiveProperty<string>("");

            // 演算を使用するかどうか
            UseCaluculation = new ReactiveProperty<bool>(false);

            // 演算の設定ファイル名をリセットしておく
            CalcSettingFilename = new ReactiveProperty<string>("");

            // 強制的に終了
            ForceExit = new ReactiveProperty<bool>(false);

            // helpボタンを使用可能とし、TOPページを開く
            EnabledHelpButton = new ReactiveProperty<bool>(true);

            #region Command: ErrorsWarningsNGsCounterInitialize_Command
            // This command reads Calculation and the device list in LSMsManager when it runs, so
            // both must be in place before it is executed. Each execution rebuilds the lists and
            // the total properties from the devices present at that moment.
            this.ErrorsWarningsNGsCounterInitialize_Command = new ReactiveCommand();
            ErrorsWarningsNGsCounterInitialize_Command.Subscribe(_ =>
            {
                // List
                this.ListLSMMeasurementVM = ComLib.LSMsManager.GetInstance().LSMsList.Select<LSMclass, classLSMMeasurementVM>(LSMobj => LSMobj.ViewModel.Measurement).ToList();
                // All three source lists are built from the same measurement view model list, so
                // position i in each list refers to the same device.
                this.ListIONumberOfErrors = this.ListLSMMeasurementVM.Select(measurementVM => measurementVM.NumberOfErrors).ToList<IObservable<int>>();
                this.ListIONumberOfWarnings = this.ListLSMMeasurementVM.Select(measurementVM => measurementVM.NumberOfWarnings).ToList<IObservable<int>>();
                this.ListIONumberOfNGs = this.ListLSMMeasurementVM.Select(measurementVM => measurementVM.NumberOfNGs).ToList<IObservable<int>>();
                // The calculation's counters go at the end of each list, so each total covers
                // every device plus the calculation, matching the LSM+Cal counts below.
                this.ListIONumberOfErrors.Add(this.Calculation.NumberOfErrors);
                this.ListIONumberOfWarnings.Add(this.Calculation.NumberOfWarnings);
                this.ListIONumberOfNGs.Add(this.Calculation.NumberOfNGs);

                // : NumberOfErrors
                this.NumberOfErros = this.ListIONumberOfErrors.CombineLatest().Select(x => x.Sum()).ToReactiveProperty();

                // : NumberOfWarnings
                this.NumberOfWarnings = this.ListIONumberOfWarnings.CombineLatest().Select(x => x.Sum()).ToReactiveProperty();

                // : NumberOfNGs
                this.NumberOfNGs = this.ListIONumberOfNGs.CombineLatest().Select(x => x.Sum()).ToReactiveProperty();

                // ErrorCount
                this.NumberOfErros.Subscribe(n =>
                {
                    // n is the sum produced by CombineLatest. It first emits only after every
                    // device and the calculation have each pushed a count, and it re-sums on each
                    // later change. Example: two devices with 1 and 2 errors and a calculation
                    // with 0 give n = 3, so ErrorCount becomes 3 and ErrorContext becomes "3".
                    this.ErrorCount = n;
                });

                // WarningCount
                this.NumberOfWarnings.Subscribe(n =>
                {
                    // Warnings take the same path: the summed total lands in WarningCount, which
                    // refreshes WarningContext.
                    this.WarningCount = n;
                });

                // NGCount
                this.NumberOfNGs.Subscribe(n =>
                {
                    // NG results take the same path, ending in NGContext.
                    this.NGCount = n;
                });
            });
            #endregion

            #region Command: AnyLSMIsMeasuring_Initialize_Command
            this.AnyLSMIsMeasuring_Initialize_Command = new ReactiveCommand();
            AnyLSMIsMeasuring_Initialize_Command.Subscribe(_ =>
            {
                // List
                this.ListLSMMeasurementVM = ComLib.LSMsManager.GetInstance().LSMsList.Select<LSMclass, classLSMMeasurementVM>(LSMobj => LSMobj.ViewModel.Measurement).ToList();
                // Collects each device's IsMeasuring stream; the calculation is not in this list,
                // so the flag reflects devices only. CombineLatest then yields the latest flag of
                // every device, and Contains(true) reduces them to one value: [false, true, false]
                // gives true, and all false gives false.
                this.ListIOIsMeasuring = this.ListLSMMeasurementVM.Select(measurementVM => measurementVM.IsMeasuring).ToList<IObservable<bool>>();

                // : AnyLSMIsMeasuring
                this.AnyLSMIsMeasuring = this.ListIOIsMeasuring.CombineLatest().Select(x => x.Contains(true)).ToReactiveProperty();
            });
            #endregion

            #region Command: AnyLSMIsFatal_Initialize_Command
            this.AnyLSMIsFatal_Initialize_Command = new ReactiveCommand();
            // Built like the measuring flag, but from each device view model's IsFatal stream. The
            // result is true as soon as the latest value of any device is true, and false when
            // every device reports false.
            AnyLSMIsFatal_Initialize_Command.Subscribe(_ =>
            {
                // List
                this.ListIOIsFatal = ComLib.LSMsManager.GetInstance().LSMsList.Select<LSMclass, IObservable<bool>>(LSMobj => LSMobj.ViewModel.IsFatal).ToList();

                // : AnyLSMIsFatal
                this.AnyLSMIsFatal = this.ListIOIsFatal.CombineLatest().Select(x => x.Contains(true)).ToReactiveProperty();
            });
            #endregion
        }
        #endregion

        #region プロパティ 
        /// <summary>
        /// プロパティ ViewModel 
        /// </summary>
        public static CommonSettingViewModel Instance
        {
            get
            {
                // Lazy creation: the first read builds the object through the constructor, so
                // every default above is in place before any caller sees it. Later reads return
                // the stored object.
                if (instance == null)
                {
                    instance = new CommonSettingViewModel();
                }
                return instance;
            }
        }
        #endregion

        #region prop: RuntimeSecurity
        /// <summary>
        /// プロパティ:RuntimeSecurity
        /// </summary>
        public ReactiveProperty<string> RuntimeSecurity { get; set; }
        #endregion

        #region prop: SecurityEnable
        /// <summary>
        /// プロパティ:SecurityEnable
        /// </summary>
        public ReactiveProperty<enumSecurity> SecurityEnable { get; set; }
        #endregion

        #region prop: LockEnable
        /// <summary>
        /// プロパティ:LockEnable
        /// </summary>
        public ReactiveProperty<enumLock> LockEnable { get; set; }
        #endregion

        #region prop: SecurityEnable_Command
        /// <summary>
        /// プロパティ:SecurityEnable_Command
        /// </summary>
        public ReactiveCommand SecurityEnable_Command
        {
            get;
            private set;
        }
        #endregion

        #region prop: SettingFilename
        /// <summary>
        /// プロパティ:SettingFilename
        /// </summary>
        public ReactiveProperty<string> SettingFilename { get; set; }
        #endregion

        #region prop: UseCaluculation
        /// <summary>
        /// プロパティ:UseCaluculation
        /// </summary>
        public ReactiveProperty<bool> UseCaluculation { get; set; }
        #endregion

        #region prop: CalcSettingFilename
        /// <summary>
        /// プロパティ:CalcSettingFilename
        /// </summary>
        public ReactiveProperty<string> CalcSettingFilename { get; set; }
        #endregion

        #region prop: ForceExit
        /// <summary>
        /// プロパティ:ForceExit
        /// </summary>
        public ReactiveProperty<bool> ForceExit { get; set; }
        #endregion

        #region Function: 無効
        /// <summary>
        /// 無効
        /// </summary>
        public void DisableSecurity()
        {
            // LockEnable goes back to LockOn here, and no other setting changes.
            LockEnable.Value = enumLock.LockOn;
        }
        #endregion

        #region prop: DecimalDigit
        /// <summary>
        /// decimal位桁数
        /// </summary>
        public ReactiveProperty<int> DecimalDigit { get; set; }
        #endregion

        #region prop: DecimalDigitExample
        /// <summary>
        /// decimal位桁数
        /// </summary>
        public ReactiveProperty<string> DecimalDigitExample { get; set; }
        #endregion

        #region prop: DecimalDigitInc_Command
        /// <summary>
        /// プロパティ: decimal位をインクリメント
        /// </summary>
        public ReactiveCommand DecimalDigitInc_Command
        {
            get;
            private set;
        }

        /// <summary>
        /// decimal位をインクリメント
        /// </summary>
        public void DecimalDigitInc()
        {
            // Starts from the current digit count and raises it by one only inside the unit's
            // range: minimum 1, and maximum 5 for mm or 6 for IN. Example with IN: 5 becomes 6,
            // and a second call leaves 6.
            int digit = this.DecimalDigit.Value;

            int maxdigit = 5;
            int mindigit = 1;

            switch (this.CommonUnit.Value)
            {
                case enumLengthUnit.mm:
                    maxdigit = 5;
                    break;
                case enumLengthUnit.IN:
                    maxdigit = 6;
                    break;
                default:
                    maxdigit = 5;
                    break;
            }

            // A value outside the range is left as it is. 0 stays 0, and a 6 kept after switching
            // from IN to mm stays 6 here and in DecimalDigitDec, whose upper check also fails.
            // ResetDecimalDigit brings such a value back to the unit default.
            if ((digit >= mindigit) && (digit < maxdigit))
            {
                ++digit;
            }

            // DecimalDigit is written even when the count did not change, and the example text is
            // rebuilt from the same count. nfi1 only carries that count into the "F" format
            // string; separators come from the current culture.
            this.DecimalDigit.Value = digit;
            NumberFormatInfo nfi1 = new NumberFormatInfo();
            nfi1.NumberDecimalDigits = digit;
            this.DecimalDigitExample.Value = 0.ToString($"F{nfi1.NumberDecimalDigits}", CultureInfo.CurrentCulture);
        }
        #endregion

        #region prop: DecimalDigitDec_Command
        /// <summary>
        /// プロパティ: decimal位をデクリメント
        /// </summary>
        public ReactiveCommand DecimalDigitDec_Command
        {
            get;
            private set;
        }

        /// <summary>
        /// decimal位をデクリメント
        /// </summary>
        public void DecimalDigitDec()
        {
            // Mirror of DecimalDigitInc: lowers the count by one as long as the result stays at
            // least 1. Example with mm: 2 becomes 1, and a further call leaves 1 because 1 is not
            // above the minimum.
            int digit = this.DecimalDigit.Value;

            int maxdigit = 5;
            int mindigit = 1;

            switch (this.CommonUnit.Value)
            {
                case enumLengthUnit.mm:
                    maxdigit = 5;
                    break;
                case enumLengthUnit.IN:
                    maxdigit = 6;
                    break;
                default:
                    maxdigit = 5;
                    break;
            }

            // The lower bound is strict and the upper bound inclusive, the reverse of the
            // increment check. The result therefore never drops below 1, and a count above the
            // unit's maximum is left unchanged.
            if ((digit > mindigit) && (digit <= maxdigit))
            {
                --digit;
            }
            this.DecimalDigit.Value = digit;
            NumberFormatInfo nfi1 = new NumberFormatInfo();
            nfi1.NumberDecimalDigits = digit;
            this.DecimalDigitExample.Value = 0.ToString($"F{nfi1.NumberDecimalDigits}", CultureInfo.CurrentCulture);
        }
        #endregion

        #region Function: デシマル桁数を初期化
        /// <summary>
        /// プロパティ: decimal位桁数を初期化
        /// </summary>
        public void ResetDecimalDigit()
        {
            int digit;

            // Sets the digit count straight to the unit's maximum, whatever its current value: 5
            // for mm, 6 for IN and 5 for any other unit. The example text is rebuilt as well, for
            // instance "0.000000" for IN.
            switch (this.CommonUnit.Value)
            {
                case enumLengthUnit.mm:
                    digit = 5;
                    break;
                case enumLengthUnit.IN:
                    digit = 6;
                    break;
                default:
                    digit = 5;
                    break;
            }

            this.DecimalDigit.Value = digit;
            NumberFormatInfo nfi1 = new NumberFormatInfo();
            nfi1.NumberDecimalDigits = digit;
            this.DecimalDigitExample.Value = 0.ToString($"F{nfi1.NumberDecimalDigits}", CultureInfo.CurrentCulture);
        }
        #endregion

        #region 調光初期化ユーザーコントロールで使用するフラグ類
        /// <summary>
        /// 戻るボタン: 有効/無効
        /// </summary>
        public bool IsCancelButtonEnableAdjustLight
        {
            get { return _IsCancelButtonEnableAdjustLight; }
            set
            {
                SetProperty(ref _IsCancelButtonEnableAdjustLight, value);
            }
        }
        /// <summary>
        /// The light-adjustment flags start with cancel and execute enabled and with close and
        /// retry disabled.
        /// </summary>
        private bool _IsCancelButtonEnableAdjustLight = true;
        /// <summary>
        /// 実行ボタン: 有効/無効
        /// </summary>
        public bool IsExecuteButtonEnableAdjustLight
        {
            get { return _IsExecuteButtonEnableAdjustLight; }
            set
            {
                SetProperty(ref _IsExecuteButtonEnableAdjustLight, value);
            }
        }
        private bool _IsExecuteButtonEnableAdjustLight = true;
        /// <summary>
        /// 閉じるボタン: 有効/無効
        /// </summary>
        public bool IsCloseButtonEnableAdjustLight
        {
            get { return _IsCloseButtonEnableAdjustLight; }
            set
            {
                SetProperty(ref _IsCloseButtonEnableAdjustLight, value);
            }
        }
        private bool _IsCloseButtonEnableAdjustLight = false;
        /// <summary>
        /// retryボタン: 有効/無効
        /// </summary>
        public bool IsRetryButtonEnableAdjustLight
        {
            get { return _IsRetryButtonEnableAdjustLight; }
            set
            {
                SetProperty(ref _IsRetryButtonEnableAdjustLight, value);
            }
        }
        private bool _IsRetryButtonEnableAdjustLight = false;

        #endregion

        #region 光学初期化・光学テストのユーザーコントロールで使用するフラグ類

        #region プロパティ: 光学初期化・光学テストのユーザーコントロール: 戻るボタン
        /// <summary>
        /// 光学初期化・光学テストのユーザーコントロール: 戻るボタン: 有効/無効
        /// </summary>
        public bool IsCancelButtonEnableCalibrationP1
        {
            get { return _IsCancelButtonEnableCalibrationP1; }
            set
            {
                SetProperty(ref _IsCancelButtonEnableCalibrationP1, value);
            }
        }
        /// <summary>
        /// The calibration flags start with cancel, next and both execute buttons enabled and with
        /// previous disabled.
        /// </summary>
        private bool _IsCancelButtonEnableCalibrationP1 = true;
        #endregion

        #region プロパティ: 光学初期化・光学テストのユーザーコントロール: 先頭に移動ボタン
        /// <summary>
        /// 光学初期化・光学テストのユーザーコントロール: 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsPrevButtonEnableCalibrationP1
        {
            get { return _IsPrevButtonEnableCalibrationP1; }
            set
            {
                SetProperty(ref _IsPrevButtonEnableCalibrationP1, value);
            }
        }
        private bool _IsPrevButtonEnableCalibrationP1 = false;
        /// <summary>
        /// 光学初期化・光学テストのユーザーコントロール: 先頭に移動ボタン: 有効/無効
        /// </summary>
        public bool IsNextButtonEnableCalibrationP1
        {
            get { return _IsNextButtonEnableCalibrationP1; }
            set
            {
                SetProperty(ref _IsNextButtonEnableCalibrationP1, value);
            }
        }
        private bool _IsNextButtonEnableCalibrationP1 = true;
        #endregion

        #region プロパティ: 光学初期化・光学テストのユーザーコントロール: 実行ボタン
        /// <summary>
        /// 光学初期化・光学テストのユーザーコントロール: 実行ボタン1: 有効/無効
        /// </summary>
        public bool IsExecuteButtonEnableCalibrationP1
        {
            get { return _IsExecuteButtonEnableCalibrationP1; }
            set
            {
                SetProperty(ref _IsExecuteButtonEnableCalibrationP1, value);
            }
        }
        private bool _IsExecuteButtonEnableCalibrationP1 = true;
        /// <summary>
        /// 光学初期化・光学テストのユーザーコントロール: 実行ボタン2: 有効/無効
        /// </summary>
        public bool IsExecuteButtonEnableCalibrationP2
        {
            get { return _IsExecuteButtonEnableCalibrationP2; }
            set
            {
                SetProperty(ref _IsExecuteButtonEnableCalibrationP2, value);
            }
        }
        private bool _IsExecuteButtonEnableCalibrationP2 = true;
        #endregion

        #endregion
        #region Helpで使用するフラグ類

        #region プロパティ: Help
        /// <summary>
        /// Help
        /// </summary>
        public bool HelpGuidanceDisplay
        {
            get { return _HelpGuidanceDisplay; }
            set
            {
                SetProperty(ref _HelpGuidanceDisplay, value);
            }
        }
        /// <summary>
        /// Help guidance starts hidden. It is a plain flag with change notification, separate from
        /// the item selection below.
        /// </summary>
        private bool _HelpGuidanceDisplay = false;

        /// <summary>
        /// Help
        /// </summary>
        public string HelpGuidanceItem
        {
            get { return _HelpGuidanceItem; }
            set
            {
                // The key is stored first and then used to pull the message and both keywords from
                // the three dictionaries. All three dictionaries must be assigned and must contain
                // the key before a non-empty item is set: a null dictionary throws
                // NullReferenceException, and a missing key throws KeyNotFoundException.
                this._HelpGuidanceItem = value;
                // A null or empty item only clears the key; the message and keywords from the
                // previous item stay as they were.
                if (!String.IsNullOrEmpty(this._HelpGuidanceItem))
                {
                    // The message and keywords are set through SetProperty-based properties, so
                    // each raises its own change notification when its text differs.
                    this.HelpGuidanceMessage = this.HelpGuidanceDictionary[this._HelpGuidanceItem];
                    this.HelpKeyword1 = this.HelpKeyword1Dictionary[this._HelpGuidanceItem];
                    this.HelpKeyword2 = this.HelpKeyword2Dictionary[this._HelpGuidanceItem];
                }
            }
        }
        private string _HelpGuidanceItem = "";

        /// <summary>
        /// プロパティ: HelpGuidanceMessage登録
        /// </summary>
        public string HelpGuidanceMessage
        {
            get { return _HelpGuidanceMessage; }
            set
            {
                SetProperty(ref _HelpGuidanceMessage, value);
            }
        }
        private string _HelpGuidanceMessage = "";

        /// <summary>
        /// HelpKeyword1
        /// </summary>
        public string HelpKeyword1
        {
            get { return this._HelpKeyword1; }
            set
            {
                SetProperty(ref this._HelpKeyword1, value);
            }
        }
        private string _HelpKeyword1 = "";
        /// <summary>
        /// HelpKeyword2
        /// </summary>
        public string HelpKeyword2
        {
            get { return this._HelpKeyword2; }
            set
            {
                SetProperty(ref this._HelpKeyword2, value);
            }
        }
        private string _HelpKeyword2 = "";

        /// <summary>
        /// プロパティ: HelpGuidanceMessage登録
        /// </summary>
        public Dictionary<string, string> HelpGuidanceDictionary
        {
            get { return _HelpGuidanceDictionary; }
            set
            {
                this._HelpGuidanceDictionary = value;
            }
        }
        /// <summary>
        /// Starts null, and nothing in this class fills these dictionaries, so they must be
        /// assigned before HelpGuidanceItem is set to a non-empty key.
        /// </summary>
        private Dictionary<string, string> _HelpGuidanceDictionary = null;

        /// <summary>
        /// プロパティ: HelpKeyword1Dictionary登録
        /// </summary>
        public Dictionary<string, string> HelpKeyword1Dictionary
        {
            get { return this._HelpKeyword1Dictionary; }
            set
            {
                this._HelpKeyword1Dictionary = value;
            }
        }
        private Dictionary<string, string> _HelpKeyword1Dictionary = null;
        /// <summary>
        /// プロパティ: HelpKeyword2Dictionary登録
        /// </summary>
        public Dictionary<string, string> HelpKeyword2Dictionary
        {
            get { return this._HelpKeyword2Dictionary; }
            set
            {
                this._HelpKeyword2Dictionary = value;
            }
        }
        private Dictionary<string, string> _HelpKeyword2Dictionary = null;

        /// <summary>
        /// プロパティ: Current LSM VM 登録
        /// </summary>
        public ViewModel CurrentLSMVM
        {
            get { return _CurrentLSMVM; }
            set
            {
                _CurrentLSMVM = value;
                // Raises the change on every write, even when the same view model is assigned
                // again, unlike the SetProperty-based setters.
                RaisePropertyChanged("CurrentLSMVM");
            }
        }
        private ViewModel _CurrentLSMVM = null;
        #endregion
        #region プロパティ: Help
        /// <summary>
        /// Help
        /// </summary>
        public ReactiveProperty<bool> EnabledHelpButton
        {
            get;
            set;
        }
        #endregion
        #endregion

        #region プロパティ: Calculation
        /// <summary>
        /// Calculationプロパティ
        /// </summary>
        public classCalculationVM Calculation
        {
            get => _Calculation;
            // The counter command, SaveCalculationConfig and both loaders dereference Calculation
            // directly, so it must be assigned before any of them runs.
            set => SetProperty(ref _Calculation, value);
        }
        classCalculationVM _Calculation = null;
        #endregion

        #region Function: IsMatchRegularNumberValue: Regexp 自然数
        /// <summary>
        /// プロパティ: Regexp 自然数
        /// <example> 
        /// <code> IsMatchRegularNumberValue("001011")==true </code>
        /// </example> 
        /// <param name="sourcetext">Text value.</param>
        /// <returns>Whether merge status is valid.</returns>
        public bool IsMatchRegularNumberValue(string sourcetext)
        {
            // Accepts one or more ASCII digits and nothing else. "001011" and "0" match, while "",
            // "-1", "1.5" and " 1" do not. A null argument makes Regex.IsMatch throw
            // ArgumentNullException.
            return Regex.IsMatch(sourcetext, @"^[0-9]+$");
        }
        #endregion

        #region Function: IsMatchRealNumberValue: Regexp 実数
        /// <summary>
        /// プロパティ: Regexp 実数。      
        /// 桁数は単位によって変る
        /// mm:   +1234.12345  〜 -1234.12345
        /// inch: +123.123456  〜 -123.123456
        /// 
        /// <example> 
        /// <code> IsMatchRealNumberValue("+1.11111")==true </code>
        /// </example> 
        /// tha beginning + or — can not exit,            
        /// at least having one number, 
        /// the divider only could be . or , excluding the case in the beginning and end.
        /// 
        /// mm:   +1234.12345  〜 -1234.12345
        /// inch: +123.123456  〜 -123.123456
        /// 
        /// </summary>
        /// <param name="sourcetext">Text value.</param>
        /// <param name="forCalc">Forcalcａｔｉｏｎ</param>
        /// <returns>Whether merge status is valid.</returns>
        public bool IsMatchRealNumberValue(string sourcetext, bool forCalc = false)
        {
            string str = "";

            // forCalc selects the wider pattern set. Every pattern set has three alternatives,
            // each with an optional + or - sign: digits, a period and a fraction; digits, a comma
            // and a fraction; or digits alone.
            if (forCalc)
            {
                //計算の計算には、基本５桁のデータ。ケース２を使用する
                str = "^[+\\-]?[0-9]{1,4}\\.[0-9]{1,5}$|^[+\\-]?[0-9]{1,4}\\,[0-9]{1,5}$|^[+\\-]?[0-9]{1,4}$";

                // With forCalc, mm allows 1 to 4 integer digits and 1 to 5 fraction digits, so
                // "-1234.12345" and "12,5" match while "12345" and "1.123456" do not. A unit other
                // than mm or IN keeps the mm-shaped pattern set assigned just above.
                switch (this.CommonUnit.Value)
                {
                    case enumLengthUnit.mm:
                        {
                            str = "^[+\\-]?[0-9]{1,4}\\.[0-9]{1,5}$|^[+\\-]?[0-9]{1,4}\\,[0-9]{1,5}$|^[+\\-]?[0-9]{1,4}$";
                            break;
                        }
                    case enumLengthUnit.IN:
                        {
                            // IN trades an integer digit for a fraction digit, allowing up to 3
                            // digits before the separator and up to 6 after. "123.123456" matches,
                            // but "1234.1" does not.
                            str = "^[+\\-]?[0-9]{1,3}\\.[0-9]{1,6}$|^[+\\-]?[0-9]{1,3}\\,[0-9]{1,6}$|^[+\\-]?[0-9]{1,3}$";
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }
            else
            {
                //一般には有効４桁
                str = "^[+\\-]?[0-9]{1,2}\\.[0-9]{1,5}$|^[+\\-]?[0-9]{1,2}\\,[0-9]{1,5}$|^[+\\-]?[0-9]{1,2}$";

                // Without forCalc the integer part is limited to 2 digits for mm: "+12.34567"
                // matches, but "123.4" does not.
                switch (this.CommonUnit.Value)
                {
                    case enumLengthUnit.mm:
                        {
                            str = "^[+\\-]?[0-9]{1,2}\\.[0-9]{1,5}$|^[+\\-]?[0-9]{1,2}\\,[0-9]{1,5}$|^[+\\-]?[0-9]{1,2}$";
                            break;
                        }
                    case enumLengthUnit.IN:
                        {
                            // Without forCalc, IN allows exactly one integer digit and up to 6
                            // fraction digits: "-1,123456" matches, but "10" does not. A separator
                            // needs digits on both sides in every branch, so "1." and ".5" fail.
                            str = "^[+\\-]?[0-9]{1}\\.[0-9]{1,6}$|^[+\\-]?[0-9]{1}\\,[0-9]{1,6}$|^[+\\-]?[0-9]{1}$";
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }
            }

            // Each alternative is anchored at both ends, so trailing text such as "1.5mm" or a
            // leading space makes the match fail.
            return Regex.IsMatch(sourcetext, str);
        }
        #endregion

        #region Function: IsMatchTHLValue: Regexp TH/TL/MIN/MAX/T値
        /// <summary>
        /// プロパティ: Regexp TH/TL/MIN/MAX/T値
        /// 桁数は単位によって変らない。mm，inchともに整数１桁、小数２桁。
        /// <example> 
        /// <code> IsMatchRealNumberValueEx("+1.11111")==true </code>
        /// </example> 
        /// tha beginning + or — can not exit,            
        /// at least having one number, 
        /// the divider only could be . or , excluding the case in the beginning and end.
        /// 
        /// </summary>
        /// <param name="sourcetext">Text value.</param>
        /// <returns>Whether merge status is valid.</returns>
        public bool IsMatchTHLValue(string sourcetext)
        {
            string str = "";
            // Requires one integer digit, then optionally a period or comma followed by 1 or 2
            // fraction digits, whatever the unit. "-3,5" and "+1.25" match, while "10" and "1.255"
            // do not.
            str = "^[+\\-]?[0-9]{1}[,\\.][0-9]{1,2}$|^[+\\-]?[0-9]{1}$";
            return Regex.IsMatch(sourcetext, str);
        }
        #endregion

        #region Function: IsMatchNumberValue        
        /// <summary>
        /// プロパティ: Regexp 数値       
        /// <example> 
        /// <code> IsMatchNumberValue("+1.11111")==true </code>
        /// </example> 
        /// </summary>
        /// <param name="sourcetext">Text value.</param>
        /// <returns>Whether merge status is valid.</returns>
        public bool IsMatchNumberValue(string sourcetext)
        {
            // The pattern is anchored, so the whole text must be a number. For example, "a1" does
            // not match and reaches the dialog.
            bool retValue = Regex.IsMatch(sourcetext, @"^[+-]?([0-9]*[,\.][0-9]+|[0-9]+([,\.][0-9]*)?)$");

            // On a mismatch the user is told before the result is returned. The title, message and
            // OK text are looked up in application resources by key, so they follow whichever
            // resource dictionary is loaded.
            if (!retValue)
            {
                string title = (string)App.Current.FindResource("CRDKS_Error");
                string message = (string)App.Current.FindResource("CRDKS_ErrorMsg1");
                string okbtntxt = (string)App.Current.FindResource("CRDKS_OK");
                bool iscnlbtn = false;

                // The cancel text is empty and iscnlbtn is false, so only the OK text is supplied
                // to the dialog.
                MessageDlgError messageDlg = new MessageDlgError(title, message, okbtntxt, "", iscnlbtn);
                MainWindow owner = App.Current.MainWindow as MainWindow;

                // If the application's main window is not a MainWindow, the cast yields null and
                // the dialog gets no owner.
                messageDlg.Owner = owner;

                // ShowDialog blocks until the dialog closes, so the caller receives false only
                // after the user has dismissed it.
                messageDlg.ShowDialog();
            }

            // Accepted forms include "5", "5.", ".5", "+5,25" and "-0.1". An empty string, a lone
            // sign or a lone separator returns false.
            return retValue;
        }
        #endregion

        #region Function: ConvertDecimalToDigitString
        /// <summary>
        /// プロパティ: decimal型からユーザー設定の表示仕様データ
        /// <example> 
        /// <code> ConvertDecimalToDigitString(Decimal.Parse("+1.111111")==+1.11111 </code>
        /// </example> 
        /// </summary>
        /// <param name="src">数値データ</param>
        /// <returns>結果データ</returns>
        public string ConvertDecimalToDigitString(decimal? src)
        {
            NumberFormatInfo nfi1 = new NumberFormatInfo();

            // Uses the unit's full digit count, not the user's DecimalDigit: mm writes 5 places
            // and IN writes 6. So 1.2345678 gives "1.23457" for mm and "1.234568" for IN, because
            // "F" rounds rather than truncates.
            switch (this.CommonUnit.Value)
            {
                case enumLengthUnit.mm:
                    {
                        nfi1.NumberDecimalDigits = 5;
                        break;
                    }
                case enumLengthUnit.IN:
                    {
                        nfi1.NumberDecimalDigits = 6;
                        break;
                    }
                default:
                    {
                        nfi1.NumberDecimalDigits = 5;
                        break;
                    }
            }

            if (src.HasValue)
            {
                // Formatting uses the current culture, so the separator may be a comma, as in
                // "1,23457"; nfi1 only holds the digit count.
                return src.Value.ToString($"F{nfi1.NumberDecimalDigits}", CultureInfo.CurrentCulture);
            }
            else
            {
                // A null input yields the empty text that Nullable ToString returns when there is
                // no value.
                return src.ToString();
            }
        }
        #endregion
        #region Function: ConvertTHLDecimalToDigitString
        /// <summary>
        /// プロパティ: decimal型からTH/TL/MIN/MAXデータへ
        /// <example> 
        /// <code> ConvertDecimalToDigitString(Decimal.Parse("+1.111111")==+1.11 </code>
        /// </example> 
        /// </summary>
        /// <param name="src">数値データ</param>
        /// <returns>結果データ</returns>
        public string ConvertTHLDecimalToDigitString(decimal? src)
        {
            //mm & inch に変わらず小数部２桁に
            NumberFormatInfo nfi1 = new NumberFormatInfo();
            // Limit values always get 2 places, whatever the unit: 1.111111 gives "1.11" and 1.006
            // gives "1.01", since "F" rounds.
            nfi1.NumberDecimalDigits = 2;

            if (src.HasValue)
            {
                return src.Value.ToString($"F{nfi1.NumberDecimalDigits}", CultureInfo.CurrentCulture);
            }
            else
            {
                // Null input yields empty text, as in ConvertDecimalToDigitString.
                return src.ToString();
            }
        }
        #endregion

        #region Function: DecimalToDigitTruncate
        /// <summary>
        /// プロパティ: decimal値を指定の小数桁数で切り捨て
        /// </summary>
        /// <param name="value">数値データ</param>
        /// <param name="digits">小数桁数</param>
        /// <returns>結果データ</returns>
        public decimal DecimalToDigitTruncate(decimal value, int digits)
        {
            // Computes 10 to the power of digits as a double and converts it to decimal; for
            // digits 5 this is 100000.
            decimal shifttofront = (decimal)Math.Pow(10, digits);
            // Shifts the value left, drops the fraction toward zero, then shifts back. With 5
            // digits, 1.234567 becomes 123456.7, then 123456, then 1.23456, and -1.234567 gives
            // -1.23456 rather than -1.23457. A value large enough for the shifted product to leave
            // the decimal range throws OverflowException.
            decimal vv = Math.Truncate(value * shifttofront)/ shifttofront;

            return vv;
        }

        #endregion

        #region IsValidCalcMethod
        /// <summary>
        /// プロパティ:IsValidCalcMethod
        /// </summary>
        public bool IsValidCalcMethod
        {
            get => _IsValidCalcMethod;
            set => SetProperty(ref _IsValidCalcMethod, value);
        }
        private bool _IsValidCalcMethod = true;
        #endregion

        #region IsValidCalcTargetItems
        /// <summary>
        /// プロパティ:IsValidCalcTargetItems
        /// </summary>
        public bool IsValidCalcTargetItems
        {
            get => _IsValidCalcTargetItems;
            set => SetProperty(ref _IsValidCalcTargetItems, value);
        }
        private bool _IsValidCalcTargetItems = true;
        #endregion

        #region Function: SaveCalculationConfig
        /// <summary>
        /// 設定ファイル保存
        /// </summary>
        public bool SaveCalculationConfig(string filename)
        {
            bool ret = false;

            // Nothing is written while the calculation is disabled; the method then returns false
            // without touching the file or App.calculationConfig.
            if (Calculation.Enabled.Value)
            {
                // 演算ファイルを保存
                App.calculationConfig.SystemName = ProductInfo.Product;
                // Product and version identify the writer in the file; the loaders here do not
                // read them back.
                App.calculationConfig.Version = ProductInfo.VersionString;
                App.calculationConfig.CalcLabel = Calculation.CalcLabel.Value;
                App.calculationConfig.CalcMethod = Calculation.FunctionID.Value;

                // 計算対象項目の数を記録
                App.calculationConfig.CalcItemCount = Calculation.TagertMeasurementItems.Value.Count.ToString();

                // This list receives only the selected targets, and the loaders rely on its length
                // rather than on CalcItemCount.
                App.calculationConfig.CalcItemInfos = new List<CaluculationItemInfo>();

                CaluculationItemInfo item = null;
                for (int i = 0; i < Calculation.TagertMeasurementItems.Value.Count; i++)
                {
                    // Each selected target is copied field by field into a new
                    // CaluculationItemInfo, so the XML holds plain values rather than the live
                    // item.
                    if (Calculation.TagertMeasurementItems.Value[i].IsSelected)
                    {
                        item = new CaluculationItemInfo();
                        item.LSMLabel = Calculation.TagertMeasurementItems.Value[i].LSMLabel;
                        item.LSMReferredLabel = Calculation.TagertMeasurementItems.Value[i].LSMReferredLabel;
                        item.ControllerSerialNo = Calculation.TagertMeasurementItems.Value[i].ControllerSerialNo;
                        item.TwoItmesStatus = Calculation.TagertMeasurementItems.Value[i].TwoItmesStatus;
                        item.ParameterSetNo = Calculation.TagertMeasurementItems.Value[i].ParameterSetNo;
                        item.MeasurementOverview = Calculation.TagertMeasurementItems.Value[i].MeasurementOverview;
                        item.NetIFisInstallled = Calculation.TagertMeasurementItems.Value[i].NetIFisInstallled;
                        item.LSMItemIndex = Calculation.TagertMeasurementItems.Value[i].LSMItemIndex;
                        App.calculationConfig.CalcItemInfos.Add(item);
                    }
                }
                App.calculationConfig.JudgementMethod = Calculation.JudgeMethod.Value;
                // Limits are stored as text through ToString, which uses the current culture: 1.5
                // becomes "1,5" under a comma culture, and a null limit becomes empty text. The
                // loaders reverse both by replacing commas with periods before parsing in the
                // invariant culture and by turning unparsable text into null.
                App.calculationConfig.JudgeMethodLowerLimit = Calculation.JudgeMethodLowerLimit.Value.ToString();
                App.calculationConfig.JudgeMethodUpperLimit = Calculation.JudgeMethodUpperLimit.Value.ToString();
                App.calculationConfig.NominalToleranceNominal = Calculation.NominalToleranceNominal.Value.ToString();
                App.calculationConfig.NominalToleranceLowerLimit = Calculation.NominalToleranceLowerLimit.Value.ToString();
                App.calculationConfig.NominalToleranceUpperLimit = Calculation.NominalToleranceUpperLimit.Value.ToString();
                // The stage count is stored the same way as the limits, and an empty value reads
                // back as null.
                App.calculationConfig.MultiLimitStageLimits = Calculation.MultilimitsNumberOfStages.Value.ToString();
                App.calculationConfig.MultiLimitL1 = Calculation.MultilimitsStageLimitL1.Value.ToString();
                App.calculationConfig.MultiLimitL2 = Calculation.MultilimitsStageLimitL2.Value.ToString();
                App.calculationConfig.MultiLimitL3 = Calculation.MultilimitsStageLimitL3.Value.ToString();
                App.calculationConfig.MultiLimitL4 = Calculation.MultilimitsStageLimitL4.Value.ToString();
                App.calculationConfig.MultiLimitL5 = Calculation.MultilimitsStageLimitL5.Value.ToString();
                App.calculationConfig.MultiLimitL6 = Calculation.MultilimitsStageLimitL6.Value.ToString();

                // The whole App.calculationConfig object is serialized, not only the members
                // assigned above.
                XmlSerializer xs = new XmlSerializer(typeof(CalculationConfig));
                try
                {
                    // Passing false for append overwrites any existing file. The text is written
                    // as UTF-8, and the writer is disposed even if serialization throws.
                    using (var sw = new StreamWriter(filename, false, System.Text.Encoding.UTF8))
                    {
                        xs.Serialize(sw, App.calculationConfig);
                    }

                    // ret becomes true only after the using block has closed the writer, so true
                    // means the XML was fully written.
                    ret = true;
                }
                catch (Exception)
                {
                    // Any I/O or serialization error yields false, and App.calculationConfig has
                    // already been updated by that point.
                    ret = false;
                }
            }

            return ret;
        }
        #endregion

        #region Function: LoadCalculationConfig
        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <returns></returns>
        public bool LoadCalculationConfig(string filename)
        {
            bool ret = false;

            // 演算設定を読み込んで反映
            XmlSerializer xs = new XmlSerializer(typeof(CalculationConfig));
            try
            {
                using (var sr = new StreamReader(filename, System.Text.Encoding.UTF8))
                {
                    // The file replaces App.calculationConfig entirely before any check, so a file
                    // that later fails validation still becomes the shared config.
                    App.calculationConfig = (CalculationConfig)xs.Deserialize(sr);

                    // Label and method are applied at once and stay applied even when the method
                    // later returns false.
                    Calculation.CalcLabel.Value = App.calculationConfig.CalcLabel;

                    Calculation.FunctionID.Value = App.calculationConfig.CalcMethod;

                    List<string> mylist = new List<string>();
                    // Every current target is unselected, its LSMItemIndex is set to 0 and its
                    // referred label is collected. Index i in mylist therefore matches target
                    // index i for the lookup below.
                    for (int i = 0, max = Calculation.TagertMeasurementItems.Value.Count; i < max; i++)
                    {
                        Calculation.TagertMeasurementItems.Value[i].IsSelected = false;
                        Calculation.TagertMeasurementItems.Value[i].LSMItemIndex = 0;
                        mylist.Add(Calculation.TagertMeasurementItems.Value[i].LSMReferredLabel);
                    }

                    // A file that names more items than there are targets cannot fully match, so
                    // it is rejected at once, leaving all targets unselected.
                    if (mylist.Count >= App.calculationConfig.CalcItemInfos.Count)
                    {
                        int registed = 0;
                        // registed counts the saved items that found a target. Duplicate labels in
                        // the file both map to the first target with that label, so each one still
                        // counts as matched.
                        for (int i = 0; i < App.calculationConfig.CalcItemInfos.Count; i++)
                        {
                            // Items are matched by LSMReferredLabel only, taking the first target
                            // with that label. Example: targets labelled [A, B, C] and saved items
                            // [C, A] map to indices 2 and 0, and both become selected.
                            int InitList_Index = mylist.IndexOf(App.calculationConfig.CalcItemInfos[i].LSMReferredLabel);
                            if (InitList_Index >= 0)
                            {
                                Calculation.TagertMeasurementItems.Value[InitList_Index].LSMLabel = App.calculationConfig.CalcItemInfos[i].LSMLabel;
                                Calculation.TagertMeasurementItems.Value[InitList_Index].LSMReferredLabel = App.calculationConfig.CalcItemInfos[i].LSMReferredLabel;
                                Calculation.TagertMeasurementItems.Value[InitList_Index].TwoItmesStatus = App.calculationConfig.CalcItemInfos[i].TwoItmesStatus;
                                Calculation.TagertMeasurementItems.Value[InitList_Index].ParameterSetNo = App.calculationConfig.CalcItemInfos[i].ParameterSetNo;
                                // Only the label, referred label, two-item status, parameter set
                                // and item index come from the file; the target keeps its own
                                // serial number, overview and network flag.
                                Calculation.TagertMeasurementItems.Value[InitList_Index].LSMItemIndex = App.calculationConfig.CalcItemInfos[i].LSMItemIndex;
                                Calculation.TagertMeasurementItems.Value[InitList_Index].IsSelected = true;
                                registed++;
                            }
                        }

                        // Limits and the enabled state are applied only if every saved item found
                        // a target. A saved [D] against targets [A, B, C] gives registed 0 of 1,
                        // so the method returns false with the targets left unselected.
                        if (registed == App.calculationConfig.CalcItemInfos.Count)
                        {
                            Calculation.JudgeMethod.Value = App.calculationConfig.JudgementMethod;

                            decimal numResult;
                            int numval;
                            // Each limit is parsed with commas read as periods in the invariant
                            // culture, so "1,5" and "1.5" both give 1.5, while unparsable or empty
                            // text becomes null. If the stored string is null, Replace throws, and
                            // the catch below turns that into false.
                            if (decimal.TryParse(App.calculationConfig.JudgeMethodLowerLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                // Parsed limits are truncated, not rounded, to CommonDecimalDigit
                                // places: 0.1234567 becomes 0.12345 with mm and 0.123456 with IN.
                                Calculation.JudgeMethodLowerLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.JudgeMethodLowerLimit.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.JudgeMethodUpperLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.JudgeMethodUpperLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.JudgeMethodUpperLimit.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.NominalToleranceNominal.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.NominalToleranceNominal.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.NominalToleranceNominal.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.NominalToleranceLowerLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.NominalToleranceLowerLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.NominalToleranceLowerLimit.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.NominalToleranceUpperLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.NominalToleranceUpperLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.NominalToleranceUpperLimit.Value = null;
                            }

                            // The stage count is parsed as a whole number in the current culture:
                            // "3" gives 3, and anything unparsable gives null.
                            if (int.TryParse(App.calculationConfig.MultiLimitStageLimits, out numval))
                            {
                                Calculation.MultilimitsNumberOfStages.Value = numval;
                            }
                            else
                            {
                                Calculation.MultilimitsNumberOfStages.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL1.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL1.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL1.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL2.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL2.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL2.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL3.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL3.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL3.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL4.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL4.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL4.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL5.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL5.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL5.Value = null;
                            }

                            if (decimal.TryParse(App.calculationConfig.MultiLimitL6.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                            {
                                Calculation.MultilimitsStageLimitL6.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                            }
                            else
                            {
                                Calculation.MultilimitsStageLimitL6.Value = null;
                            }

                            // Enabling the calculation and running UpdateCalcArguments_Command
                            // come last, after every limit is in place.
                            Calculation.Enabled.Value = true;
                            Calculation.UpdateCalcArguments_Command.Execute();

                            ret = true;

                        }
                        else
                        {
                            ret = false;
                        }
                    }
                    else
                    {
                        ret = false;
                    }
                }
            }
            catch (Exception)
            {
                // Read, XML and parse errors all end here as false. Values applied before the
                // error, including the replaced App.calculationConfig, are not rolled back.
                ret = false;
            }

            return ret;
        }
        #endregion

        #region Function: LoadCalculationConfig2
        /// <summary>
        /// 設定ファイル読み込み
        /// </summary>
        /// <returns></returns>
        public bool LoadCalculationConfig2(string filename)
        {
            // Unlike LoadCalculationConfig, this loader does not match saved items against the
            // current targets. It rebuilds the target list from the file alone, so every saved
            // item becomes a selected target whether or not the previous list held it.
            bool ret = false;

            // 演算設定を読み込んで反映
            XmlSerializer xs = new XmlSerializer(typeof(CalculationConfig));
            try
            {
                List<classCalculationModel.MeasurementLSMItem> measurementItems = null;
                using (var sr = new StreamReader(filename, System.Text.Encoding.UTF8))
                {
                    // As in the other loader, the file replaces App.calculationConfig, and label
                    // and method are set before the item count is checked.
                    App.calculationConfig = (CalculationConfig)xs.Deserialize(sr);

                    Calculation.CalcLabel.Value = App.calculationConfig.CalcLabel;

                    Calculation.FunctionID.Value = App.calculationConfig.CalcMethod;

                    measurementItems = new List<classCalculationModel.MeasurementLSMItem>();

                    // A file with no saved items returns false without touching the targets, the
                    // limits or the enabled state.
                    int registed = App.calculationConfig.CalcItemInfos.Count;
                    if (registed > 0)
                    {
                        for (int i = 0; i < registed; i++)
                        {
                            classCalculationModel.MeasurementLSMItem item = new classCalculationModel.MeasurementLSMItem();
                            item.LSMLabel = App.calculationConfig.CalcItemInfos[i].LSMLabel;
                            item.LSMReferredLabel = App.calculationConfig.CalcItemInfos[i].LSMReferredLabel;
                            item.ControllerSerialNo = App.calculationConfig.CalcItemInfos[i].ControllerSerialNo;
                            item.TwoItmesStatus = App.calculationConfig.CalcItemInfos[i].TwoItmesStatus;
                            item.ParameterSetNo = App.calculationConfig.CalcItemInfos[i].ParameterSetNo;
                            item.MeasurementOverview = App.calculationConfig.CalcItemInfos[i].MeasurementOverview;
                            item.NetIFisInstallled = App.calculationConfig.CalcItemInfos[i].NetIFisInstallled;
                            item.LSMItemIndex = App.calculationConfig.CalcItemInfos[i].LSMItemIndex;
                            // Every rebuilt item is marked selected, since only selected items are
                            // saved. All stored fields are copied, including serial number,
                            // overview and network flag.
                            item.IsSelected = true;
                            measurementItems.Add(item);
                        }

                        //Reset first, then push selected items.
                        Calculation.ClearTagertMeasurementItems_Command.Execute();
                        // Assigning a new list object through Value lets subscribers of
                        // TagertMeasurementItems see the replacement.
                        Calculation.TagertMeasurementItems.Value = new List<classCalculationModel.MeasurementLSMItem>(measurementItems);

                        Calculation.JudgeMethod.Value = App.calculationConfig.JudgementMethod;

                        decimal numResult;
                        int numval;

                        // Limits follow the same rules as in LoadCalculationConfig: commas read as
                        // periods, invariant culture, truncation to CommonDecimalDigit places, and
                        // null when unparsable.
                        if (decimal.TryParse(App.calculationConfig.JudgeMethodLowerLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.JudgeMethodLowerLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.JudgeMethodLowerLimit.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.JudgeMethodUpperLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.JudgeMethodUpperLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.JudgeMethodUpperLimit.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.NominalToleranceNominal.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.NominalToleranceNominal.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.NominalToleranceNominal.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.NominalToleranceLowerLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.NominalToleranceLowerLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.NominalToleranceLowerLimit.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.NominalToleranceUpperLimit.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.NominalToleranceUpperLimit.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.NominalToleranceUpperLimit.Value = null;
                        }

                        if (int.TryParse(App.calculationConfig.MultiLimitStageLimits, out numval))
                        {
                            Calculation.MultilimitsNumberOfStages.Value = numval;
                        }
                        else
                        {
                            Calculation.MultilimitsNumberOfStages.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL1.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL1.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL1.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL2.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL2.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL2.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL3.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL3.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL3.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL4.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL4.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL4.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL5.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL5.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL5.Value = null;
                        }

                        if (decimal.TryParse(App.calculationConfig.MultiLimitL6.Replace(',', '.'), NumberStyles.Number, CultureInfo.InvariantCulture, out numResult))
                        {
                            Calculation.MultilimitsStageLimitL6.Value = DecimalToDigitTruncate(numResult, CommonDecimalDigit.Value);
                        }
                        else
                        {
                            Calculation.MultilimitsStageLimitL6.Value = null;
                        }

                        // Enabling and the argument update run only on this success path, after
                        // the targets and all limits are set.
                        Calculation.Enabled.Value = true;
                        Calculation.UpdateCalcArguments_Command.Execute();

                        ret = true;
                    }
                    else
                    {
                        // measurementItems is discarded here and the method reports failure.
                        measurementItems = null;
                        ret = false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, including a file that is not valid CalculationConfig XML, returns
                // false, and earlier assignments are kept.
                ret = false;
            }

            return ret;
        }
        #endregion

        
    }//end of class CommonSettingViewModel 
}//end of namespace LSMPAK.ViewModels
