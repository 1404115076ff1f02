/*
 * Keeps the application-side copy of one LSM controller's settings and moves them between three
 * places: the controller, the bound UI properties and an XML measurement settings file. Most Get
 * and Send methods talk to the controller through TheCommander, and they return at once while
 * Rebooting is true, so no command goes out during an initialization or reset. Per-set helpers
 * select a set with SCOND_P, act on it and then select the previously active set again. Twenty
 * ParameterSetModel objects mirror the controller's sets, and a cloned reference array is used to
 * spot sets that changed. Two DispatcherTimers poll chart data while their realtime updates run.
 */
using LSMPAK;
using LSMPAK.Model;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace ComLib
{
    /// <summary>
    /// Bindable model for one connected controller. Every property raises change notification
    /// through SetProperty, so bound views update whenever a Get method overwrites a value read
    /// from the device. The static measurementConfig is shared by all instances: a save refills it
    /// and a load replaces it.
    /// </summary>
    public class LSMModel : BindableBase
    {
        /// <summary>
        /// 測定設定ファイル
        /// </summary>
        public static MeasurementConfig measurementConfig = new MeasurementConfig();

        /// <summary>
        /// These are, in order, the owning object, the command channel that every Get/Send method
        /// uses, and the measurement model whose polling is stopped and restarted around resets.
        /// All three are assigned once in the constructor.
        /// </summary>
        public LSMclass ParentLSMobj;
        public Commander TheCommander;
        public classLSMMeasurementModel LSMMeasurementModel;

        /// <summary>
        /// Two-state selection for the THL and dust detection options. The Send methods convert it
        /// to a bool before calling the controller: ENABLE becomes true and any other value becomes
        /// false.
        /// </summary>
        public enum enumEnabledSelection
        {
            DISABLE = 0,
            ENABLE = 1
        }

        /// <summary>
        /// Per-set mark written by IsEqualsParameterSet. ADJUSTED marks a set whose compared fields
        /// no longer match its reference clone; NONE marks one that still matches or that has been
        /// reset.
        /// </summary>
        public enum enumParameterSetAutoAdjust
        {
            NONE = 0,
            ADJUSTED = 1
        }

        /// <summary>
        /// Picks which member of a two-item pair the calibration, preset and offset methods act on.
        /// Those methods test only for MAIN, so any other value, Unknown included, selects the sub
        /// set.
        /// </summary>
        public enum enumParametersetMAINorSUB
        {
            MAIN = 0,
            SUB = 1,
            Unknown = -1
        }

        /// <summary>
        /// Order matters here. The twenty ParameterSets must exist before UpdateParameterSetsRef
        /// clones them. ParameterSetsRef must already be allocated, because that method writes into
        /// it by index rather than creating the array.
        /// </summary>
        public LSMModel(LSMclass argParent, Commander argCommander)
        {
            ParentLSMobj = argParent;
            TheCommander = argCommander;
            LSMMeasurementModel = new classLSMMeasurementModel(this, argCommander);
            ParameterSets = new ParameterSetModel[20];
            for (int ii = 0; ii <= 19; ii++)
            {
                ParameterSets[ii] = new ParameterSetModel(this, TheCommander);
            }
            ParameterSetsRef = new ParameterSetModel[20];   //最初のみはParameterSetsRefは空に初期化
            UpdateParameterSetsRef();                       //起動時はParameterSetsRefにParameterSetの値をコピー
            ClearAutoAdjustStatus();                        //パラメータセットの自動調整は行わない
            ParameterSetsTemp = null;
        }

        /// <summary>
        /// 測定設定ファイルの保存
        /// </summary>
        /// <returns></returns>
        public bool SaveMeasurementConfigFile(string filename)
        {
            // Returns a success flag. Any exception raised while writing is caught and reported as
            // false instead of being thrown.
            bool bRet = false;
            if (IsFatal)
            {
                // In the fatal state nothing is written, yet true is returned, so a caller cannot
                // tell the skipped save from a successful one.
                return true;
            }

            // Values are copied from this model into the static measurementConfig instance. The
            // object that gets serialized is therefore the one shared by every LSMModel.
            measurementConfig.SystemName = ProductInfo.Product;
            measurementConfig.Version = ProductInfo.VersionString;
            measurementConfig.TransparentWork = this.TransparentWork;
            measurementConfig.SpecificationMethod = this.SpecificationMethod;
            measurementConfig.UltraFine = this.UltraFine;
            measurementConfig.TwoItems = this.TwoItems;
            measurementConfig.DetectionMethod = this.DetectionMethod;
            measurementConfig.NumberOfScans = this.NumberOfScans;
            measurementConfig.AveragingMethod = this.AveragingMethod;
            measurementConfig.AbnormalValueElimination = this.AbnormalValueElimination;
            measurementConfig.JudgeMethod = this.JudgeMethod;
            measurementConfig.VoltageWhenNoWork = this.VoltageWhenNoWork;
            measurementConfig.ActionOnRunSignal = this.ActionOnRunSignal;
            measurementConfig.STBorACK = this.STBorACK;
            measurementConfig.THLSettingEnabled = this.THLSettingEnabled;
            measurementConfig.THLValue = this.THLValue;
            measurementConfig.DustDetection = this.DustDetection;
            measurementConfig.STBLength = this.STBLength;
            measurementConfig.InputFilter = this.InputFilter;
            measurementConfig.CalibrationRange = this.CalibrationRange;
            measurementConfig.PresetRange = this.PresetRange;

            // The list is rebuilt on every save, so the file always holds exactly twenty entries
            // in set order 0 to 19. The load loop relies on that layout because it indexes entries
            // by position.
            measurementConfig.ParametersetInfos = new List<ParametersetInfo>();
            ParametersetInfo PSInfo = null;
            for (int ii = 0; ii < 20; ii++)
            {
                PSInfo = new ParametersetInfo();
                PSInfo.MeasurementOverview = ParameterSets[ii].MeasurementOverview;
                PSInfo.StartEdge = ParameterSets[ii].StartEdge;
                PSInfo.EndEdge = ParameterSets[ii].EndEdge;
                PSInfo.Segments = ParameterSets[ii].Segments;
                PSInfo.NumberOfSamples = ParameterSets[ii].NumberOfSamples;
                PSInfo.SampleCalc = ParameterSets[ii].SampleCalc;
                PSInfo.RoundnessOrCylindricity = ParameterSets[ii].RoundnessOrCylindricity;
                PSInfo.AverageNumberOfTimes = ParameterSets[ii].AverageNumberOfTimes;
                PSInfo.AverageMethod = ParameterSets[ii].AverageMethod;
                PSInfo.AbnormalValueEliminationCount = ParameterSets[ii].AbnormalValueEliminationCount;
                PSInfo.AbnormalValueEliminationUpperLimit = ParameterSets[ii].AbnormalValueEliminationUpperLimit;
                PSInfo.AbnormalValueEliminationLowerLimit = ParameterSets[ii].AbnormalValueEliminationLowerLimit;
                PSInfo.JudgeMethodUpperLimit = ParameterSets[ii].JudgeMethodUpperLimit;
                PSInfo.JudgeMethodLowerLimit = ParameterSets[ii].JudgeMethodLowerLimit;
                PSInfo.NominalToleranceUpperLimit = ParameterSets[ii].NominalToleranceUpperLimit;
                PSInfo.NominalToleranceLowerLimit = ParameterSets[ii].NominalToleranceLowerLimit;
                PSInfo.NominalToleranceNominal = ParameterSets[ii].NominalToleranceNominal;
                PSInfo.MultilimitsNumberOfStageSet = ParameterSets[ii].MultilimitsNumberOfStageSet;
                PSInfo.MultilimitsStageLimitL1 = ParameterSets[ii].MultilimitsStageLimitL1;
                PSInfo.MultilimitsStageLimitL2 = ParameterSets[ii].MultilimitsStageLimitL2;
                PSInfo.MultilimitsStageLimitL3 = ParameterSets[ii].MultilimitsStageLimitL3;
                PSInfo.MultilimitsStageLimitL4 = ParameterSets[ii].MultilimitsStageLimitL4;
                PSInfo.MultilimitsStageLimitL5 = ParameterSets[ii].MultilimitsStageLimitL5;
                PSInfo.MultilimitsStageLimitL6 = ParameterSets[ii].MultilimitsStageLimitL6;
                PSInfo.AnalogOutputReference = ParameterSets[ii].AnalogOutputReference;
                PSInfo.AnalogOutputScale = ParameterSets[ii].AnalogOutputScale;
                PSInfo.AutoDetectionNumberOfMeasurement = ParameterSets[ii].AutoDetectionNumberOfMeasurement;
                PSInfo.AutoDetectionInvalidTime = ParameterSets[ii].AutoDetectionInvalidTime;
                PSInfo.AutoDetectionUpperLimit = ParameterSets[ii].AutoDetectionUpperLimit;
                PSInfo.AutoDetectionLowerLimit = ParameterSets[ii].AutoDetectionLowerLimit;
                PSInfo.ParameterSetLabel = ParameterSets[ii].ParameterSetLabel;
                measurementConfig.ParametersetInfos.Add(PSInfo);
            }
            try
            {
                //ファイルへ書き出し
                System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeasurementConfig));
                // Passing false as the second argument overwrites an existing file instead of
                // appending to it. The file is written as UTF-8, the same encoding the loader uses
                // to open it.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filename, false, System.Text.Encoding.UTF8))
                {
                    serializer.Serialize(sw, measurementConfig);
                }
                bRet = true;
            }
            catch (Exception)
            {
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// 測定設定ファイルの読み込み
        /// </summary>
        /// <returns></returns>
        public bool LoadMeasurementConfigFile(string filename)
        {
            //読み込むファイルのオブジェクト作成
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(MeasurementConfig));

            // Any exception is caught and turned into false, whether it comes from a missing file,
            // malformed XML or a short ParametersetInfos list. Steps already completed before the
            // exception are not rolled back, including property assignments and controller
            // commands.
            try
            {
                //ファイルから読み込んでオブジェクトに格納
                using (System.IO.StreamReader sr = new System.IO.StreamReader(filename, System.Text.Encoding.UTF8))
                {
                    // Deserializing replaces the shared static instance. The last file loaded is
                    // therefore also the object the next save starts from.
                    measurementConfig = (MeasurementConfig)serializer.Deserialize(sr);

                    this.TransparentWork = measurementConfig.TransparentWork;
                    this.SpecificationMethod = measurementConfig.SpecificationMethod;
                    this.UltraFine = measurementConfig.UltraFine;
                    this.TwoItems = measurementConfig.TwoItems;
                    this.DetectionMethod = measurementConfig.DetectionMethod;
                    this.NumberOfScans = measurementConfig.NumberOfScans;
                    this.AveragingMethod = measurementConfig.AveragingMethod;
                    this.AbnormalValueElimination = measurementConfig.AbnormalValueElimination;
                    this.JudgeMethod = measurementConfig.JudgeMethod;
                    this.VoltageWhenNoWork = measurementConfig.VoltageWhenNoWork;

                    this.ActionOnRunSignal = measurementConfig.ActionOnRunSignal;
                    this.STBorACK = measurementConfig.STBorACK;
                    this.DustDetection = measurementConfig.DustDetection;
                    this.STBLength = measurementConfig.STBLength;

                    this.InputFilter = measurementConfig.InputFilter;
                    this.CalibrationRange = measurementConfig.CalibrationRange;
                    this.PresetRange = measurementConfig.PresetRange;

                    this.THLSettingEnabled = measurementConfig.THLSettingEnabled;

                    this.THLValue = measurementConfig.THLValue;

                    // Reads the file's entries by position 0 to 19. If the file has fewer than
                    // twenty entries, this loop throws and the method returns false, with the
                    // earlier sets already overwritten.
                    for (int ii = 0; ii < 20; ii++)
                    {
                        this.ParameterSets[ii].MeasurementOverview = measurementConfig.ParametersetInfos[ii].MeasurementOverview;
                        this.ParameterSets[ii].StartEdge = measurementConfig.ParametersetInfos[ii].StartEdge;
                        this.ParameterSets[ii].EndEdge = measurementConfig.ParametersetInfos[ii].EndEdge;
                        this.ParameterSets[ii].Segments = measurementConfig.ParametersetInfos[ii].Segments;
                        this.ParameterSets[ii].NumberOfSamples = measurementConfig.ParametersetInfos[ii].NumberOfSamples;
                        this.ParameterSets[ii].SampleCalc = measurementConfig.ParametersetInfos[ii].SampleCalc;
                        this.ParameterSets[ii].RoundnessOrCylindricity = measurementConfig.ParametersetInfos[ii].RoundnessOrCylindricity;
                        this.ParameterSets[ii].AverageNumberOfTimes = measurementConfig.ParametersetInfos[ii].AverageNumberOfTimes;
                        this.ParameterSets[ii].AverageMethod = measurementConfig.ParametersetInfos[ii].AverageMethod;
                        this.ParameterSets[ii].AbnormalValueEliminationCount = measurementConfig.ParametersetInfos[ii].AbnormalValueEliminationCount;
                        this.ParameterSets[ii].AbnormalValueEliminationUpperLimit = measurementConfig.ParametersetInfos[ii].AbnormalValueEliminationUpperLimit;
                        this.ParameterSets[ii].AbnormalValueEliminationLowerLimit = measurementConfig.ParametersetInfos[ii].AbnormalValueEliminationLowerLimit;
                        this.ParameterSets[ii].JudgeMethodUpperLimit = measurementConfig.ParametersetInfos[ii].JudgeMethodUpperLimit;
                        this.ParameterSets[ii].JudgeMethodLowerLimit = measurementConfig.ParametersetInfos[ii].JudgeMethodLowerLimit;
                        this.ParameterSets[ii].NominalToleranceUpperLimit = measurementConfig.ParametersetInfos[ii].NominalToleranceUpperLimit;
                        this.ParameterSets[ii].NominalToleranceLowerLimit = measurementConfig.ParametersetInfos[ii].NominalToleranceLowerLimit;
                        this.ParameterSets[ii].NominalToleranceNominal = measurementConfig.ParametersetInfos[ii].NominalToleranceNominal;
                        this.ParameterSets[ii].MultilimitsNumberOfStageSet = measurementConfig.ParametersetInfos[ii].MultilimitsNumberOfStageSet;
                        this.ParameterSets[ii].MultilimitsStageLimitL1 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL1;
                        this.ParameterSets[ii].MultilimitsStageLimitL2 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL2;
                        this.ParameterSets[ii].MultilimitsStageLimitL3 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL3;
                        this.ParameterSets[ii].MultilimitsStageLimitL4 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL4;
                        this.ParameterSets[ii].MultilimitsStageLimitL5 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL5;
                        this.ParameterSets[ii].MultilimitsStageLimitL6 = measurementConfig.ParametersetInfos[ii].MultilimitsStageLimitL6;
                        this.ParameterSets[ii].AnalogOutputReference = measurementConfig.ParametersetInfos[ii].AnalogOutputReference;
                        this.ParameterSets[ii].AnalogOutputScale = measurementConfig.ParametersetInfos[ii].AnalogOutputScale;
                        this.ParameterSets[ii].AutoDetectionNumberOfMeasurement = measurementConfig.ParametersetInfos[ii].AutoDetectionNumberOfMeasurement;
                        this.ParameterSets[ii].AutoDetectionInvalidTime = measurementConfig.ParametersetInfos[ii].AutoDetectionInvalidTime;
                        this.ParameterSets[ii].AutoDetectionUpperLimit = measurementConfig.ParametersetInfos[ii].AutoDetectionUpperLimit;
                        this.ParameterSets[ii].AutoDetectionLowerLimit = measurementConfig.ParametersetInfos[ii].AutoDetectionLowerLimit;
                        this.ParameterSets[ii].ParameterSetLabel = measurementConfig.ParametersetInfos[ii].ParameterSetLabel;
                    }
                    // Set numbers are not stored in the file. The main and sub numbers this model
                    // already holds decide which loaded set supplies the overview values and the
                    // zero-run permission.
                    this.MainMeasurementOverview = this.ParameterSets[this.MainParameterSetNo].MeasurementOverview;
                    if (this.SubParameterSetNo != null) { this.SubMeasurementOverview = this.ParameterSets[(int)this.SubParameterSetNo].MeasurementOverview; }
                    else { this.SubMeasurementOverview = null; }
                    this.IsZeroRun = this.ParameterSets[this.MainParameterSetNo].ZeroRun_Allowed;

                    //開始エッジ・終了エッジ時の自動調整処理 開始
                    this.Send_Transparent_Fine_Edge(false);
                    //開始エッジ・終了エッジ時の自動調整処理 終了

                    this.Send_TwoItems(false);

                    // Like the two calls above, each Send here gets false, so it only writes to
                    // the controller. A single GetProperties and GetPropertiesCommon2 pass further
                    // down reads everything back once, instead of after every command.
                    this.Send_DetectionMethod(false);
                    this.Send_NumberOfScans(false);
                    this.Send_AveragingMethod(false);
                    this.Send_AbnormalValueElimination(false);
                    this.Send_JudgeMethod(false);
                    this.Send_VoltageWhenNoWork(false);
                    this.Send_ActionOnRunSignal(false);
                    this.Send_STBorACK(false);
                    this.Send_THLSettingEnabled(false);
                    this.Send_THLValue(false);
                    this.Send_DustDetection(false);
                    this.Send_STBLength(false);
                    this.Send_InputFilter(false);
                    this.Send_CalibrationRange(false);
                    this.Send_PresetRange(false);

                    // Writing back a set's conditions needs that set selected on the controller.
                    // The current selection is saved first and restored after the loop: with set 3
                    // active, sets 0 to 19 are selected in turn and then set 3 again.
                    int save_P;
                    int n;
                    save_P = TheCommander.GCOND_P();
                    for (n = 0; n <= 19; n++)
                    {
                        TheCommander.SCOND_P(n);
                        this.ParameterSets[n].WriteBackParametersetCondition();
                    }
                    TheCommander.SCOND_P(save_P);

                    // Reading back after all the writes leaves the bound properties holding the
                    // controller's values, not just the values from the file.
                    this.GetProperties();
                    this.GetPropertiesCommon2();

                    GetPreset();
                    GetOffset();
                    GetLightAmountMemoryEnabled();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 保存済みの測定設定ファイルをLSMへ書き戻す
        /// </summary>
        public void WriteBackLSMSettingsFromLSM()
        {
            // Looks for a per-controller folder under the common documents folder, named after
            // ControllerSerialNo, so each controller has its own saved file. If the folder is
            // missing, nothing is loaded; in either case the load's success flag is ignored.
            if (Rebooting) { return; }
            string folder = string.Format("{0}\\{1}\\{2}", Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), "Mivorio\\LSMPAK\\3.0\\ProgramData", ControllerSerialNo);
            if (System.IO.Directory.Exists(folder))
            {
                string filename = string.Format("{0}\\{1}", folder, "MeasurementConfig.xml");
                LoadMeasurementConfigFile(filename);
            }
        }

        /// <summary>
        /// Reference snapshot of the twenty sets. UpdateParameterSetsRef and CopyParameterset fill
        /// it with clones, and IsEqualsParameterSet compares the live sets against it.
        /// </summary>
        public ParameterSetModel[] ParameterSetsRef
        {
            get { return _ParameterSetsRef; }
            set
            {
                SetProperty(ref _ParameterSetsRef, value);
            }
        }
        private ParameterSetModel[] _ParameterSetsRef;

        /// <summary>
        /// パラメータセットの比較用メソッド
        /// </summary>
        public void IsEqualsParameterSet()
        {
            // Compares each live set with its reference clone and marks differing sets ADJUSTED.
            // IsParametersetAutoAdjusted ends true if at least one set is marked, whether the mark
            // is new or left from an earlier call.
            bool bRet = true;
            IsParametersetAutoAdjusted = false;

            for (int i = 0; i < 20; i++)
            {
                // An ADJUSTED mark persists: the set is skipped here and keeps its mark until
                // ClearAutoAdjustStatus resets all marks, or CopyParameterset resets the mark of
                // its target set.
                if (ParameterSets[i].ParameterSetAutoAdjust == enumParameterSetAutoAdjust.ADJUSTED)
                {
                    //パラメータセットの自動調整がなされている場合、パラメータセットの異同比較を行わない
                    IsParametersetAutoAdjusted = true;
                    continue;
                }
                // This line assigns rather than using &=, which restarts the result for each set.
                // A differing set therefore never marks the sets after it.
                bRet = object.Equals(ParameterSetsRef[i].StartEdge, ParameterSets[i].StartEdge);
                bRet &= object.Equals(ParameterSetsRef[i].EndEdge, ParameterSets[i].EndEdge);
                // Segments are compared only in segment specification mode, and only when both
                // lists exist; if either is null, segments play no part. Lists of different length
                // count as a difference, and lists of equal length are compared element by element
                // with object.Equals.
                if (SpecificationMethod == enumSpecificationMethod.Segment)
                {
                    if ((ParameterSetsRef[i].Segments != null) && (ParameterSets[i].Segments != null))
                    {
                        var CountIsEqual = object.Equals(ParameterSetsRef[i].Segments.Count, ParameterSets[i].Segments.Count);
                        if (CountIsEqual)
                        {
                            bool SegmentIsEqual = true;
                            for (int j = 0; j < ParameterSets[i].Segments.Count; j++)
                            {
                                SegmentIsEqual &= object.Equals(ParameterSetsRef[i].Segments[j], ParameterSets[i].Segments[j]);
                            }
                            bRet &= SegmentIsEqual;
                        }
                        else
                        {
                            bRet &= CountIsEqual;
                        }
                    }
                }
                // These remaining fields are compared in every mode. A difference in any one of
                // them makes bRet false and the set ADJUSTED, for example a sample count of 512
                // against a reference of 256.
                bRet &= object.Equals(ParameterSetsRef[i].NumberOfAveraging, ParameterSets[i].NumberOfAveraging);
                bRet &= object.Equals(ParameterSetsRef[i].NumberOfSamples, ParameterSets[i].NumberOfSamples);
                bRet &= object.Equals(ParameterSetsRef[i].SampleCalc, ParameterSets[i].SampleCalc);
                bRet &= object.Equals(ParameterSetsRef[i].RoundnessOrCylindricity, ParameterSets[i].RoundnessOrCylindricity);
                bRet &= object.Equals(ParameterSetsRef[i].MeasurementOverview, ParameterSets[i].MeasurementOverview);
                if (bRet)
                {
                    ParameterSets[i].ParameterSetAutoAdjust = enumParameterSetAutoAdjust.NONE;
                }
                else
                {
                    ParameterSets[i].ParameterSetAutoAdjust = enumParameterSetAutoAdjust.ADJUSTED;
                    IsParametersetAutoAdjusted = true;
                }
            }
        }

        /// <summary>
        /// 自動調整表示のクリア
        /// </summary>
        public void ClearAutoAdjustStatus()
        {
            // Resets every set's mark and the summary flag but leaves the reference snapshot
            // alone. The next comparison still measures against the old baseline.
            for (int i = 0; i < 20; i++)
            {
                ParameterSets[i].ParameterSetAutoAdjust = enumParameterSetAutoAdjust.NONE;
            }
            IsParametersetAutoAdjusted = false;
        }

        /// <summary>
        /// 最新化されたパラメータセットの確保用配列
        /// </summary>
        public void UpdateParameterSetsRef()
        {
            // Stores a Clone of each live set as the new baseline for IsEqualsParameterSet and
            // clears the summary flag. The per-set ADJUSTED marks stay as they are.
            for (int i = 0; i < 20; i++)
            {
                ParameterSetsRef[i] = ParameterSets[i].Clone();
            }
            IsParametersetAutoAdjusted = false;
        }

        /// <summary>
        /// バラメータセットのコピー処理
        /// </summary>
        /// <param name="n"></param>
        public void CopyParameterset(int n)
        {
            // Copies the set being edited onto set n in three steps. A Clone of the edit set
            // receives n's condition through SetParametersetConditionAll, then set n is read again
            // with GetParametersetCondition. The clone stays in ParameterSetsTemp until the next
            // copy.
            ParameterSetsTemp = null;
            ParameterSetsTemp = ParameterSets[EditParameterSetNo].Clone();
            //パラメータセットのコピー先情報をコピー元情報にセットする
            ParameterSetsTemp.SetParametersetConditionAll(n);
            //コピー先設定をLSMから取得する
            ParameterSets[n].GetParametersetCondition(n);

            //自動調整フラグを「自動調整なし」にセットする
            ParameterSets[n].ParameterSetAutoAdjust = enumParameterSetAutoAdjust.NONE;

            // The whole reference snapshot is rebuilt after the copy. IsEqualsParameterSet then
            // treats the copied values as the new baseline instead of reporting them as an
            // adjustment.
            for (int i = 0; i < 20; i++)
            {
                ParameterSetsRef[i] = ParameterSets[i].Clone();
            }
        }

        /// <summary>
        /// Holds the clone made by the last CopyParameterset call; it is null after construction.
        /// </summary>
        public ParameterSetModel ParameterSetsTemp
        {
            get { return _ParameterSetsTemp; }
            set
            {
                SetProperty(ref _ParameterSetsTemp, value);
            }
        }
        private ParameterSetModel _ParameterSetsTemp;

        public Commander.enumLengthUnit LengthUnit
        {
            get { return _LengthUnit; }
            set { SetProperty(ref _LengthUnit, value); }
        }
        private Commander.enumLengthUnit _LengthUnit;
        /// <summary>
        /// Number of the main set, used directly as an index into ParameterSets, so it must stay
        /// within 0 to 19. In two-item mode LoadLSMSettingsFromLSM keeps it as the lower number of
        /// the pair.
        /// </summary>
        public int MainParameterSetNo
        {
            get { return _MainParameterSetNo; }
            set { SetProperty(ref _MainParameterSetNo, value); }
        }
        private int _MainParameterSetNo;
        /// <summary>
        /// The paired set number in two-item mode, null otherwise. Code in this class casts it to
        /// int only after a null check or inside a TwoItems branch.
        /// </summary>
        public int? SubParameterSetNo
        {
            get { return _SubParameterSetNo; }
            set
            {
                SetProperty(ref _SubParameterSetNo, value);
            }
        }
        /// <summary>
        /// Starts at 0 rather than null. LoadLSMSettingsFromLSM replaces it with the pair number,
        /// or with null outside two-item mode.
        /// </summary>
        private int? _SubParameterSetNo = 0;
        public ParameterSetModel.enumMeasurementOverview MainMeasurementOverview
        {
            get { return _MainMeasurementOverview; }
            set
            {
                SetProperty(ref _MainMeasurementOverview, value);
            }
        }
        private ParameterSetModel.enumMeasurementOverview _MainMeasurementOverview = ParameterSetModel.enumMeasurementOverview.Other;
        public ParameterSetModel.enumMeasurementOverview? SubMeasurementOverview
        {
            get { return _SubMeasurementOverview; }
            set
            {
                SetProperty(ref _SubMeasurementOverview, value);
            }
        }
        private ParameterSetModel.enumMeasurementOverview? _SubMeasurementOverview = ParameterSetModel.enumMeasurementOverview.Other;
        /// <summary>
        /// Calibration values of the chosen set. When HighCal has no value, the set is treated as
        /// not calibrated.
        /// </summary>
        public decimal? HighCal
        {
            get { return _HighCal; }
            set
            {
                SetProperty(ref _HighCal, value);
            }
        }
        private decimal? _HighCal;
        public decimal? LowCal
        {
            get { return _LowCal; }
            set
            {
                SetProperty(ref _LowCal, value);
            }
        }
        private decimal? _LowCal;
        public bool IsCalibrated
        {
            get { return _IsCalibrated; }
            set
            {
                SetProperty(ref _IsCalibrated, value);
            }
        }
        private bool _IsCalibrated = false;

        /// <summary>
        /// Declared nullable, but Send_THLValue reads .Value, so it must hold a number before that
        /// method runs.
        /// </summary>
        public decimal? THLValue
        {
            get { return _THLValue; }
            set
            {
                SetProperty(ref _THLValue, value);
            }
        }
        private decimal? _THLValue = 0.00M;

        public string ControllerModelName
        {
            get { return _ControllerModelName; }
            set { SetProperty(ref _ControllerModelName, value); }
        }
        private string _ControllerModelName = "";

        public string SensorModelName
        {
            get { return _SensorModelName; }
            set { SetProperty(ref _SensorModelName, value); }
        }
        private string _SensorModelName = "";

        public string NetIFModelName
        {
            get { return _NetIFModelName; }
            set
            {
                SetProperty(ref _NetIFModelName, value);
            }
        }
        private string _NetIFModelName = "";

        public bool NetIFisConnected
        {
            get { return _NetIFisConnected; }
            set
            {
                SetProperty(ref _NetIFisConnected, value);
            }
        }
        private bool _NetIFisConnected = false;

        /// <summary>
        /// GetProperties recomputes all the *_Allowed flags from the controller's function table.
        /// They are only read from the device and are never sent back.
        /// </summary>
        public bool TransparentWork_Allowed
        {
            get { return _TransparentWork_Allowed; }
            set
            {
                SetProperty(ref _TransparentWork_Allowed, value);
            }
        }
        private bool _TransparentWork_Allowed = false;
        public bool EdgeManual_Allowed
        {
            get { return _EdgeManual_Allowed; }
            set
            {
                SetProperty(ref _EdgeManual_Allowed, value);
            }
        }
        private bool _EdgeManual_Allowed = false;
        public bool EdgeAuto_Allowed
        {
            get { return _EdgeAuto_Allowed; }
            set { SetProperty(ref _EdgeAuto_Allowed, value); }
        }
        private bool _EdgeAuto_Allowed = false;
        public bool UltraFine_Allowed
        {
            get { return _UltraFine_Allowed; }
            set
            {
                SetProperty(ref _UltraFine_Allowed, value);
            }
        }
        private bool _UltraFine_Allowed = false;
        public bool TwoItems_Allowed
        {
            get { return _TwoItems_Allowed; }
            set
            {
                SetProperty(ref _TwoItems_Allowed, value);
            }
        }
        private bool _TwoItems_Allowed = false;
        public bool WorkDetection_Allowed
        {
            get { return _WorkDetection_Allowed; }
            set
            {
                SetProperty(ref _WorkDetection_Allowed, value);
            }
        }
        private bool _WorkDetection_Allowed = false;
        public bool NumberOfScans_Allowed
        {
            get { return _NumberOfScans_Allowed; }
            set
            {
                SetProperty(ref _NumberOfScans_Allowed, value);
            }
        }
        private bool _NumberOfScans_Allowed = false;
        public bool MovingAverage_Allowed
        {
            get { return _MovingAverage_Allowed; }
            set
            {
                SetProperty(ref _MovingAverage_Allowed, value);
            }
        }
        private bool _MovingAverage_Allowed = false;
        public bool AbnormalValueElimination_Allowed
        {
            get { return _AbnormalValueElimination_Allowed; }
            set
            {
                SetProperty(ref _AbnormalValueElimination_Allowed, value);
            }
        }
        private bool _AbnormalValueElimination_Allowed = false;

        /// <summary>
        /// "Function Table"から番条件を取得
        /// </summary>
        public void GetProperties()
        {
            // Reads the mode-level settings and the function table, then works out which features
            // can be switched on in the current combination.
            if (Rebooting) { return; }

            //開始エッジ・終了エッジ時の自動調整処理 開始
            Send_G_EDG_T();
            //開始エッジ・終了エッジ時の自動調整処理 終了

            TwoItems = TheCommander.GCOND_SUBMEAS();

            DetectionMethod = TheCommander.GAUT_T();
            // With position detection the scan count is not read from the controller. It is forced
            // to N1, and scan count editing is disabled further down.
            if (DetectionMethod == enumDetectionMethod.Position) { NumberOfScans = enumNumberOfScans.N1; }
            else { NumberOfScans = TheCommander.GAUT_C(); }
            AveragingMethod = TheCommander.GCOND_AVEA();
            AbnormalValueElimination = TheCommander.GABO_T();
            JudgeMethod = TheCommander.GJDG_T();

            // Full limits the comparison to the seven features this model tracks. Bits outside it
            // are ignored in every Allowed test below.
            enumFunctionFlags Full = (enumFunctionFlags)0;
            Full |= enumFunctionFlags.TransparetWork;
            Full |= enumFunctionFlags.EdgeManual;
            Full |= enumFunctionFlags.UltraFine;
            Full |= enumFunctionFlags.TwoItem;
            Full |= enumFunctionFlags.WorkDetection;
            Full |= enumFunctionFlags.MovingAverage;
            Full |= enumFunctionFlags.AbnormalValueElimination;

            enumFunctionFlags Transparent = TheCommander.GFUNC(enumFunctions.GT_TransparetWork).FunctionFlags;
            enumFunctionFlags EdgeManual = TheCommander.GFUNC(enumFunctions.GT_EdgeManual).FunctionFlags;
            enumFunctionFlags EdgeAuto = TheCommander.GFUNC(enumFunctions.GT_EdgeAuto).FunctionFlags;
            enumFunctionFlags UltraFine = TheCommander.GFUNC(enumFunctions.GT_UltraFine).FunctionFlags;
            enumFunctionFlags TwoItemsFlags = TheCommander.GFUNC(enumFunctions.GT_TwoItems).FunctionFlags;
            enumFunctionFlags WorkDetection = TheCommander.GFUNC(enumFunctions.GT_WorkDetection).FunctionFlags;
            enumFunctionFlags MovingAverage = TheCommander.GFUNC(enumFunctions.GT_MovingAverage).FunctionFlags;
            enumFunctionFlags AbnormalValueEliminationFlags = TheCommander.GFUNC(enumFunctions.GT_AbnormalValueElimination).FunctionFlags;

            // Current holds the functions active now. For each feature, the FunctionFlags returned
            // by GFUNC give the bits it is tested against.
            enumFunctionFlags Current = TheCommander.GFUNC(enumFunctions.Current).FunctionFlags;

            // When the automatic edge bit is present, the manual edge bit ends up set as well. Any
            // feature tested against manual edge is then also blocked under automatic edge.
            if (Current.HasFlag(enumFunctionFlags.EdgeAuto))
            {
                Current &= ~enumFunctionFlags.EdgeManual;
                Current |= enumFunctionFlags.EdgeManual;
            }

            // A feature is allowed when Current shares no bit with that feature's flags inside
            // Full. For example, if Current has the UltraFine bit and the transparent entry
            // includes UltraFine, the AND is non-zero and TransparentWork_Allowed becomes false.
            TransparentWork_Allowed = (((int)Current & (int)Transparent & (int)Full) == 0);
            EdgeManual_Allowed = (((int)Current & (int)EdgeManual & (int)Full) == 0);
            EdgeAuto_Allowed = (((int)Current & (int)EdgeAuto & (int)Full) == 0);
            UltraFine_Allowed = (((int)Current & (int)UltraFine & (int)Full) == 0);
            TwoItems_Allowed = (((int)Current & (int)TwoItemsFlags & (int)Full) == 0);
            WorkDetection_Allowed = (((int)Current & (int)WorkDetection & (int)Full) == 0);
            MovingAverage_Allowed = (((int)Current & (int)MovingAverage & (int)Full) == 0);
            AbnormalValueElimination_Allowed = (((int)Current & (int)AbnormalValueEliminationFlags & (int)Full) == 0);

            // The scan count can be edited only in diameter detection, which matches the forced N1
            // for position detection above.
            NumberOfScans_Allowed = DetectionMethod == enumDetectionMethod.Diameter;
        }

        public int VoltageWhenNoWork
        {
            get { return _VoltageWhenNoWork; }
            set
            {
                SetProperty(ref _VoltageWhenNoWork, value);
            }
        }
        private int _VoltageWhenNoWork;

        public Commander.enumRunType ActionOnRunSignal
        {
            get { return _ActionOnRunSignal; }
            set
            {
                SetProperty(ref _ActionOnRunSignal, value);
            }
        }
        private Commander.enumRunType _ActionOnRunSignal;

        public Commander.enumSTBorACK STBorACK
        {
            get { return _STBorACK; }
            set
            {
                SetProperty(ref _STBorACK, value);
            }
        }
        private Commander.enumSTBorACK _STBorACK;

        public LSMModel.enumEnabledSelection THLSettingEnabled
        {
            get { return _THLSettingEnabled; }
            set
            {
                SetProperty(ref _THLSettingEnabled, value);
            }
        }
        private LSMModel.enumEnabledSelection _THLSettingEnabled = LSMModel.enumEnabledSelection.DISABLE;

        public LSMModel.enumEnabledSelection DustDetection
        {
            get { return _DustDetection; }
            set
            {
                SetProperty(ref _DustDetection, value);
            }
        }
        private LSMModel.enumEnabledSelection _DustDetection = LSMModel.enumEnabledSelection.DISABLE;

        public Commander.enumSTBLength STBLength
        {
            get { return _STBLength; }
            set
            {
                SetProperty(ref _STBLength, value);
            }
        }
        private Commander.enumSTBLength _STBLength;

        public Commander.enumInFilter InputFilter
        {
            get { return _InputFilter; }
            set
            {
                SetProperty(ref _InputFilter, value);
            }
        }
        private Commander.enumInFilter _InputFilter = Commander.enumInFilter._5ms;

        public Commander.enumCalibrationRange CalibrationRange
        {
            get { return _CalibrationRange; }
            set
            {
                SetProperty(ref _CalibrationRange, value);
            }
        }
        private Commander.enumCalibrationRange _CalibrationRange = Commander.enumCalibrationRange.AllParametersetPair;

        public Commander.enumPresetRange PresetRange
        {
            get { return _PresetRange; }
            set
            {
                SetProperty(ref _PresetRange, value);
            }
        }
        private Commander.enumPresetRange _PresetRange;

        /// <summary>
        /// 入出力・補助機能の設定をLSMから取得する
        /// </summary>
        public void GetPropertiesCommon2()
        {
            // Reads the I/O and auxiliary settings. The controller returns booleans for THL and
            // dust detection, and these are converted to enumEnabledSelection for binding.
            if (Rebooting) { return; }
            VoltageWhenNoWork = TheCommander.GEXIO_AN_OUTE();
            ActionOnRunSignal = TheCommander.GEXIO_RUN_T();
            STBorACK = TheCommander.GEXIO_ACK_T();
            if (TheCommander.GEDG_THL_E()) { THLSettingEnabled = enumEnabledSelection.ENABLE; }
            else { THLSettingEnabled = enumEnabledSelection.DISABLE; }
            THLValue = TheCommander.GEDG_THL_5c00();
            if (TheCommander.GCOND_DIRT()) { DustDetection = enumEnabledSelection.ENABLE; }
            else { DustDetection = enumEnabledSelection.DISABLE; }
            STBLength = TheCommander.GEXIO_STB_T();
            InputFilter = TheCommander.GEXIO_IN_FILTER();
            CalibrationRange = TheCommander.GCAL_R();
            PresetRange = TheCommander.GPST_R();
        }

        /// <summary>
        /// プリセット設定をLSMから取得する
        /// </summary>
        public void GetPreset()
        {
            if (Rebooting) { return; }
            // The whole preset record is kept, and its three fields are copied into separate bound
            // properties. Send_PresetOn later reads the direction and value back from those
            // properties.
            PresetSettings = TheCommander.GPST();
            PresetDirection = PresetSettings.PresetDirection;
            PresetIsEnabled = PresetSettings.IsEnabled;
            PresetValue = PresetSettings.PresetValue;
        }

        /// <summary>
        /// オフセット設定をLSMから取得する
        /// </summary>
        public void GetOffset()
        {
            if (Rebooting) { return; }
            // Works the same way as GetPreset: the offset record is kept whole and its two fields
            // are unpacked into bound properties.
            OffsetSettings = TheCommander.GOST_V();
            OffsetIsEnabled = OffsetSettings.IsEnabled;
            OffsetValue = OffsetSettings.OffsetValue;
        }

        /// <summary>
        /// 光量メモリ機能の有効/無効をLSMから取得する
        /// </summary>
        public void GetLightAmountMemoryEnabled()
        {
            if (Rebooting) { return; }
            LightAmountMemoryEnabled = TheCommander.GLIGHT_E().Value;
        }

        /// <summary>
        /// Each Send_ method writes one backing field to the controller. With reGetProperty true,
        /// the default, the whole I/O group is then read back so the UI shows the device's values.
        /// The loader passes false so it can read back once at the end.
        /// </summary>
        public void Send_VoltageWhenNoWork(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SEXIO_AN_OUTE(_VoltageWhenNoWork);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_ActionOnRunSignal(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SEXIO_RUN_T(_ActionOnRunSignal);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_STBorACK(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SEXIO_ACK_T(_STBorACK);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        /// <summary>
        /// IsEnabled starts false, so any value other than ENABLE is sent as disabled.
        /// </summary>
        public void Send_THLSettingEnabled(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            bool IsEnabled = false;
            if (THLSettingEnabled == enumEnabledSelection.ENABLE) { IsEnabled = true; }
            else if (THLSettingEnabled == enumEnabledSelection.DISABLE) { IsEnabled = false; }
            TheCommander.SEDG_THL_E(IsEnabled);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_THLValue(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            // .Value throws InvalidOperationException when THLValue is null, so a value must be
            // set first.
            TheCommander.SEDG_THL_5c00(_THLValue.Value);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        /// <summary>
        /// Converts the enum to a bool the same way Send_THLSettingEnabled does before calling
        /// SCOND_DIRT.
        /// </summary>
        public void Send_DustDetection(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            bool IsEnabled = false;
            if (DustDetection == enumEnabledSelection.ENABLE) { IsEnabled = true; }
            else if (DustDetection == enumEnabledSelection.DISABLE) { IsEnabled = false; }
            TheCommander.SCOND_DIRT(IsEnabled);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_STBLength(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SEXIO_STB_T(_STBLength);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_InputFilter(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SEXIO_IN_FILTER(_InputFilter);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_CalibrationRange(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SCAL_R(_CalibrationRange);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        public void Send_PresetRange(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SPST_R(_PresetRange);
            if (reGetProperty) { GetPropertiesCommon2(); }
        }

        /// <summary>
        /// Refreshes HighCal, LowCal and IsCalibrated for the chosen set. A reading without a high
        /// value counts as not calibrated.
        /// </summary>
        public void Get_CurrentPSCalibrationInfo()
        {
            if (Rebooting) { return; }
            // In two-item mode the set chosen by ParametersetMAINorSUB is selected temporarily,
            // and the original selection is restored at the end. Outside two-item mode the main
            // set is used.
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                // The set is selected only when it differs from the active one, and the restore at
                // the end uses the same test. No selection command is sent when the two already
                // match.
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            HighCal = TheCommander.GCAL_H();
            LowCal = TheCommander.GCAL_L();
            IsCalibrated = HighCal.HasValue ? true : false;
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }

        }
        public ParameterSetModel[] ParameterSets
        {
            get { return _ParameterSets; }
            set { SetProperty(ref _ParameterSets, value); }
        }
        private ParameterSetModel[] _ParameterSets;

        public string LSMItemID
        {
            get { return _LSMItemID; }
            set { SetProperty(ref _LSMItemID, value); }
        }
        private string _LSMItemID = "";

        public bool IsFatal
        {
            get { return _IsFatal; }
            set
            {
                SetProperty(ref _IsFatal, value);
            }
        }
        private bool _IsFatal = false;


        public bool NetIFisInstallled
        {
            get { return _NetIFisInstallled; }
            set
            {
                SetProperty(ref _NetIFisInstallled, value);
            }
        }
        private bool _NetIFisInstallled = false;

        public string SensorSerialNo
        {
            get { return _SensorSerialNo; }
            set { SetProperty(ref _SensorSerialNo, value); }
        }
        private string _SensorSerialNo = "";

        public string NetIFSerialNo
        {
            get { return _NetIFSerialNo; }
            set { SetProperty(ref _NetIFSerialNo, value); }
        }
        private string _NetIFSerialNo = "";

        public string ControllerModelCode
        {
            get { return _ControllerModelCode; }
            set { SetProperty(ref _ControllerModelCode, value); }
        }
        private string _ControllerModelCode = "";

        public string SensorModelCode
        {
            get { return _SensorModelCode; }
            set { SetProperty(ref _SensorModelCode, value); }
        }
        private string _SensorModelCode = "";

        public string NetIFModelCode
        {
            get { return _NetIFModelCode; }
            set
            {
                SetProperty(ref _NetIFModelCode, value);
            }
        }
        private string _NetIFModelCode = "";


        /// <summary>
        /// ラベル名をLSMに送る
        /// </summary>
        public void Send_LSMLabelName()
        {
            // Sends the label field as it stands. No read-back follows, so LSMLabel keeps the text
            // that was sent.
            if (Rebooting) { return; }
            TheCommander.SCOND_S_NAME(_LSMLabel);
        }

        /// <summary>
        /// 校正クリアを送る。
        /// </summary>
        public void Send_ClearCAL()
        {
            // Clears calibration on the chosen set. Outside two-item mode nothing is selected, so
            // the clear acts on whichever set the controller already has selected. In two-item
            // mode with SUB chosen, sub 7 with set 2 active is selected, cleared, and then set 2
            // is selected again.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            TheCommander.PCAL_C();
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
        }

        /// <summary>
        /// 高早校正の値をLSMに送る
        /// </summary>
        public int Send_HighCAL()
        {
            // Sends the high calibration value to the chosen set, using the same temporary
            // selection as Send_ClearCAL.
            if (Rebooting) { return int.MinValue; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            // The controller's result code is returned to the caller. int.MinValue at the top
            // marks a call skipped because of a reboot.
            int retValue = TheCommander.PCAL_H(_HighCal);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            return retValue;
        }

        /// <summary>
        /// 低早校正の値をLSMに送る
        /// </summary>
        public int Send_LowCAL()
        {
            // Follows the same selection and return rules as Send_HighCAL, but sends the low
            // value. It returns int.MinValue when skipped, otherwise the controller's code.
            if (Rebooting) { return int.MinValue; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            int retValue = TheCommander.PCAL_L(_LowCal);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            return retValue;
        }

        /// <summary>
        /// プリセット値及びオフセット値をLSMから取得する
        /// </summary>
        public void Get_CurrentPSPresetOffsetInfo()
        {
            // Reads the preset and offset records of the chosen set into the bound properties. In
            // two-item mode it selects the set temporarily, as the other per-set methods do.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            PresetSettings = TheCommander.GPST();
            PresetDirection = PresetSettings.PresetDirection;
            PresetIsEnabled = PresetSettings.IsEnabled;
            PresetValue = PresetSettings.PresetValue;
            OffsetSettings = TheCommander.GOST_V();
            OffsetIsEnabled = OffsetSettings.IsEnabled;
            OffsetValue = OffsetSettings.OffsetValue;
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }

        }

        /// <summary>
        /// プリセット機能のオン/オフ値をSend
        /// </summary>
        public async Task Send_PresetOff()
        {
            // Turns preset off on the chosen set, then stores the parameter conditions. The
            // selection is restored before the store, so the store runs with the original set
            // selected.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            PresetIsEnabled = false;
            TheCommander.PPST_T(PresetIsEnabled);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            await Send_StoreParameterCondition_Async();
        }
        /// <summary>
        /// プリセット機能のオン/オフ値をSend
        /// </summary>
        public async Task Send_PresetOn()
        {
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            // The direction and value are sent before preset is switched on, so enabling uses the
            // values currently held in PresetDirection and PresetValue.
            TheCommander.SPST(PresetDirection, PresetValue);
            PresetIsEnabled = true;
            TheCommander.PPST_T(PresetIsEnabled);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            await Send_StoreParameterCondition_Async();
        }
        /// <summary>
        /// プリセット機能のオン/オフ値をプロパティ
        /// </summary>
        public bool PresetIsEnabled
        {
            get { return _PresetIsEnabled; }
            set
            {
                SetProperty(ref _PresetIsEnabled, value);
            }
        }
        private bool _PresetIsEnabled = false;
        /// <summary>
        /// プリセット値をプロパティ
        /// </summary>
        public decimal PresetValue
        {
            get { return _PresetValue; }
            set
            {
                SetProperty(ref _PresetValue, value);
            }
        }
        private decimal _PresetValue = 0.0M;

        public Commander.enumPresetDirection PresetDirection
        {
            get { return _PresetDirection; }
            set
            {
                SetProperty(ref _PresetDirection, value);
            }
        }
        private Commander.enumPresetDirection _PresetDirection = Commander.enumPresetDirection.Plus;

        /// <summary>
        /// プリセット情報のプロパティ
        /// </summary>
        public Commander.classPresetSettings PresetSettings
        {
            get { return _PresetSettings; }
            set
            {
                SetProperty(ref _PresetSettings, value);
            }
        }
        private Commander.classPresetSettings _PresetSettings;

        /// <summary>
        /// オフセット機能のオン/オフ値をSend
        /// </summary>
        public async Task Send_OffsetOff()
        {
            // Turns offset off on the chosen set, restores the selection and then stores the
            // conditions, in the same order as Send_PresetOff.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            OffsetIsEnabled = false;
            TheCommander.POST_T(OffsetIsEnabled);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            await Send_StoreParameterCondition_Async();
        }
        /// <summary>
        /// オフセット機能のオン/オフ値をSend
        /// </summary>
        public async Task Send_OffsetOn()
        {
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            int ParameterSetNo = MainParameterSetNo;
            if (TwoItems)
            {
                if (ParametersetMAINorSUB == enumParametersetMAINorSUB.MAIN)
                {
                    ParameterSetNo = MainParameterSetNo;
                }
                else
                {
                    ParameterSetNo = (int)SubParameterSetNo;
                }
                if (save_P != ParameterSetNo) { TheCommander.SCOND_P(ParameterSetNo); }
            }
            // The offset value is sent before enabling, in the same order as Send_PresetOn.
            TheCommander.SOST_V(OffsetValue);
            OffsetIsEnabled = true;
            TheCommander.POST_T(OffsetIsEnabled);
            if (save_P != ParameterSetNo) { TheCommander.SCOND_P(save_P); }
            await Send_StoreParameterCondition_Async();
        }
        /// <summary>
        /// オフセット機能のオン/オフ値をプロパティ
        /// </summary>
        public bool OffsetIsEnabled
        {
            get { return _OffsetIsEnabled; }
            set
            {
                SetProperty(ref _OffsetIsEnabled, value);
            }
        }
        private bool _OffsetIsEnabled = false;
        /// <summary>
        /// オフセット値をプロパティ
        /// </summary>
        public decimal OffsetValue
        {
            get { return _OffsetValue; }
            set
            {
                SetProperty(ref _OffsetValue, value);
            }
        }
        private decimal _OffsetValue = 0.0M;

        /// <summary>
        /// オフセット情報のプロパティ
        /// </summary>
        public Commander.classOffsetSettings OffsetSettings
        {
            get { return _OffsetSettings; }
            set
            {
                SetProperty(ref _OffsetSettings, value);
            }
        }
        private Commander.classOffsetSettings _OffsetSettings;

        public enumParametersetMAINorSUB ParametersetMAINorSUB
        {
            get { return _ParametersetMAINorSUB; }
            set
            {
                SetProperty(ref _ParametersetMAINorSUB, value);
            }
        }
        private enumParametersetMAINorSUB _ParametersetMAINorSUB;

        /// <summary>
        /// 光量メモリ機能の有効/無効
        /// </summary>
        public bool LightAmountMemoryEnabled
        {
            get { return _LightAmountMemoryEnabled; }
            set
            {
                SetProperty(ref _LightAmountMemoryEnabled, value);
            }
        }
        //測定・補助機能の光量メモリ機能が有効になっているか否か
        private bool _LightAmountMemoryEnabled = false;

        /// <summary>
        /// 光量メモリ制御を使用無しにする(光量Auto)
        /// </summary>
        public async Task<int> Send_LightAmountAuto()
        {
            // Returns 0 when skipped during a reboot, the same value as success. Otherwise the
            // disable result is returned as is, and the conditions are stored only when that
            // result is 0.
            if (Rebooting) { return 0; }

            int Result = 0;
            LightAmountMemoryEnabled = false;

            Result = TheCommander.SLIGHT_E(LightAmountMemoryEnabled);
            // No await comes before this point, so Thread.Sleep blocks the calling thread for 200
            // ms even though the method is async.
            Thread.Sleep(200);

            if (Result == 0)
            {
                await Send_StoreParameterCondition_Async();
            }

            return Result;
        }

        /// <summary>
        /// 光量メモリ制御を使用有りにする
        /// </summary>
        public async Task<int> Send_LightAmountMemoryEnabled()
        {
            // Turns light amount memory off, runs PLIGHT_P, then turns the memory back on, with
            // 200 ms pauses in between. The first non-zero result stops the sequence and is
            // returned. Conditions are stored only when all three commands return 0.
            if (Rebooting) { return 0; }

            int Result = 0;
            // The property is set to false first and stays false if the sequence stops early. It
            // becomes true once PLIGHT_P returns 0, even if the final enable command then fails.
            LightAmountMemoryEnabled = false;

            Result = TheCommander.SLIGHT_E(LightAmountMemoryEnabled);
            if (Result == 0)
            {
                Thread.Sleep(200);
                Result = TheCommander.PLIGHT_P();
                if (Result == 0)
                {
                    LightAmountMemoryEnabled = true;
                    Result = TheCommander.SLIGHT_E(LightAmountMemoryEnabled);
                    Thread.Sleep(200);
                    if (Result == 0)
                    {
                        await Send_StoreParameterCondition_Async();
                    }
                }
            }
            return Result;
        }


        public int LightAmountMemoryStatus
        {
            get { return _LightAmountMemoryStatus; }
            set
            {
                SetProperty(ref _LightAmountMemoryStatus, value);
            }
        }
        private int _LightAmountMemoryStatus;


        public string LSMLabel
        {
            get { return _LSMLabel; }
            set
            {
                SetProperty(ref _LSMLabel, value);
            }
        }
        private string _LSMLabel = "";

        /// <summary>
        /// Each network interface setter sends the current property and returns the controller's
        /// result code, or 0 when skipped during a reboot.
        /// </summary>
        public int Send_ControllerName()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SIFBD_DV_NAME(DeviceName);
        }

        public int Send_IPAddress()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SIFBD_IP(IPAddress);
        }

        public int Send_SubnetMask()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SIFBD_NETMASK(SubnetMask);
        }

        public int Send_DefaultGateway()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SIFBD_GATEWAY(DefaultGateway);
        }

        /// <summary>
        /// Both blink methods target the Power LED and differ only in the second argument passed to
        /// SDEBUG_LED.
        /// </summary>
        public int Send_LEDBlinkingOn()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SDEBUG_LED(Commander.enumLEDs.Power, 500);
        }

        public int Send_LEDBlinkingOff()
        {
            if (Rebooting) { return 0; }
            return TheCommander.SDEBUG_LED(Commander.enumLEDs.Power, -2);
        }

        /// <summary>
        /// Setting the current position also raises OptPosMax when the new value exceeds it, so the
        /// maximum holds the peak. For example, values 120, 180 and 150 leave the maximum at 180
        /// until Reset_OptPosMax.
        /// </summary>
        public int OptPosCurrent
        {
            get { return _OptPosCurrent; }
            set
            {
                SetProperty(ref _OptPosCurrent, value);
                if (value > OptPosMax) { OptPosMax = value; }
            }
        }
        private int _OptPosCurrent = 0;

        public int OptPosMax
        {
            get { return _OptPosMax; }
            set
            {
                SetProperty(ref _OptPosMax, value);
            }
        }
        private int _OptPosMax = 0;

        public int OptPosRange
        {
            get { return _OptPosRange; }
            set
            {
                SetProperty(ref _OptPosRange, value);
            }
        }
        private int _OptPosRange = 350;

        /// <summary>
        /// Restarts the peak from the present value rather than from zero.
        /// </summary>
        public void Reset_OptPosMax()
        {
            OptPosMax = OptPosCurrent;
        }

        /// <summary>
        /// Reads the optical position once; the parallel chart timer calls this on each tick.
        /// </summary>
        public void ParallelChart_Refresh()
        {
            if (Rebooting) { return; }
            OptPosCurrent = TheCommander.GCOND_OPT_POS();
        }
        /// <summary>
        /// Background-priority timer with a 300 ms interval, bound to the dispatcher of the thread
        /// that creates this model.
        /// </summary>
        DispatcherTimer ParallelChart_Timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(300) };
        /// <summary>
        /// The handler is removed before it is added, so repeated Start calls never attach it
        /// twice.
        /// </summary>
        public void ParallelChart_RealtimeUpdate_Start()
        {
            ParallelChart_Timer.Tick -= ParallelChart_Timer_Tick;
            ParallelChart_Timer.Tick += ParallelChart_Timer_Tick;
            ParallelChart_Timer.Start();
        }
        /// <summary>
        /// The timer is stopped while the refresh runs and started again afterwards. The next 300
        /// ms interval therefore counts from the end of the refresh.
        /// </summary>
        private void ParallelChart_Timer_Tick(object sendor, EventArgs e)
        {
            ParallelChart_Timer.Stop(); ParallelChart_Refresh(); ParallelChart_Timer.Start();
        }
        public void ParallelChart_RealtimeUpdate_Stop()
        {
            ParallelChart_Timer.Stop();
        }

        public bool InchCompatibleUnit
        {
            get { return _InchCompatibleUnit; }
            set
            {
                SetProperty(ref _InchCompatibleUnit, value);
            }
        }
        private bool _InchCompatibleUnit = false;

        public bool DeviceNameValid
        {
            get { return _DeviceNameValid; }
            set
            {
                SetProperty(ref _DeviceNameValid, value);
            }
        }
        private bool _DeviceNameValid = true;

        public bool IPAddressValid
        {
            get { return _IPAddressValid; }
            set
            {
                SetProperty(ref _IPAddressValid, value);
            }
        }
        private bool _IPAddressValid = true;

        public bool SubnetMaskValid
        {
            get { return _SubnetMaskValid; }
            set
            {
                SetProperty(ref _SubnetMaskValid, value);
            }
        }
        private bool _SubnetMaskValid = true;

        public bool DefaultGatewayValid
        {
            get { return _DefaultGatewayValid; }
            set
            {
                SetProperty(ref _DefaultGatewayValid, value);
            }
        }
        private bool _DefaultGatewayValid = true;

        public bool IFBoardSettingNG
        {
            get { return _IFBoardSettingNG; }
            set
            {
                SetProperty(ref _IFBoardSettingNG, value);
            }
        }
        private bool _IFBoardSettingNG = false; //ネットワークIF設定確定割込でコントローラに保存に失敗

        public bool IFBoardNameSettingNG
        {
            get { return _IFBoardNameSettingNG; }
            set
            {
                SetProperty(ref _IFBoardNameSettingNG, value);
            }
        }
        private bool _IFBoardNameSettingNG = false; //ネットワークIF固有名称設定確定割込

        public bool IPAddressSettingNG
        {
            get { return _IPAddressSettingNG; }
            set
            {
                SetProperty(ref _IPAddressSettingNG, value);
            }
        }
        private bool _IPAddressSettingNG = false; //ネットワークIF IPアドレス設定確定割込

        public bool SubnetMaskSettingNG
        {
            get { return _SubnetMaskSettingNG; }
            set
            {
                SetProperty(ref _SubnetMaskSettingNG, value);
            }
        }
        private bool _SubnetMaskSettingNG = false; //ネットワークIF サブネットマスク設定確定割込

        public bool DefaultGatewaySettingNG
        {
            get { return _DefaultGatewaySettingNG; }
            set
            {
                SetProperty(ref _DefaultGatewaySettingNG, value);
            }
        }
        private bool _DefaultGatewaySettingNG = false; //ネットワークIF デフォルトゲートウェイ設定確定割込

        public string DeviceEntryNo
        {
            get { return _DeviceEntryNo; }
            set
            {
                SetProperty(ref _DeviceEntryNo, value);
            }
        }
        private string _DeviceEntryNo = "0";

        public bool THLValueValid
        {
            get { return _THLValueValid; }
            set
            {
                SetProperty(ref _THLValueValid, value);
            }
        }
        private bool _THLValueValid = true;

        public string MeasurementSettingFileName
        {
            get { return _MeasurementSettingFileName; }
            set
            {
                SetProperty(ref _MeasurementSettingFileName, value);
            }
        }
        private string _MeasurementSettingFileName = "";

        public bool PresetValueValid
        {
            get { return _PresetValueValid; }
            set
            {
                SetProperty(ref _PresetValueValid, value);
            }
        }
        private bool _PresetValueValid = true;

        public bool OffsetValueValid
        {
            get { return _OffsetValueValid; }
            set
            {
                SetProperty(ref _OffsetValueValid, value);
            }
        }
        private bool _OffsetValueValid = true;

        public bool HighCalValid
        {
            get { return _HighCalValid; }
            set
            {
                SetProperty(ref _HighCalValid, value);
            }
        }
        private bool _HighCalValid = true;

        public bool LowCalValid
        {
            get { return _LowCalValid; }
            set
            {
                SetProperty(ref _LowCalValid, value);
            }
        }
        private bool _LowCalValid = true;

        /// <summary>
        /// Reads controller identity and network interface values. COMNo gets the port name only
        /// for a VCP port; any other port type shows a dash.
        /// </summary>
        public void LoadLSMSettingsFromLSM_Koga()
        {
            if (Rebooting) { return; }
            ControllerSerialNo = TheCommander.GINSP_MSERIAL();
            if (TheCommander.thePortBuffer.thePort.PortType == BasePort.enumPortType.VCP) { COMNo = ((VCPPort)TheCommander.thePortBuffer.thePort).PortName; }
            else { COMNo = "-"; }

            NetIFExist = TheCommander.GIFBD_CONNECT();
            DeviceName = TheCommander.GIFBD_DV_NAME();
            IPAddress = TheCommander.GIFBD_IP();
            SubnetMask = TheCommander.GIFBD_NETMASK();
            DefaultGateway = TheCommander.GIFBD_GATEWAY();

            SensorIsConnected = TheCommander.SensorIsConnected();
        }

        /// <summary>
        /// Reads model codes and serial numbers, then derives display values from properties loaded
        /// earlier. It must run after MainParameterSetNo, SubParameterSetNo, SensorModelName and
        /// NetIFisConnected have been set.
        /// </summary>
        public void LoadLSMSettingsFromLSM_Kaieda()
        {
            if (Rebooting) { return; }
            SensorSerialNo = TheCommander.GINSP_EEP_SENSOR_SERIAL_NO();
            NetIFSerialNo = TheCommander.GIFBD_SER_NO();
            ControllerModelCode = TheCommander.GINSP_MCODE();
            SensorModelCode = TheCommander.GINSP_EEP_SENSOR_CODE();
            NetIFModelCode = TheCommander.GIFBD_CD_PT_NO();
            MainParameterSetLabel = ParameterSets[MainParameterSetNo].ParameterSetLabel;
            if (SubParameterSetNo == null) { SubParameterSetLabel = ""; }
            else { SubParameterSetLabel = ParameterSets[(int)SubParameterSetNo].ParameterSetLabel; }
            // The EditParameterSetNo setter already assigns EditParameterSet, and the next line
            // assigns the same set again.
            EditParameterSetNo = MainParameterSetNo;
            EditParameterSet = ParameterSets[EditParameterSetNo];
            LSMItemID = ParentLSMobj.ID;
            NetIFisInstallled = NetIFisConnected;
            // "30" is tested first, so OptPosRange is 400 only for a name that contains "02" but
            // not "30". A name containing both gets 350, as does any other name.
            if (SensorModelName.Contains("30")) { OptPosRange = 350; }
            else if (SensorModelName.Contains("02")) { OptPosRange = 400; }
            else { OptPosRange = 350; }
            InchCompatibleUnit = TheCommander.GSYS_CHG_UNIT();
        }

        public bool SensorIsConnected
        {
            get { return _SensorIsConnected; }
            set
            {
                SetProperty(ref _SensorIsConnected, value);
            }
        }
        private bool _SensorIsConnected = false;

        public bool NetIFExist
        {
            get { return _NetIFExist; }
            set
            {
                SetProperty(ref _NetIFExist, value);
            }
        }
        private bool _NetIFExist = false;

        public string ControllerSerialNo
        {
            get { return _ControllerSerialNo; }
            set
            {
                SetProperty(ref _ControllerSerialNo, value);
            }
        }
        private string _ControllerSerialNo = "";

        public string COMNo
        {
            get { return _COMNo; }
            set { SetProperty(ref _COMNo, value); }
        }
        private string _COMNo = "-";

        public string DeviceName
        {
            get { return _DeviceName; }
            set { SetProperty(ref _DeviceName, value); }
        }
        private string _DeviceName = "";

        public IPAddress IPAddress
        {
            get { return _IPAddress; }
            set
            {
                SetProperty(ref _IPAddress, value);
            }
        }
        private IPAddress _IPAddress;

        public IPAddress SubnetMask
        {
            get { return _SubnetMask; }
            set
            {
                SetProperty(ref _SubnetMask, value);
            }
        }
        private IPAddress _SubnetMask;

        public IPAddress DefaultGateway
        {
            get { return _DefaultGateway; }
            set
            {
                SetProperty(ref _DefaultGateway, value);
            }
        }
        private IPAddress _DefaultGateway;

        public uint UpDownChart_UpperLimit
        {
            get { return _UpDownChart_UpperLimit; }
            set
            {
                SetProperty(ref _UpDownChart_UpperLimit, value);
            }
        }
        private uint _UpDownChart_UpperLimit = 0;

        public uint UpDownChart_LowerLimit
        {
            get { return _UpDownChart_LowerLimit; }
            set
            {
                SetProperty(ref _UpDownChart_LowerLimit, value);
            }
        }
        private uint _UpDownChart_LowerLimit = 0;

        public uint UpDownChart_NumberOfEdges
        {
            get { return _UpDownChart_NumberOfEdges; }
            set
            {
                SetProperty(ref _UpDownChart_NumberOfEdges, value);
            }
        }
        private uint _UpDownChart_NumberOfEdges = 0;

        public uint[] UpDownChart_Edges
        {
            get { return _UpDownChart_Edges; }
            set
            {
                SetProperty(ref _UpDownChart_Edges, value);
            }
        }
        /// <summary>
        /// Starts with eight slots. UpDownChart_Refresh replaces the array with one of
        /// NumberOfEdges + 1 slots, or with an empty array when the edge count is odd.
        /// </summary>
        private uint[] _UpDownChart_Edges = new uint[8];

        public uint UpDownChart_WorkCenter
        {
            get { return _UpDownChart_WorkCenter; }
            set
            {
                SetProperty(ref _UpDownChart_WorkCenter, value);
            }
        }
        private uint _UpDownChart_WorkCenter = 0;

        public uint UpDownChart_MeasurementArea_UpperLimit
        {
            get { return _UpDownChart_MeasurementArea_UpperLimit; }
            set
            {
                SetProperty(ref _UpDownChart_MeasurementArea_UpperLimit, value);
            }
        }
        private uint _UpDownChart_MeasurementArea_UpperLimit = 0;

        public uint UpDownChart_MeasurementArea_LowerLimit
        {
            get { return _UpDownChart_MeasurementArea_LowerLimit; }
            set
            {
                SetProperty(ref _UpDownChart_MeasurementArea_LowerLimit, value);
            }
        }
        private uint _UpDownChart_MeasurementArea_LowerLimit = 0;

        public double UpDownChart_LengthPerCount
        {
            get { return _UpDownChart_LengthPerCount; }
            set
            {
                SetProperty(ref _UpDownChart_LengthPerCount, value);
            }
        }
        private double _UpDownChart_LengthPerCount = 0;

        /// <summary>
        /// Reads one up-down snapshot and turns it into chart limits, edge positions and a work
        /// centre. A null snapshot only zeroes the edge count and leaves the other values as they
        /// were.
        /// </summary>
        public void UpDownChart_Refresh()
        {
            if (Rebooting) { return; }

            Commander.classRGAS3Output Results = TheCommander.GINSP_UPDN3();

            if (Results == null)
            {
                UpDownChart_NumberOfEdges = 0;
                return;
            }

            //一度だけ実行
            if (UpDownChart_ConstantsAreInitialized == false)
            {
                // The constants below are fetched only on the first snapshot after
                // UpDownChart_RealtimeUpdate_Start, which resets this flag.
                UpDownChart_ConstantsAreInitialized = true;

                // Limits are computed in counts from the reference width. With REF_WID_CNT 10000
                // and scan limits 500 and 1500, the upper limit is 10000 - 2000 = 8000 and the
                // lower limit is 10000 - 6000 = 4000, all in uint arithmetic.
                uint LOSL = Results.REF_WID_CNT;
                uint Scan_Diameter_Lower_Limit = TheCommander.GINSP_EEP_SCAN_MCNT_L();
                uint Scan_Diameter_Upper_Limit = TheCommander.GINSP_EEP_SCAN_MCNT_H();
                uint upperLimit = LOSL - 4 * Scan_Diameter_Lower_Limit;
                uint lowerLimit = LOSL - 4 * Scan_Diameter_Upper_Limit;
                UpDownChart_UpperLimit = upperLimit;
                UpDownChart_LowerLimit = lowerLimit;

                UpDownChart_MeasurementArea_UpperLimit = TheCommander.GINSP_EEP_WORK_POS_START();
                var work_pos_b = TheCommander.GINSP_EEP_WORK_POS_RESOL();
                // The measurement area spans 32 resolution steps below its start. For example, a
                // start of 6000 and a step of 50 give a lower limit of 4400.
                uint measurementAreaLowerLimit = UpDownChart_MeasurementArea_UpperLimit - 32 * work_pos_b;
                UpDownChart_MeasurementArea_LowerLimit = measurementAreaLowerLimit;

                uint tdsp_laser_speed_h = TheCommander.GINSP_EEP_SENSOR_RESOL_SENSOR_LASER_SPEED();
                uint n = TheCommander.GINSP_EEP_SENSOR_RESOL_FPGA_CLK();
                // Length per count is the laser speed divided by the clock times 100, in double
                // arithmetic. For example, 3000 / (50 * 100) = 0.6.
                var lengthPerCount = tdsp_laser_speed_h / (n * 100d);
                UpDownChart_LengthPerCount = lengthPerCount;
            }

            // With an odd edge count no edges are shown, the edge count becomes 0 and the centre
            // is set to the upper limit.
            if (Results.NumberOfEdges % 2 == 1)
            {
                UpDownChart_WorkCenter = UpDownChart_UpperLimit;
                UpDownChart_NumberOfEdges = 0;
                UpDownChart_Edges = new uint[0];
                return;
            }
            else
            {
                uint workCenter;
                // With two edges the centre is the average of edges 1 and 2. With more edges it is
                // the average of edge 2 and edge N-1: edges 100, 200, 800 and 900 give (200 + 800)
                // / 2 = 500.
                if (Results.NumberOfEdges == 2)
                {
                    workCenter = (Results.CountOfEdge[1] + Results.CountOfEdge[2]) / 2;
                }
                else
                {
                    workCenter = (Results.CountOfEdge[2] + Results.CountOfEdgeNminus1) / 2;
                }
                UpDownChart_WorkCenter = workCenter;

                // Up to eight edges are copied into a 1-based array whose slot 0 stays 0. Above
                // eight, only edges 1, 2, N-1 and N are kept, and the count is reported as 4.
                if (Results.NumberOfEdges <= 8)
                {
                    UpDownChart_NumberOfEdges = Results.NumberOfEdges;
                    uint[] edges = new uint[UpDownChart_NumberOfEdges + 1];
                    for (int i = 1; i <= Results.NumberOfEdges; i++)
                    {
                        edges[i] = Results.CountOfEdge[i];
                    }
                    UpDownChart_Edges = edges;
                }
                else
                {
                    UpDownChart_NumberOfEdges = 4;
                    UpDownChart_Edges = new uint[]{
            0,
            Results.CountOfEdge[1],
            Results.CountOfEdge[2],
            Results.CountOfEdgeNminus1,
            Results.CountOfEdgeN
        };
                }


            }
        }
        /// <summary>
        /// Polls every 300 ms at background priority, like the parallel chart timer. The flag below
        /// makes the next refresh recompute the chart constants.
        /// </summary>
        DispatcherTimer UpDownChart_Timer = new DispatcherTimer(DispatcherPriority.Background) { Interval = TimeSpan.FromMilliseconds(300) };
        bool UpDownChart_ConstantsAreInitialized = false;

        /// <summary>
        /// Clearing the flag on every start makes the constants be read again once per realtime
        /// session.
        /// </summary>
        public void UpDownChart_RealtimeUpdate_Start()
        {
            UpDownChart_Timer.Tick -= UpDownChart_Timer_Tick;
            UpDownChart_Timer.Tick += UpDownChart_Timer_Tick;
            UpDownChart_ConstantsAreInitialized = false;
            UpDownChart_Timer.Start();
        }
        private void UpDownChart_Timer_Tick(object sendor, EventArgs e)
        {
            UpDownChart_Timer.Stop(); UpDownChart_Refresh(); UpDownChart_Timer.Start();
        }
        public void UpDownChart_RealtimeUpdate_Stop()
        {
            UpDownChart_Timer.Stop();
        }

        /// <summary>
        /// Initializes the controller while keeping its length unit. The unit is read first, then
        /// Rebooting blocks other commands and measurement polling stops during the initialization
        /// and reset.
        /// </summary>
        public async Task InitializeLSM()
        {

            if (Rebooting) { return; }

            Commander.enumLengthUnit OriginalLengthUnit = TheCommander.GSYS_UNIT();

            Rebooting = true;
            LSMMeasurementModel.StopPolling();

            // For a VCP port the unit is always written back and the system is reset. For other
            // ports the unit is compared after initialization, and the write and reset happen only
            // if the unit changed.
            if (ParentLSMobj.TheLSMModel.TheCommander.thePortBuffer.thePort.PortType == BasePort.enumPortType.VCP)
            {
                await TheCommander.PSYS_INIEEP_Async();
                TheCommander.SSYS_UNIT(OriginalLengthUnit);
                await TheCommander.PSYS_RESET(Commander.enumResetOption.System);
            }
            else
            {
                await TheCommander.PSYS_INIEEP_R();
                Commander.enumLengthUnit LengthUnitAtDefault = TheCommander.GSYS_UNIT();
                if (OriginalLengthUnit != LengthUnitAtDefault)
                {
                    TheCommander.SSYS_UNIT(OriginalLengthUnit);
                    await TheCommander.PSYS_RESET(Commander.enumResetOption.System);
                    LengthUnitAtDefault = TheCommander.GSYS_UNIT();
                }
            }

            // Rebooting must be cleared before the reload, because every guarded Get method
            // returns early while it is true.
            Rebooting = false;
            ParentLSMobj.LoadSettingsFromLSM();

            // Polling is stopped again after the parent reload. It resumes only after the 500 ms
            // pause and the reread of the function table, auxiliary, preset, offset and light
            // settings.
            LSMMeasurementModel.StopPolling();
            Thread.Sleep(500);

            //FunctionTableを再取得
            GetProperties();
            GetPropertiesCommon2();
            GetPreset();
            GetOffset();
            GetLightAmountMemoryEnabled();

            LSMMeasurementModel.StartPolling();
        }

        /// <summary>
        /// Runs the same sequence as InitializeLSM without the initialization and unit handling:
        /// block commands, reset with the given option, unblock, reload, reread and restart
        /// polling.
        /// </summary>
        public async Task ResetLSM(Commander.enumResetOption ResetOption)
        {
            if (Rebooting) { return; }

            Rebooting = true;
            LSMMeasurementModel.StopPolling();

            await TheCommander.PSYS_RESET(ResetOption);

            Rebooting = false;
            ParentLSMobj.LoadSettingsFromLSM();

            LSMMeasurementModel.StopPolling();
            Thread.Sleep(500);

            GetProperties();
            GetPropertiesCommon2();
            GetPreset();
            GetOffset();
            GetLightAmountMemoryEnabled();

            LSMMeasurementModel.StartPolling();
        }

        /// <summary>
        /// 現在のパラメータセット(2項目測定時は対になるパラメータセットも)の統計機能を切り替える
        /// </summary>
        public void SetCurrentParameterSetStatisticsSwtich(bool IsEnabled)
        {
            // There is no Rebooting check here. The change applies to the selected set and, when
            // the controller reports two-item mode, to its pair as well; for example, selected set
            // 12 also switches set 17. The selection is restored afterwards.
            TheCommander.PSTAT_E(IsEnabled);
            if (TheCommander.GCOND_SUBMEAS())
            {
                int save_P = TheCommander.GCOND_P();
                int SubNo = SubParemeterSetNoFromMainOne(save_P);
                TheCommander.SCOND_P(SubNo);
                TheCommander.PSTAT_E(IsEnabled);
                TheCommander.SCOND_P(save_P);
            }
        }

        public bool IsParametersetAutoAdjusted
        {
            get { return _IsParametersetAutoAdjusted; }
            set
            {
                SetProperty(ref _IsParametersetAutoAdjusted, value);
            }
        }
        private bool _IsParametersetAutoAdjusted = false;

        /// <summary>
        /// rebooting中か否か
        /// </summary>
        public bool Rebooting
        {
            // Returns the backing field. Every guarded method reads it before sending anything to
            // the controller.
            get
            {
                if (_Rebooting == true) { return true; }
                else { return false; }
            }
            set
            {
                SetProperty(ref _Rebooting, value);
            }
        }

        private bool _Rebooting = false;
        bool _QueryResetLSM = false;

        public bool QueryResetLSM
        {
            get { return _QueryResetLSM; }
            set
            {
                SetProperty(ref _QueryResetLSM, value);
            }
        }
        bool _QueryReboot = false;

        public bool QueryReboot
        {
            get { return _QueryReboot; }
            set
            {
                SetProperty(ref _QueryReboot, value);
            }
        }

        /// <summary>
        /// The preset, offset and light amount methods await this after their changes. It is
        /// skipped while rebooting.
        /// </summary>
        public async Task Send_StoreParameterCondition_Async()
        {
            if (Rebooting) { return; }
            await TheCommander.PCOND_STR_Async();
        }



        /// <summary>
        /// LSM上でのラベルを変えられたかを判定する
        /// </summary>
        public bool LSMLabelEdited
        {
            get { return _LSMLabelEdited; }
            set
            {
                SetProperty(ref _LSMLabelEdited, value);
            }
        }
        private bool _LSMLabelEdited = false;


        public bool IsSelectedCalcTarget
        {
            get { return _IsSelectedCalcTarget; }
            set
            {
                SetProperty(ref _IsSelectedCalcTarget, value);
            }
        }
        private bool _IsSelectedCalcTarget = false;

        public int SelectedParameterSetTabIndex
        {
            get { return _SelectedParameterSetTabIndex; }
            set
            {
                SetProperty(ref _SelectedParameterSetTabIndex, value);
            }
        }
        private int _SelectedParameterSetTabIndex = 0;

        public string MainParameterSetLabel
        {
            get { return _MainParameterSetLabel; }
            set
            {
                SetProperty(ref _MainParameterSetLabel, value);
            }
        }
        private string _MainParameterSetLabel = "";

        public string SubParameterSetLabel
        {
            get { return _SubParameterSetLabel; }
            set
            {
                SetProperty(ref _SubParameterSetLabel, value);
            }
        }
        private string _SubParameterSetLabel = "";

        /// <summary>
        /// Selects the main set on the controller, while Send_EditParameterSet selects the edit
        /// set. Either call changes which set later unguarded per-set commands act on.
        /// </summary>
        public void Send_SelectParameterSet()
        {
            if (Rebooting) { return; }
            TheCommander.SCOND_P(MainParameterSetNo);
        }
        public void Send_EditParameterSet()
        {
            if (Rebooting) { return; }
            TheCommander.SCOND_P(EditParameterSetNo);

        }

        public void Send_LengthUnit()
        {
            if (Rebooting) { return; }
            // Writes the unit directly. InitializeLSM uses the same command to put the original
            // unit back after initialization.
            TheCommander.SSYS_UNIT(_LengthUnit);
        }

        public int LSMItemNo
        {
            get { return _LSMItemNo; }
            set
            {
                SetProperty(ref _LSMItemNo, value);
            }
        }
        private int _LSMItemNo = 0;
        public int DecimalDigitLSM
        {
            get { return _DecimalDigitLSM; }
            set
            {
                SetProperty(ref _DecimalDigitLSM, value);
            }
        }
        /// <summary>
        /// Default of 5 until LoadLSMSettingsFromLSM reads the controller's decimal digit count.
        /// </summary>
        private int _DecimalDigitLSM = 5;

        public ParameterSetModel CurMainParameterSet
        {
            get { return _CurMainParameterSet; }
            set
            {
                SetProperty(ref _CurMainParameterSet, value);
            }
        }
        private ParameterSetModel _CurMainParameterSet;

        public ParameterSetModel CurSubParameterSet
        {
            get { return _CurSubParameterSet; }
            set
            {
                SetProperty(ref _CurSubParameterSet, value);
            }
        }
        private ParameterSetModel _CurSubParameterSet;

        public ParameterSetModel EditParameterSet
        {
            get { return _EditParameterSet; }
            set
            {
                SetProperty(ref _EditParameterSet, value);
            }
        }
        private ParameterSetModel _EditParameterSet;

        /// <summary>
        /// The setter also points EditParameterSet at ParameterSets[value]. A value outside 0 to 19
        /// throws IndexOutOfRangeException after the number has already been stored.
        /// </summary>
        public int EditParameterSetNo
        {
            get { return _EditParameterSetNo; }
            set
            {
                SetProperty(ref _EditParameterSetNo, value);
                EditParameterSet = ParameterSets[value];
            }
        }
        private int _EditParameterSetNo;

        public ParameterSetModel InfoParameterSet
        {
            get { return _InfoParameterSet; }
            set
            {
                SetProperty(ref _InfoParameterSet, value);
            }
        }
        private ParameterSetModel _InfoParameterSet;
        /// <summary>
        /// Pairs the number with InfoParameterSet the same way EditParameterSetNo does, with the
        /// same 0 to 19 range.
        /// </summary>
        public int InfoParameterSetNo
        {
            get { return _InfoParameterSetNo; }
            set
            {
                SetProperty(ref _InfoParameterSetNo, value);
                InfoParameterSet = ParameterSets[value];
            }
        }
        private int _InfoParameterSetNo;

        public int TabInfoParameterSet
        {
            get { return _TabInfoParameterSet; }
            set
            {
                SetProperty(ref _TabInfoParameterSet, value);
            }
        }
        private int _TabInfoParameterSet;

        public bool TwoItems
        {
            get { return _TwoItems; }
            set
            {
                SetProperty(ref _TwoItems, value);
            }
        }
        private bool _TwoItems;

        /// <summary>
        /// When two-item mode is being switched on, averaging and sample counts are first copied
        /// from each lower set to its pair. Switching it off sends only the flag.
        /// </summary>
        public void Send_TwoItems(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            if (_TwoItems) { PairAveNSmpN(); }
            TheCommander.SCOND_SUBMEAS(_TwoItems);
            if (reGetProperty) { GetProperties(); }
        }

        public enumDetectionMethod DetectionMethod
        {
            get { return _DetectionMethod; }
            set
            {
                SetProperty(ref _DetectionMethod, value);
            }
        }
        private enumDetectionMethod _DetectionMethod;

        /// <summary>
        /// The detection method decides NumberOfScans_Allowed, so the default read-back through
        /// GetProperties also refreshes that flag.
        /// </summary>
        public void Send_DetectionMethod(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SAUT_T(_DetectionMethod);
            if (reGetProperty) { GetProperties(); }
        }

        public enumNumberOfScans NumberOfScans
        {
            get { return _NumberOfScans; }
            set { SetProperty(ref _NumberOfScans, value); }
        }
        private enumNumberOfScans _NumberOfScans = enumNumberOfScans.N16;

        public void Send_NumberOfScans(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SAUT_C(_NumberOfScans);
            if (reGetProperty) { GetProperties(); }
        }

        public enumAveragingMethod AveragingMethod
        {
            get { return _AveragingMethod; }
            set
            {
                SetProperty(ref _AveragingMethod, value);
            }
        }
        private enumAveragingMethod _AveragingMethod;

        public void Send_AveragingMethod(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            // Moving averaging first clears automatic edge modes on all sets and raises every
            // set's averaging count to at least 32. Only then is the method itself sent.
            if (_AveragingMethod == enumAveragingMethod.Moving)
            {
                ClearEdgeAuto();
                ClipNumberOfAverageMoreOrEqual(32);
            }
            TheCommander.SCOND_AVEA(_AveragingMethod);
            if (reGetProperty) { GetProperties(); }
        }

        public enumAbnormalValueElimination AbnormalValueElimination
        {
            get { return _AbnormalValueElimination; }
            set
            {
                SetProperty(ref _AbnormalValueElimination, value);
            }
        }
        private enumAbnormalValueElimination _AbnormalValueElimination;

        public void Send_AbnormalValueElimination(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            // Any elimination mode other than NONE clears automatic edge on every set before the
            // mode is sent.
            if (_AbnormalValueElimination != enumAbnormalValueElimination.NONE) { ClearEdgeAuto(); }
            TheCommander.SABO_T(_AbnormalValueElimination);
            if (reGetProperty) { GetProperties(); }
        }


        public enumJudgeMethod JudgeMethod
        {
            get { return _JudgeMethod; }
            set
            {
                SetProperty(ref _JudgeMethod, value);
            }
        }
        private enumJudgeMethod _JudgeMethod;

        public void Send_JudgeMethod(bool reGetProperty = true)
        {
            if (Rebooting) { return; }
            TheCommander.SJDG_T(_JudgeMethod);
            if (reGetProperty) { GetProperties(); }
        }

        /// <summary>
        /// Full reload from the controller. It does not check Rebooting itself, although the two
        /// helper loads at the end do.
        /// </summary>
        public void LoadLSMSettingsFromLSM()
        {
            //1-1 ラベル名を取る
            LSMLabel = TheCommander.GCOND_S_NAME();
            //1-2 Digit Unit
            LengthUnit = TheCommander.GSYS_UNIT();

            MainParameterSetNo = TheCommander.GCOND_P();
            TwoItems = TheCommander.GCOND_SUBMEAS();
            // In two-item mode the lower number becomes the main set. If the controller reports 7,
            // the pair is 2, so main becomes 2, sub becomes 7 and set 2 is selected on the
            // controller.
            if (TwoItems)
            {
                SubParameterSetNo = SubParemeterSetNoFromMainOne(MainParameterSetNo);
                if (MainParameterSetNo > SubParameterSetNo)
                {
                    int xx = (int)SubParameterSetNo;
                    SubParameterSetNo = (int)MainParameterSetNo;
                    MainParameterSetNo = xx;
                    TheCommander.SCOND_P(MainParameterSetNo);
                }
            }
            else
            {
                SubParameterSetNo = null;
            }
            // Calibration is read after any swap, so it belongs to the set now selected.
            HighCal = TheCommander.GCAL_H();
            LowCal = TheCommander.GCAL_L();
            IsCalibrated = HighCal.HasValue ? true : false;

            ControllerModelName = TheCommander.GINSP_MNAME();
            SensorModelName = TheCommander.GINSP_EEP_SENSOR_MODEL();
            NetIFModelName = TheCommander.GIFBD_PD_NAME();
            NetIFisConnected = TheCommander.GIFBD_CONNECT();
            // Each of the twenty sets is read by selecting it on the controller first. Selection
            // is then put back to the main set after the loop, so later reads apply to it.
            for (int ii = 0; ii <= 19; ii++)
            {
                TheCommander.SCOND_P(ii);
                ParameterSets[ii].LoadSettingsFromLSM();
            }
            // The loop left set 19 selected. The overviews are taken from the cached sets, and the
            // main set is selected again just below.
            MainMeasurementOverview = ParameterSets[MainParameterSetNo].MeasurementOverview;
            if (SubParameterSetNo == null) { SubMeasurementOverview = null; }
            else { SubMeasurementOverview = ParameterSets[(int)SubParameterSetNo].MeasurementOverview; }
            TheCommander.SCOND_P(MainParameterSetNo);
            IsZeroRun = ParameterSets[MainParameterSetNo].ZeroRun_Allowed;
            DecimalDigitLSM = TheCommander.GCOND_DATA_DOT_POINT();
            // The two helper loads run last because the second one reads the main and sub numbers,
            // SensorModelName and NetIFisConnected set above.
            LoadLSMSettingsFromLSM_Koga();
            LoadLSMSettingsFromLSM_Kaieda();
        }

        /// <summary>
        /// Pairs sets five apart within each block of ten. A units digit of 0 to 4 adds five and 5
        /// to 9 subtracts five, so 3 gives 8, 7 gives 2, 12 gives 17 and 19 gives 14.
        /// </summary>
        public int SubParemeterSetNoFromMainOne(int MainParameterSetNo)
        {
            int ret;
            if (MainParameterSetNo % 10 <= 4) { ret = MainParameterSetNo + 5; }
            else { ret = MainParameterSetNo - 5; }
            return ret;
        }

        public bool IsZeroRun
        {
            get { return _IsZeroRun; }
            set
            {
                SetProperty(ref _IsZeroRun, value);
            }
        }
        private bool _IsZeroRun;

        public bool TransparentWork
        {
            get { return _TransparentWork; }
            set
            {
                SetProperty(ref _TransparentWork, value);
            }
        }
        private bool _TransparentWork = false;

        public bool UltraFine
        {
            get { return _UltraFine; }
            set
            {
                SetProperty(ref _UltraFine, value);
            }
        }
        private bool _UltraFine = false;

        public enumSpecificationMethod SpecificationMethod
        {
            get { return _SpecificationMethod; }
            set
            {
                SetProperty(ref _SpecificationMethod, value);
            }
        }
        private enumSpecificationMethod _SpecificationMethod;

        /// <summary>
        /// True when the controller code is one of the automatic edge codes; the exact code is kept
        /// in _EdgeAutoType.
        /// </summary>
        public bool EdgeAuto
        {
            get { return _EdgeAuto; }
            set
            {
                SetProperty(ref _EdgeAuto, value);
            }
        }
        private bool _EdgeAuto = false;

        /// <summary>
        /// The last automatic edge code read from or sent to the controller, or empty when
        /// automatic edge is off. Send_S_EDG_T reuses it so the specific code survives a read and
        /// write.
        /// </summary>
        private string _EdgeAutoType = "";

        /// <summary>
        /// Set while Send_G_EDG_T assigns properties from the controller and checked by
        /// Send_S_EDG_T.
        /// </summary>
        private bool IsIn_Send_G_EDG_T = false;

        /// <summary>LSMに新しいゼロラン設定を送信</summary>
        /// <param name="reGetProperty">送信完了後にFunctionTableを再読み込みを行うか</param>
        public void Send_Transparent_Fine_Edge(bool reGetProperty = true)
        {
            // Before the new code is sent, ultra fine raises every set's averaging count to at
            // least 16, and transparent work trims segments above 3 from every set. The combined
            // code is then written and, by default, the function table is read again.
            if (_UltraFine) { ClipNumberOfAverageMoreOrEqual(16); }
            //透過の場合、セグメントは４～７を設定できない
            if (_TransparentWork) { ClearSegment4_7(); }

            Send_S_EDG_T();
            if (reGetProperty) { GetProperties(); }
        }

        /// <summary>
        /// LSMから最新の状況を取得
        /// </summary>
        public void Send_G_EDG_T()
        {
            // Decodes the single code from GEDG_T into four properties. "1" and "3" set
            // transparent work, "2" and "3" set ultra fine, "N", "P", "D" and "G" select edge
            // specification, and only "P", "D" and "G" turn on automatic edge. Any other code,
            // such as "0", gives segment mode with every flag off.
            if (Rebooting) { return; }
            IsIn_Send_G_EDG_T = true;
            try
            {
                String Result;
                Result = TheCommander.GEDG_T();
                switch (Result)
                {
                    case "1":
                    case "3":
                        TransparentWork = true;
                        break;
                    default:
                        TransparentWork = false;
                        break;
                }
                switch (Result)
                {
                    case "2":
                    case "3":
                        UltraFine = true;
                        break;
                    default:
                        UltraFine = false;
                        break;
                }
                switch (Result)
                {
                    case "N":
                    case "P":
                    case "D":
                    case "G":
                        SpecificationMethod = enumSpecificationMethod.Edge;
                        break;
                    default:
                        SpecificationMethod = enumSpecificationMethod.Segment;
                        break;
                }
                switch (Result)
                {
                    case "P":
                    case "D":
                    case "G":
                        EdgeAuto = true;
                        _EdgeAutoType = Result;
                        break;
                    default:
                        EdgeAuto = false;
                        _EdgeAutoType = "";
                        break;
                }
            }
            finally { IsIn_Send_G_EDG_T = false; }
        }

        /// <summary>
        /// Encodes the current properties back into one code, the inverse of Send_G_EDG_T. It
        /// returns the controller's result, or 0 when skipped.
        /// </summary>
        private int Send_S_EDG_T()
        {
            if (Rebooting) { return 0; }
            // Reading the mode in Send_G_EDG_T assigns TransparentWork, UltraFine and related
            // properties. This guard keeps anything triggered by those assignments from writing a
            // code back while the read is in progress.
            if (IsIn_Send_G_EDG_T) { return 0; }

            string zeroRun;
            // Edge mode sends the remembered automatic code, or "P" when none is known, or "N"
            // when automatic edge is off. Segment mode ignores automatic edge and combines the two
            // flags: ultra fine with transparent gives "3", ultra fine alone "2", transparent
            // alone "1" and neither "0".
            switch (_SpecificationMethod)
            {
                case enumSpecificationMethod.Edge:
                    if (_EdgeAuto)
                    {
                        if (_EdgeAutoType == "") { _EdgeAutoType = "P"; }
                        zeroRun = _EdgeAutoType;
                    }
                    else
                    {
                        zeroRun = "N";
                        _EdgeAutoType = "";
                    }
                    break;
                default:
                    _EdgeAutoType = "";
                    if (_UltraFine)
                    {
                        if (_TransparentWork) { zeroRun = "3"; }
                        else { zeroRun = "2"; }
                    }
                    else if (_TransparentWork) { zeroRun = "1"; }
                    else { zeroRun = "0"; }
                    break;
            }
            return TheCommander.SEDG_T(zeroRun);
        }

        /// <summary>
        /// LSMの現在の状態のエッジ自動調整をクリアする。
        /// </summary>
        public void ClearEdgeAuto()
        {
            // The active set's code is checked first, and a segment code from "0" to "3" means
            // nothing is done. Otherwise every set is visited, any "P", "D" or "G" code is
            // replaced by "N" while other codes stay, and the selection is then restored.
            if (Rebooting) { return; }

            string IsEdgeAuto;
            IsEdgeAuto = TheCommander.GEDG_T();
            switch (IsEdgeAuto)
            {
                case "0":
                case "1":
                case "2":
                case "3":
                    {
                        break;
                    }

                default:
                    {
                        int save_P = TheCommander.GCOND_P();
                        for (int ii = 0; ii <= 19; ii++)
                        {
                            TheCommander.SCOND_P(ii);
                            IsEdgeAuto = TheCommander.GEDG_T();
                            switch (IsEdgeAuto)
                            {
                                case "P":
                                case "D":
                                case "G":
                                    {
                                        TheCommander.SEDG_T("N"); /* 自動判定モードをクリア */
                                        break;
                                    }

                                default:
                                    { break; }
                            }
                        }
                        TheCommander.SCOND_P(save_P);
                        break;
                    }
            }
        }

        /// <summary>
        /// 全パラメータセットの平均回数を指定値以上に保つ
        /// </summary>
        public void ClipNumberOfAverageMoreOrEqual(int LowerLimit)
        {
            // Raises values but never lowers them. With a limit of 16, a set averaging 8 becomes
            // 16 while one averaging 32 is left alone. All twenty sets are visited and the
            // selection is restored.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            for (int ii = 0; ii <= 19; ii++)
            {
                TheCommander.SCOND_P(ii);
                if (TheCommander.GCOND_AVEN() < LowerLimit) { TheCommander.SCOND_AVEN(LowerLimit); }
            }
            TheCommander.SCOND_P(save_P);
        }

        /// <summary>
        /// 4番~7番のセグメントを設定から外す
        /// </summary>
        public void ClearSegment4_7()
        {
            // Keeps only segment numbers up to 3 on every set, so [1, 3, 5] becomes [1, 3]. If
            // nothing remains, as with [4, 6], segment 2 is set instead. Sets with no segment
            // above 3 are not written.
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();
            for (int ii = 0; ii <= 19; ii++)
            {
                TheCommander.SCOND_P(ii);
                List<int> xx = TheCommander.GEDG_P();
                List<int> EdgesInRange = xx.Where(S => S <= 3).ToList();
                if (xx.Count > EdgesInRange.Count)
                {
                    if (EdgesInRange.Count == 0) { EdgesInRange.Add(2); }
                    TheCommander.SEDG_S(EdgesInRange);
                }
            }
            TheCommander.SCOND_P(save_P);
        }

        /// <summary>
        /// Copies sets 0 to 4 onto 5 to 9 and sets 10 to 14 onto 15 to 19, the same pairs
        /// SubParemeterSetNoFromMainOne produces, then restores the selection.
        /// </summary>
        public void PairAveNSmpN()
        {
            if (Rebooting) { return; }
            int save_P = TheCommander.GCOND_P();

            //測定1：測定2
            for (int ii = 0; ii <= 4; ii++)
            {
                CopyAveNSmpN(ii, ii + 5);
            }
            for (int ii = 10; ii <= 14; ii++)
            {
                CopyAveNSmpN(ii, ii + 5);
            }
            TheCommander.SCOND_P(save_P);
        }
        /// <summary>
        /// Leaves the destination set selected, so callers must restore the selection afterwards,
        /// as PairAveNSmpN does.
        /// </summary>
        public void CopyAveNSmpN(int Source, int Destination)
        {
            if (Rebooting) { return; }
            TheCommander.SCOND_P(Source);
            int SourceAVEN = TheCommander.GCOND_AVEN();
            int SourceSMPN = TheCommander.GCOND_SMPN();
            TheCommander.SCOND_P(Destination);
            TheCommander.SCOND_AVEN(SourceAVEN);
            TheCommander.SCOND_SMPN(SourceSMPN);
        }
    }
}
