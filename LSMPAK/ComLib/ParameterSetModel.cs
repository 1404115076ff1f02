/*
 * Holds one parameter set's measurement settings as bindable properties and moves them between the
 * view and the device through the Commander. LoadSettingsFromLSM pulls values from the device,
 * with GetParametersetProperties2 reading the second group of settings and
 * LoadSettingsFromLSM_Zalnolio rebuilding the SegmentsArray checkboxes. The
 * SetParametersetCondition*, WriteBack* and Send_* methods push values back, and several of them
 * select another parameter set number on the device and restore the previous one afterwards.
 * Segments and SegmentsArray are two views of the same choice: loading derives the array from the
 * list, and writing in Segment mode rebuilds the list from the array. GetMeasurementOverview
 * classifies segments, sample count and sample calculation into a preset, and
 * SetMeasurementOverview applies a preset back; methods that talk to the device return early while
 * TheLSMModel.Rebooting is true.
 */
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ComLib
{
    /// <summary>
    /// A Prism BindableBase: each property setter goes through SetProperty, which stores the value
    /// and raises PropertyChanged only when it differs from the old one under default equality.
    /// Reference-type properties therefore notify when they are replaced but not when they are
    /// edited in place.
    /// </summary>
    public class ParameterSetModel : BindableBase
    {

        /// <summary>
        /// Parent model whose Rebooting flag guards the device calls here, and whose
        /// SpecificationMethod, JudgeMethod, TransparentWork and EditParameterSetNo decide which
        /// values are read or written. A Clone shares this same reference.
        /// </summary>
        public LSMModel TheLSMModel;
        /// <summary>
        /// Channel to the device. G-prefixed calls return values that are copied into properties,
        /// and S-prefixed calls take property values. The save, SCOND_P, restore pattern used below
        /// shows that reads and writes are made against the parameter set currently selected with
        /// SCOND_P, so call order matters.
        /// </summary>
        public Commander TheCommander;
        /// <summary>
        /// Defaults 2 and 3 match the values LoadSettingsFromLSM assigns when the specification
        /// method isn't Edge.
        /// </summary>
        private int _StartEdge = 2;
        private int _EndEdge = 3;
        /// <summary>
        /// Null until LoadSettingsFromLSM or SetMeasurementOverview assigns a list. Segment numbers
        /// are 1-based, and in Edge mode only the first and last entries are used, as StartEdge and
        /// EndEdge.
        /// </summary>
        private List<int> _Segments;
        private int _NumberOfSamples = 1;
        private Commander.enumSampleCalc _SampleCalc = Commander.enumSampleCalc.Average;
        private Commander.enumRoundnessOrCylindricity _RoundnessOrCylindricity;
        /// <summary>
        /// Stays Other until LoadSettingsFromLSM classifies the loaded settings or
        /// SetMeasurementOverview stores a preset.
        /// </summary>
        private enumMeasurementOverview _MeasurementOverview = enumMeasurementOverview.Other;
        /// <summary>
        /// The raw averaging count from the device; _NumberOfAveraging holds the same count as an
        /// enum member, converted by a cast in each direction.
        /// </summary>
        private int _AverageNumberOfTimes;
        private enumNumberOfAveraging _NumberOfAveraging = enumNumberOfAveraging.N512;
        private enumAveragingMethod _AverageMethod;
        /// <summary>
        /// The abnormal-value and auto-detection limits start at 0 and the count at 1, while the
        /// judge limits start null. Null values reach the Commander calls unchanged.
        /// </summary>
        private int? _AbnormalValueEliminationCount = 1;
        private Decimal? _AbnormalValueEliminationUpperLimit = 0M;
        private Decimal? _AbnormalValueEliminationLowerLimit = 0M;
        private Decimal? _JudgeMethodUpperLimit;
        private Decimal? _JudgeMethodLowerLimit;
        private Decimal? _NominalToleranceUpperLimit;
        private Decimal? _NominalToleranceLowerLimit;
        private Decimal? _NominalToleranceNominal;
        private int? _MultilimitsNumberOfStages;
        private enumMultilimitsNumberOfStages _MultilimitsNumberOfStageSet = enumMultilimitsNumberOfStages.N7;
        /// <summary>
        /// Device-side container for multi-limit settings: Limit[0] carries the stage count and
        /// Limit[1]..Limit[6] the six boundaries. The L1..L6 fields below are the editable copies.
        /// </summary>
        private Commander.classStageLimits _MultilimitsStageLimits;
        private Decimal? _MultilimitsStageLimitL1;
        private Decimal? _MultilimitsStageLimitL2;
        private Decimal? _MultilimitsStageLimitL3;
        private Decimal? _MultilimitsStageLimitL4;
        private Decimal? _MultilimitsStageLimitL5;
        private Decimal? _MultilimitsStageLimitL6;
        private Decimal? _AnalogOutputReference = 0M;
        private Commander.enumAnalogScale _AnalogOutputScale;
        private int? _AutoDetectionNumberOfMeasurement;
        private int? _AutoDetectionInvalidTime;
        private Decimal? _AutoDetectionUpperLimit = 0M;
        private Decimal? _AutoDetectionLowerLimit = 0M;
        private LSMModel.enumEnabledSelection _Statistical;
        private string _ParameterSetLabel = "";
        private LSMModel.enumParameterSetAutoAdjust _ParameterSetAutoAdjust;
        private enumJudgeMethod _CurrentJudgeMethod;
        /// <summary>
        /// Checkbox view of Segments: index i is true when segment i+1 is selected. It holds seven
        /// entries once allocated and is null until LoadSettingsFromLSM_Zalnolio runs in Segment
        /// mode.
        /// </summary>
        private bool[] _SegmentsArray;
        private bool _SampleCalc_Allowed;
        /// <summary>
        /// Derived from NumberOfSamples by its setter.
        /// </summary>
        private bool _ZeroRun_Allowed;
        /// <summary>
        /// Every *Valid flag starts true. No method in this class changes them; only their own
        /// setters do, each raising PropertyChanged when the value changes.
        /// </summary>
        private bool _AbnormalValueEliminationCountValid = true;
        private bool _AbnormalValueEliminationUpperLimitValid = true;
        private bool _AbnormalValueEliminationLowerLimitValid = true;
        private bool _AbnormalValueEliminationLimitRelationValid = true;
        private bool _JudgeMethodUpperLimitValid = true;
        private bool _JudgeMethodLowerLimitValid = true;
        private bool _JudgeMethodLimitRelationValid = true;
        private bool _NominalToleranceUpperLimitValid = true;
        private bool _NominalToleranceLowerLimitValid = true;
        private bool _NominalToleranceNominalValid = true;
        private bool _NominalToleranceLimitRelationValid = true;
        private bool _MultilimitsNumberOfStagesValid = true;
        private bool _MultilimitsNumberOfStageSetValid = true;
        private bool _MultilimitsStageLimitL1Valid = true;
        private bool _MultilimitsStageLimitL2Valid = true;
        private bool _MultilimitsStageLimitL3Valid = true;
        private bool _MultilimitsStageLimitL4Valid = true;
        private bool _MultilimitsStageLimitL5Valid = true;
        private bool _MultilimitsStageLimitL6Valid = true;
        private bool _MultilimitsStageLimitL1andL2RelationValid = true;
        private bool _MultilimitsStageLimitL2andL3RelationValid = true;
        private bool _MultilimitsStageLimitL3andL4RelationValid = true;
        private bool _MultilimitsStageLimitL4andL5RelationValid = true;
        private bool _MultilimitsStageLimitL5andL6RelationValid = true;
        private bool _AutoDetectionNumberOfMeasurementValid = true;
        private bool _AutoDetectionInvalidTimeValid = true;
        private bool _AutoDetectionUpperLimitValid = true;
        private bool _AutoDetectionLowerLimitValid = true;
        private bool _AutoDetectionLimitLRelationValid = true;
        private bool _AnalogOutputReferenceValid = true;
        private bool _NumberOfSamplesValid = true;
        private bool _StartEdgeValid = true;
        private bool _EndEdgeValid = true;
        private bool _EdgeValueRelationValid = true;

        /// <summary>
        /// Stores the two references only. No device call is made, so every property keeps its
        /// field default until LoadSettingsFromLSM runs.
        /// </summary>
        public ParameterSetModel(LSMModel argParent, Commander argCommander)
        {
            TheLSMModel = argParent;
            TheCommander = argCommander;
        }

        /// <summary>
        /// Reads the currently selected parameter set from the device into this model. The order is
        /// needed: Segments, NumberOfSamples, SampleCalc and RoundnessOrCylindricity must be loaded
        /// before GetMeasurementOverview classifies them, and LoadSettingsFromLSM_Zalnolio needs
        /// Segments to build SegmentsArray.
        /// </summary>
        public void LoadSettingsFromLSM()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }
            // Runs before SpecificationMethod is first read below.
            TheLSMModel.Send_G_EDG_T();
            // Edge example: if GEDG_P returns {2,5}, StartEdge becomes 2 and EndEdge 5; a single
            // entry {4} gives 4 for both. First() and Last() throw on an empty list.
            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Edge)
            {
                Segments = TheCommander.GEDG_P();
                StartEdge = Segments.First();
                EndEdge = Segments.Last();
            }
            else
            {
                // Outside Edge mode the edges fall back to the field defaults 2 and 3, and
                // Segments keeps the device list as it is.
                StartEdge = 2;
                EndEdge = 3;
                Segments = TheCommander.GEDG_P();
            }
            // Going through the property also refreshes ZeroRun_Allowed.
            NumberOfSamples = TheCommander.GCOND_SMPN();
            SampleCalc = TheCommander.GCOND_SMPA();
            RoundnessOrCylindricity = TheCommander.GDEBUG_RNGTYPE();
            // TransparentWork only matters for the single-sample gap presets on segments 1 and 3.
            MeasurementOverview = GetMeasurementOverview(TheLSMModel.SpecificationMethod, Segments, NumberOfSamples, SampleCalc, TheLSMModel.TransparentWork, RoundnessOrCylindricity);
            LoadSettingsFromLSM_Galdetix();
            LoadSettingsFromLSM_Zalnolio();
        }

        /// <summary>
        /// Sent to the device together with EndEdge through SEDG_E, and only in Edge mode.
        /// </summary>
        public int StartEdge
        {
            get
            {
                return _StartEdge;
            }
            set
            {
                SetProperty(ref _StartEdge, value);
            }
        }

        public int EndEdge
        {
            get
            {
                return _EndEdge;
            }
            set
            {
                SetProperty(ref _EndEdge, value);
            }
        }

        /// <summary>
        /// Replacing the list raises PropertyChanged. Clear and Add on the existing list, as in
        /// SetParametersetCondition1 and SetParametersetConditionAll, do not, because SetProperty
        /// isn't called there.
        /// </summary>
        public List<int> Segments
        {
            get
            {
                return _Segments;
            }
            set
            {
                SetProperty(ref _Segments, value);
            }
        }

        public int NumberOfSamples
        {
            get
            {
                return _NumberOfSamples;
            }
            set
            {
                // ZeroRun_Allowed is recomputed on every set, even when SetProperty sees no
                // change. Example: 0 gives true, while 1 or 5 gives false.
                SetProperty(ref _NumberOfSamples, value);
                if (value == 0)
                {
                    ZeroRun_Allowed = true;
                }
                else
                {
                    ZeroRun_Allowed = false;
                }
            }
        }

        /// <summary>
        /// Average and Range are the two values GetMeasurementOverview tells apart; any other value
        /// classifies as Other.
        /// </summary>
        public Commander.enumSampleCalc SampleCalc
        {
            get
            {
                return _SampleCalc;
            }
            set
            {
                SetProperty(ref _SampleCalc, value);
            }
        }

        /// <summary>
        /// GetMeasurementOverview consults this only for segment 2 with Range and a sample count
        /// other than 1.
        /// </summary>
        public Commander.enumRoundnessOrCylindricity RoundnessOrCylindricity
        {
            get
            {
                return _RoundnessOrCylindricity;
            }
            set
            {
                SetProperty(ref _RoundnessOrCylindricity, value);
            }
        }

        /// <summary>
        /// Setting this property only stores the value. SetMeasurementOverview is the path that
        /// also rewrites the segments and sample settings.
        /// </summary>
        public enumMeasurementOverview MeasurementOverview
        {
            get
            {
                return _MeasurementOverview;
            }
            set
            {
                SetProperty(ref _MeasurementOverview, value);
            }
        }

        /// <summary>
        /// Pure classification from its arguments, with no device call. Edge mode wins over
        /// everything else. Otherwise exactly one segment is required, and the result depends on
        /// which segment it is, whether the sample count is exactly 1 (any other count, including
        /// 0, counts as several), and the sample calculation.
        /// </summary>
        enumMeasurementOverview GetMeasurementOverview(
            enumSpecificationMethod argSpecificationMethod,
            List<int> argSegments,
            int argNumberOfSamples,
            Commander.enumSampleCalc argSampleCalc,
            bool argIsTransparent,
            Commander.enumRoundnessOrCylindricity argRoundnessOrCylindricity )
        {
            if (argSpecificationMethod == enumSpecificationMethod.Edge)
            {
                return enumMeasurementOverview.Edge;
            }
            // Zero or several segments can't form a preset: {1,3} gives Other, and so does an
            // empty list.
            if (argSegments.Count() > 1)
            {
                return enumMeasurementOverview.Other;
            }
            if (argSegments.Count() < 1)
            {
                return enumMeasurementOverview.Other;
            }
            switch (argSegments.First())
            {
                // Segment 1: one sample with Average gives GapSEG1 unless the work is transparent.
                // Several samples with Range give RunoutSEG1. Every other combination gives Other.
                case 1:
                    if (argNumberOfSamples == 1)
                    {
                        if (argSampleCalc == Commander.enumSampleCalc.Average)
                        {
                            if (argIsTransparent)
                            {
                                return enumMeasurementOverview.Other;
                            }
                            return enumMeasurementOverview.GapSEG1;
                        }
                        else
                        {
                            return enumMeasurementOverview.Other;
                        }
                    }
                    else
                    {
                        if (argSampleCalc == Commander.enumSampleCalc.Range)
                        {
                            return enumMeasurementOverview.RunoutSEG1;
                        }
                        else
                        {
                            return enumMeasurementOverview.Other;
                        }
                    }
                // Segment 2 is the only case that consults RoundnessOrCylindricity. Examples: {2},
                // 10 samples, Range, Cylindricity gives Cylindricity; the same with Average gives
                // AverageOuterDiameter; 1 sample with Average gives OuterDiameter whatever the
                // transparency.
                case 2:
                    if (argNumberOfSamples == 1)
                    {
                        if (argSampleCalc == Commander.enumSampleCalc.Average)
                        {
                            return enumMeasurementOverview.OuterDiameter;
                        }
                        else
                        {
                            return enumMeasurementOverview.Other;
                        }
                    }
                    else
                    {
                        switch (argSampleCalc)
                        {
                            case Commander.enumSampleCalc.Range:
                                switch (argRoundnessOrCylindricity)
                                {
                                    case Commander.enumRoundnessOrCylindricity.Roundness:
                                        return enumMeasurementOverview.Roundness;
                                    case Commander.enumRoundnessOrCylindricity.Cylindricity:
                                        return enumMeasurementOverview.Cylindricity;
                                    default:
                                        return enumMeasurementOverview.Other;
                                }
                            case Commander.enumSampleCalc.Average:
                                return enumMeasurementOverview.AverageOuterDiameter;
                            default:
                                return enumMeasurementOverview.Other;
                        }
                    }
                // Segment 3 follows the same rules as segment 1, giving GapSEG3 and RunoutSEG3.
                case 3:
                    if (argNumberOfSamples == 1)
                    {
                        if (argSampleCalc == Commander.enumSampleCalc.Average)
                        {
                            if (argIsTransparent)
                            {
                                return enumMeasurementOverview.Other;
                            }
                            return enumMeasurementOverview.GapSEG3;
                        }
                        else
                        {
                            return enumMeasurementOverview.Other;
                        }
                    }
                    else
                    {
                        if (argSampleCalc == Commander.enumSampleCalc.Range)
                        {
                            return enumMeasurementOverview.RunoutSEG3;
                        }
                        else
                        {
                            return enumMeasurementOverview.Other;
                        }
                    }
                // Segments 4 to 7, or any other number, give Other.
                default:
                    return enumMeasurementOverview.Other;
            }

        }

        /// <summary>
        /// Kept in step by the NumberOfSamples setter, so it is true exactly when the count is 0.
        /// Setting it directly doesn't change NumberOfSamples.
        /// </summary>
        public bool ZeroRun_Allowed
        {
            get
            {
                return _ZeroRun_Allowed;
            }
            set
            {
                SetProperty(ref _ZeroRun_Allowed, value);
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy. Value fields are duplicated, but Segments,
        /// SegmentsArray, MultilimitsStageLimits and the two parent references point to the same
        /// objects in both copies. Clearing or refilling Segments in place, flipping SegmentsArray
        /// entries, or writing Limit[] through one copy is seen by the other; assigning a new list,
        /// as SetMeasurementOverview does, separates them.
        /// </summary>
        public ParameterSetModel Clone()
        {
            ParameterSetModel copyParameterSet = (ParameterSetModel)this.MemberwiseClone();

            return copyParameterSet;
        }

        /// <summary>
        /// Loads the second group of settings, then in Segment mode rebuilds SegmentsArray from
        /// Segments. Example: Segments {1,3} gives [true,false,true,false,false,false,false].
        /// Numbers outside 1..7 are skipped, and in Edge mode the array is left as it was.
        /// </summary>
        public void LoadSettingsFromLSM_Zalnolio()
        {
            GetParametersetProperties2();
            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Segment)
            {
                // A fresh array each time, so the assignment raises PropertyChanged and an array
                // still held by a clone isn't touched.
                SegmentsArray = new bool[7];
                foreach (var Segment in Segments)
                {
                    if (Segment > 0 && Segment < 8)
                    {
                        SegmentsArray[Segment - 1] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Copies averaging, abnormal-value elimination, the limits of all three judge methods, the
        /// multi-limit stages, analog output, auto-detection and the label from the currently
        /// selected parameter set.
        /// </summary>
        public void GetParametersetProperties2()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            AverageNumberOfTimes = TheCommander.GCOND_AVEN();
            // Enum.ToObject maps the raw count straight to the member with that underlying value.
            // A count with no matching member still converts and gives an unnamed enum value, not
            // an exception.
            NumberOfAveraging = (enumNumberOfAveraging)Enum.ToObject(typeof(enumNumberOfAveraging), AverageNumberOfTimes);
            AverageMethod = TheCommander.GCOND_AVEA();

            AbnormalValueEliminationCount = TheCommander.GABO_N();
            AbnormalValueEliminationUpperLimit = TheCommander.GABO_H();
            AbnormalValueEliminationLowerLimit = TheCommander.GABO_L();

            JudgeMethodUpperLimit = TheCommander.GJDG_H();
            JudgeMethodLowerLimit = TheCommander.GJDG_L();

            NominalToleranceUpperLimit = TheCommander.GJDG_h();
            NominalToleranceLowerLimit = TheCommander.GJDG_l();
            NominalToleranceNominal = TheCommander.GJDG_t();

            MultilimitsStageLimits = TheCommander.GJDG_nn();

            // When the device reports no stage count, 7 is used.
            if (!MultilimitsStageLimits.NumberOfStages.HasValue)
            {
                MultilimitsNumberOfStages = 7;
            }
            else
            {
                MultilimitsNumberOfStages = MultilimitsStageLimits.NumberOfStages;
            }
            // This setter nulls the limits above the stage count, but the six assignments that
            // follow overwrite them from Limit. After loading, L1..L6 therefore hold exactly what
            // the device returned, whatever the count. Limit must have at least seven entries.
            MultilimitsNumberOfStageSet = (enumMultilimitsNumberOfStages)Enum.ToObject(typeof(enumMultilimitsNumberOfStages), MultilimitsNumberOfStages);
            MultilimitsStageLimitL1 = MultilimitsStageLimits.Limit[1];
            MultilimitsStageLimitL2 = MultilimitsStageLimits.Limit[2];
            MultilimitsStageLimitL3 = MultilimitsStageLimits.Limit[3];
            MultilimitsStageLimitL4 = MultilimitsStageLimits.Limit[4];
            MultilimitsStageLimitL5 = MultilimitsStageLimits.Limit[5];
            MultilimitsStageLimitL6 = MultilimitsStageLimits.Limit[6];


            AnalogOutputReference = TheCommander.GEXIO_AN_OUTR();
            AnalogOutputScale = TheCommander.GEXIO_AN_OUTS();

            AutoDetectionNumberOfMeasurement = TheCommander.GAUT_N();
            AutoDetectionInvalidTime = TheCommander.GAUT_D();
            AutoDetectionUpperLimit = TheCommander.GAUT_H();
            AutoDetectionLowerLimit = TheCommander.GAUT_L();
            ParameterSetLabel = TheCommander.GCOND_P_NAME();
        }

        /// <summary>
        /// Selects TheLSMModel.EditParameterSetNo on the device and writes group 1 (edges or
        /// segments and sampling) or group 2 (averaging, limits, analog output, auto-detection). It
        /// then reloads through LoadSettingsFromLSM, so the model reflects what the device now
        /// holds. Any other ConditionNo writes nothing but still selects and reloads. The device
        /// stays on that parameter set afterwards.
        /// </summary>
        public void SetParametersetCondition(int ConditionNo)
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            TheCommander.SCOND_P(TheLSMModel.EditParameterSetNo);
            if (ConditionNo == 1)
            {
                SetParametersetCondition1();
            }
            else if (ConditionNo == 2)
            {
                SetParametersetCondition2();
            }

            LoadSettingsFromLSM();
        }

        /// <summary>
        /// Writes the edge or segment choice, the sample count, the sample calculation and the
        /// roundness/cylindricity choice to the selected set.
        /// </summary>
        public void SetParametersetCondition1()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Edge)
            {
                TheCommander.SEDG_E(StartEdge, EndEdge);
            }
            else
            {
                // In Segment mode the list is rebuilt from the checkboxes in ascending order:
                // [false,true,true,false,false,false,false] gives {2,3}. SegmentsArray must hold
                // at least seven entries, and the list is changed in place, so a clone that shares
                // it changes too.
                Segments.Clear();
                for (int i = 0; i < 7; i++)
                {
                    if (SegmentsArray[i])
                    {
                        Segments.Add(i + 1);
                    }
                }
                TheCommander.SEDG_S(Segments);
            }
            TheCommander.SCOND_SMPN(NumberOfSamples);
            TheCommander.SCOND_SMPA(SampleCalc);
            TheCommander.SDEBUG_RNGTYPE(RoundnessOrCylindricity);
        }

        /// <summary>
        /// Writes the second group of settings to the currently selected set.
        /// </summary>
        public void SetParametersetCondition2()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            // The raw count is derived from the enum again before sending, so NumberOfAveraging
            // decides the value that is written.
            AverageNumberOfTimes = (int)NumberOfAveraging;
            TheCommander.SCOND_AVEN(AverageNumberOfTimes);
            TheCommander.SCOND_AVEA(AverageMethod);

            TheCommander.SABO_N(AbnormalValueEliminationCount);
            TheCommander.SABO_LandH(
                AbnormalValueEliminationLowerLimit,
                AbnormalValueEliminationUpperLimit);

            // Only the limits of TheLSMModel.JudgeMethod are sent. CurrentJudgeMethod isn't
            // consulted, and any other judge method sends no judge limits.
            switch (TheLSMModel.JudgeMethod)
            {
                case enumJudgeMethod.LowerUpperLimit:
                    TheCommander.SJDG_LandH(
                        JudgeMethodLowerLimit,
                        JudgeMethodUpperLimit);
                    break;
                case enumJudgeMethod.MultiLimit:
                    // Limit[0] receives the stage count and Limit[1..6] the editable L1..L6. The
                    // shared MultilimitsStageLimits object is updated in place before it is sent,
                    // and limits nulled by the stage-count setter go out as null.
                    MultilimitsStageLimits.NumberOfStages = (int)MultilimitsNumberOfStageSet;
                    MultilimitsStageLimits.Limit[0] = MultilimitsStageLimits.NumberOfStages;
                    MultilimitsStageLimits.Limit[1] = MultilimitsStageLimitL1;
                    MultilimitsStageLimits.Limit[2] = MultilimitsStageLimitL2;
                    MultilimitsStageLimits.Limit[3] = MultilimitsStageLimitL3;
                    MultilimitsStageLimits.Limit[4] = MultilimitsStageLimitL4;
                    MultilimitsStageLimits.Limit[5] = MultilimitsStageLimitL5;
                    MultilimitsStageLimits.Limit[6] = MultilimitsStageLimitL6;
                    TheCommander.SJDG_nn(MultilimitsStageLimits);
                    break;
                case enumJudgeMethod.NominalTolerance:
                    TheCommander.SJDG_landh(
                        NominalToleranceLowerLimit,
                        NominalToleranceUpperLimit);
                    TheCommander.SJDG_t(NominalToleranceNominal);
                    break;
            }

            TheCommander.SEXIO_AN_OUTR(AnalogOutputReference);
            TheCommander.SEXIO_AN_OUTS(AnalogOutputScale);

            TheCommander.SAUT_N(AutoDetectionNumberOfMeasurement);
            TheCommander.SAUT_D(AutoDetectionInvalidTime);
            TheCommander.SAUT_LandH(
                AutoDetectionLowerLimit,
                AutoDetectionUpperLimit);
        }

        /// <summary>
        /// Loads another parameter set without leaving it selected. It saves the device's current
        /// number, selects ParametersetNo, loads, then selects the saved number again. Example:
        /// with the device on 1, a call with 4 leaves the model holding set 4 and the device back
        /// on 1.
        /// </summary>
        public void GetParametersetCondition(int ParametersetNo)
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            int parametersetNoBK = TheCommander.GCOND_P();
            TheCommander.SCOND_P(ParametersetNo);
            LoadSettingsFromLSM();
            TheCommander.SCOND_P(parametersetNoBK);
        }

        /// <summary>
        /// Set from the device on load, and from NumberOfAveraging before the
        /// SetParametersetCondition2 and SetParametersetConditionAll sends.
        /// WriteBackParametersetCondition sends it as stored.
        /// </summary>
        public int AverageNumberOfTimes
        {
            get
            {
                return _AverageNumberOfTimes;
            }
            set
            {
                SetProperty(ref _AverageNumberOfTimes, value);
            }
        }

        public enumNumberOfAveraging NumberOfAveraging
        {
            get
            {
                return _NumberOfAveraging;
            }
            set
            {
                SetProperty(ref _NumberOfAveraging, value);
            }
        }

        public enumAveragingMethod AverageMethod
        {
            get
            {
                return _AverageMethod;
            }
            set
            {
                SetProperty(ref _AverageMethod, value);
            }
        }

        /// <summary>
        /// Also sent on its own by Send_AbnormalValueEliminationCount.
        /// </summary>
        public int? AbnormalValueEliminationCount
        {
            get
            {
                return _AbnormalValueEliminationCount;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationCount, value);
            }
        }

        public Decimal? AbnormalValueEliminationUpperLimit
        {
            get
            {
                return _AbnormalValueEliminationUpperLimit;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationUpperLimit, value);
            }
        }

        public Decimal? AbnormalValueEliminationLowerLimit
        {
            get
            {
                return _AbnormalValueEliminationLowerLimit;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationLowerLimit, value);
            }
        }

        public Decimal? JudgeMethodUpperLimit
        {
            get
            {
                return _JudgeMethodUpperLimit;
            }
            set
            {
                SetProperty(ref _JudgeMethodUpperLimit, value);
            }
        }

        public Decimal? JudgeMethodLowerLimit
        {
            get
            {
                return _JudgeMethodLowerLimit;
            }
            set
            {
                SetProperty(ref _JudgeMethodLowerLimit, value);
            }
        }

        public Decimal? NominalToleranceUpperLimit
        {
            get
            {
                return _NominalToleranceUpperLimit;
            }
            set
            {
                SetProperty(ref _NominalToleranceUpperLimit, value);
            }
        }

        public Decimal? NominalToleranceLowerLimit
        {
            get
            {
                return _NominalToleranceLowerLimit;
            }
            set
            {
                SetProperty(ref _NominalToleranceLowerLimit, value);
            }
        }

        public Decimal? NominalToleranceNominal
        {
            get
            {
                return _NominalToleranceNominal;
            }
            set
            {
                SetProperty(ref _NominalToleranceNominal, value);
            }
        }

        /// <summary>
        /// The nullable count read from the device, or 7 when the device has none. Writes use
        /// MultilimitsNumberOfStageSet instead.
        /// </summary>
        public int? MultilimitsNumberOfStages
        {
            get
            {
                return _MultilimitsNumberOfStages;
            }
            set
            {
                SetProperty(ref _MultilimitsNumberOfStages, value);
            }
        }

        public enumMultilimitsNumberOfStages MultilimitsNumberOfStageSet
        {
            get
            {
                return _MultilimitsNumberOfStageSet;
            }
            set
            {
                SetProperty(ref _MultilimitsNumberOfStageSet, value);
                // Stage count N keeps L1..L(N-1) and nulls the rest: N4 clears L4, L5 and L6 and
                // keeps L1..L3. N7, and any member not listed, clears nothing. Lowering the count
                // and raising it again doesn't restore the cleared values, and
                // MultilimitsNumberOfStages isn't updated here.
                switch (value)
                {
                    case enumMultilimitsNumberOfStages.N6:
                        MultilimitsStageLimitL6 = null;
                        break;
                    case enumMultilimitsNumberOfStages.N5:
                        MultilimitsStageLimitL6 = null;
                        MultilimitsStageLimitL5 = null;
                        break;
                    case enumMultilimitsNumberOfStages.N4:
                        MultilimitsStageLimitL6 = null;
                        MultilimitsStageLimitL5 = null;
                        MultilimitsStageLimitL4 = null;
                        break;
                    case enumMultilimitsNumberOfStages.N3:
                        MultilimitsStageLimitL6 = null;
                        MultilimitsStageLimitL5 = null;
                        MultilimitsStageLimitL4 = null;
                        MultilimitsStageLimitL3 = null;
                        break;
                }
            }
        }

        /// <summary>
        /// Replaced on each load. The write methods change its NumberOfStages and Limit entries in
        /// place instead of assigning a new object, so those changes raise no PropertyChanged.
        /// </summary>
        public Commander.classStageLimits MultilimitsStageLimits
        {
            get
            {
                return _MultilimitsStageLimits;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimits, value);
            }
        }

        /// <summary>
        /// L1..L6 are copied to Limit[1]..Limit[6] on write; a stage count of N keeps L1..L(N-1) in
        /// use.
        /// </summary>
        public Decimal? MultilimitsStageLimitL1
        {
            get
            {
                return _MultilimitsStageLimitL1;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL1, value);
            }
        }

        public Decimal? MultilimitsStageLimitL2
        {
            get
            {
                return _MultilimitsStageLimitL2;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL2, value);
            }
        }

        public Decimal? MultilimitsStageLimitL3
        {
            get
            {
                return _MultilimitsStageLimitL3;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL3, value);
            }
        }

        public Decimal? MultilimitsStageLimitL4
        {
            get
            {
                return _MultilimitsStageLimitL4;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL4, value);
            }
        }

        public Decimal? MultilimitsStageLimitL5
        {
            get
            {
                return _MultilimitsStageLimitL5;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL5, value);
            }
        }

        public Decimal? MultilimitsStageLimitL6
        {
            get
            {
                return _MultilimitsStageLimitL6;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL6, value);
            }
        }

        public Decimal? AnalogOutputReference
        {
            get
            {
                return _AnalogOutputReference;
            }
            set
            {
                SetProperty(ref _AnalogOutputReference, value);
            }
        }

        public Commander.enumAnalogScale AnalogOutputScale
        {
            get
            {
                return _AnalogOutputScale;
            }
            set
            {
                SetProperty(ref _AnalogOutputScale, value);
            }
        }

        public int? AutoDetectionNumberOfMeasurement
        {
            get
            {
                return _AutoDetectionNumberOfMeasurement;
            }
            set
            {
                SetProperty(ref _AutoDetectionNumberOfMeasurement, value);
            }
        }

        public int? AutoDetectionInvalidTime
        {
            get
            {
                return _AutoDetectionInvalidTime;
            }
            set
            {
                SetProperty(ref _AutoDetectionInvalidTime, value);
            }
        }

        public Decimal? AutoDetectionUpperLimit
        {
            get
            {
                return _AutoDetectionUpperLimit;
            }
            set
            {
                SetProperty(ref _AutoDetectionUpperLimit, value);
            }
        }

        public Decimal? AutoDetectionLowerLimit
        {
            get
            {
                return _AutoDetectionLowerLimit;
            }
            set
            {
                SetProperty(ref _AutoDetectionLowerLimit, value);
            }
        }

        public LSMModel.enumEnabledSelection Statistical
        {
            get
            {
                return _Statistical;
            }
            set
            {
                SetProperty(ref _Statistical, value);
            }
        }

        public string ParameterSetLabel
        {
            get
            {
                return _ParameterSetLabel;
            }
            set
            {
                SetProperty(ref _ParameterSetLabel, value);
            }
        }

        /// <summary>
        /// ClearAutoAdjustStatus resets this to NONE.
        /// </summary>
        public LSMModel.enumParameterSetAutoAdjust ParameterSetAutoAdjust
        {
            get
            {
                return _ParameterSetAutoAdjust;
            }
            set
            {
                SetProperty(ref _ParameterSetAutoAdjust, value);
            }
        }

        public enumJudgeMethod CurrentJudgeMethod
        {
            get
            {
                return _CurrentJudgeMethod;
            }
            set
            {
                SetProperty(ref _CurrentJudgeMethod, value);
            }
        }

        /// <summary>
        /// Writes only the label, to parameter set DestNo, and selects the previously selected set
        /// again afterwards. It reads the backing field directly.
        /// </summary>
        public void Send_ParameterSetLabel(int DestNo)
        {
            int OriginalNo;
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            OriginalNo = TheCommander.GCOND_P();
            TheCommander.SCOND_P(DestNo);
            TheCommander.SCOND_P_NAME(_ParameterSetLabel);
            TheCommander.SCOND_P(OriginalNo);
        }

        /// <summary>
        /// Writes only the count, to whichever parameter set is currently selected, without
        /// changing the selection.
        /// </summary>
        public void Send_AbnormalValueEliminationCount()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }
            TheCommander.SABO_N(AbnormalValueEliminationCount);
        }

        /// <summary>
        /// Element changes don't pass through this setter, so SetMeasurementOverview raises
        /// PropertyChanged for it by name after editing entries.
        /// </summary>
        public bool[] SegmentsArray
        {
            get
            {
                return _SegmentsArray;
            }
            set
            {
                SetProperty(ref _SegmentsArray, value);
            }
        }

        /// <summary>
        /// Copies this whole model into parameter set DestNo: the writes of
        /// SetParametersetCondition1 and SetParametersetCondition2 plus the label, placed between
        /// saving and restoring the device's selected set. Unlike SetParametersetCondition it
        /// doesn't reload afterwards, so the model keeps its own values and isn't refreshed from
        /// the device.
        /// </summary>
        public void SetParametersetConditionAll(int DestNo)
        {
            int parametersetNoBK;
            int i;

            if (TheLSMModel.Rebooting)
            {
                return;
            }

            parametersetNoBK = TheCommander.GCOND_P();
            TheCommander.SCOND_P(DestNo);

            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Edge)
            {
                TheCommander.SEDG_E(StartEdge, EndEdge);
            }
            else
            {
                // Same rebuild as in SetParametersetCondition1: ascending segment numbers from the
                // checked entries, changing the shared list in place.
                Segments.Clear();
                for (i = 0; i < 7; i++)
                {
                    if (SegmentsArray[i])
                    {
                        Segments.Add(i + 1);
                    }
                }
                TheCommander.SEDG_S(Segments);
            }
            TheCommander.SCOND_SMPN(NumberOfSamples);
            TheCommander.SCOND_SMPA(SampleCalc);
            TheCommander.SDEBUG_RNGTYPE(RoundnessOrCylindricity);

            AverageNumberOfTimes = (int)NumberOfAveraging;
            TheCommander.SCOND_AVEN(AverageNumberOfTimes);
            TheCommander.SCOND_AVEA(AverageMethod);

            TheCommander.SABO_N(AbnormalValueEliminationCount);
            TheCommander.SABO_LandH(
                AbnormalValueEliminationLowerLimit,
                AbnormalValueEliminationUpperLimit);

            // Sends the limits of TheLSMModel.JudgeMethod only, exactly as
            // SetParametersetCondition2 does.
            switch (TheLSMModel.JudgeMethod)
            {
                case enumJudgeMethod.LowerUpperLimit:
                    TheCommander.SJDG_LandH(
                        JudgeMethodLowerLimit,
                        JudgeMethodUpperLimit);
                    break;
                case enumJudgeMethod.MultiLimit:
                    MultilimitsStageLimits.NumberOfStages = (int)MultilimitsNumberOfStageSet;
                    MultilimitsStageLimits.Limit[0] = MultilimitsStageLimits.NumberOfStages;
                    MultilimitsStageLimits.Limit[1] = MultilimitsStageLimitL1;
                    MultilimitsStageLimits.Limit[2] = MultilimitsStageLimitL2;
                    MultilimitsStageLimits.Limit[3] = MultilimitsStageLimitL3;
                    MultilimitsStageLimits.Limit[4] = MultilimitsStageLimitL4;
                    MultilimitsStageLimits.Limit[5] = MultilimitsStageLimitL5;
                    MultilimitsStageLimits.Limit[6] = MultilimitsStageLimitL6;
                    TheCommander.SJDG_nn(MultilimitsStageLimits);
                    break;
                case enumJudgeMethod.NominalTolerance:
                    TheCommander.SJDG_landh(
                        NominalToleranceLowerLimit,
                        NominalToleranceUpperLimit);
                    TheCommander.SJDG_t(NominalToleranceNominal);
                    break;
            }

            TheCommander.SEXIO_AN_OUTR(AnalogOutputReference);
            TheCommander.SEXIO_AN_OUTS(AnalogOutputScale);

            TheCommander.SAUT_N(AutoDetectionNumberOfMeasurement);
            TheCommander.SAUT_D(AutoDetectionInvalidTime);
            TheCommander.SAUT_LandH(
                AutoDetectionLowerLimit,
                AutoDetectionUpperLimit);

            // The label is written before the selection is restored, so it goes to DestNo.
            TheCommander.SCOND_P_NAME(_ParameterSetLabel);

            TheCommander.SCOND_P(parametersetNoBK);
        }

        public bool SampleCalc_Allowed
        {
            get
            {
                return _SampleCalc_Allowed;
            }
            set
            {
                SetProperty(ref _SampleCalc_Allowed, value);
            }
        }

        public bool AbnormalValueEliminationCountValid
        {
            get
            {
                return _AbnormalValueEliminationCountValid;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationCountValid, value);
            }
        }

        public bool AbnormalValueEliminationUpperLimitValid
        {
            get
            {
                return _AbnormalValueEliminationUpperLimitValid;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationUpperLimitValid, value);
            }
        }

        public bool AbnormalValueEliminationLowerLimitValid
        {
            get
            {
                return _AbnormalValueEliminationLowerLimitValid;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationLowerLimitValid, value);
            }
        }

        public bool AbnormalValueEliminationLimitRelationValid
        {
            get
            {
                return _AbnormalValueEliminationLimitRelationValid;
            }
            set
            {
                SetProperty(ref _AbnormalValueEliminationLimitRelationValid, value);
            }
        }

        public bool JudgeMethodUpperLimitValid
        {
            get
            {
                return _JudgeMethodUpperLimitValid;
            }
            set
            {
                SetProperty(ref _JudgeMethodUpperLimitValid, value);
            }
        }

        public bool JudgeMethodLowerLimitValid
        {
            get
            {
                return _JudgeMethodLowerLimitValid;
            }
            set
            {
                SetProperty(ref _JudgeMethodLowerLimitValid, value);
            }
        }

        public bool JudgeMethodLimitRelationValid
        {
            get
            {
                return _JudgeMethodLimitRelationValid;
            }
            set
            {
                SetProperty(ref _JudgeMethodLimitRelationValid, value);
            }
        }

        public bool NominalToleranceUpperLimitValid
        {
            get
            {
                return _NominalToleranceUpperLimitValid;
            }
            set
            {
                SetProperty(ref _NominalToleranceUpperLimitValid, value);
            }
        }

        public bool NominalToleranceLowerLimitValid
        {
            get
            {
                return _NominalToleranceLowerLimitValid;
            }
            set
            {
                SetProperty(ref _NominalToleranceLowerLimitValid, value);
            }
        }

        public bool NominalToleranceNominalValid
        {
            get
            {
                return _NominalToleranceNominalValid;
            }
            set
            {
                SetProperty(ref _NominalToleranceNominalValid, value);
            }
        }

        public bool NominalToleranceLimitRelationValid
        {
            get
            {
                return _NominalToleranceLimitRelationValid;
            }
            set
            {
                SetProperty(ref _NominalToleranceLimitRelationValid, value);
            }
        }

        public bool MultilimitsNumberOfStagesValid
        {
            get
            {
                return _MultilimitsNumberOfStagesValid;
            }
            set
            {
                SetProperty(ref _MultilimitsNumberOfStagesValid, value);
            }
        }

        public bool MultilimitsNumberOfStageSetValid
        {
            get
            {
                return _MultilimitsNumberOfStageSetValid;
            }
            set
            {
                SetProperty(ref _MultilimitsNumberOfStageSetValid, value);
            }
        }

        public bool MultilimitsStageLimitL1Valid
        {
            get
            {
                return _MultilimitsStageLimitL1Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL1Valid, value);
            }
        }

        public bool MultilimitsStageLimitL2Valid
        {
            get
            {
                return _MultilimitsStageLimitL2Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL2Valid, value);
            }
        }

        public bool MultilimitsStageLimitL3Valid
        {
            get
            {
                return _MultilimitsStageLimitL3Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL3Valid, value);
            }
        }

        public bool MultilimitsStageLimitL4Valid
        {
            get
            {
                return _MultilimitsStageLimitL4Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL4Valid, value);
            }
        }

        public bool MultilimitsStageLimitL5Valid
        {
            get
            {
                return _MultilimitsStageLimitL5Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL5Valid, value);
            }
        }

        public bool MultilimitsStageLimitL6Valid
        {
            get
            {
                return _MultilimitsStageLimitL6Valid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL6Valid, value);
            }
        }

        public bool MultilimitsStageLimitL1andL2RelationValid
        {
            get
            {
                return _MultilimitsStageLimitL1andL2RelationValid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL1andL2RelationValid, value);
            }
        }

        public bool MultilimitsStageLimitL2andL3RelationValid
        {
            get
            {
                return _MultilimitsStageLimitL2andL3RelationValid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL2andL3RelationValid, value);
            }
        }

        public bool MultilimitsStageLimitL3andL4RelationValid
        {
            get
            {
                return _MultilimitsStageLimitL3andL4RelationValid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL3andL4RelationValid, value);
            }
        }

        public bool MultilimitsStageLimitL4andL5RelationValid
        {
            get
            {
                return _MultilimitsStageLimitL4andL5RelationValid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL4andL5RelationValid, value);
            }
        }

        public bool MultilimitsStageLimitL5andL6RelationValid
        {
            get
            {
                return _MultilimitsStageLimitL5andL6RelationValid;
            }
            set
            {
                SetProperty(ref _MultilimitsStageLimitL5andL6RelationValid, value);
            }
        }

        public bool AutoDetectionNumberOfMeasurementValid
        {
            get
            {
                return _AutoDetectionNumberOfMeasurementValid;
            }
            set
            {
                SetProperty(ref _AutoDetectionNumberOfMeasurementValid, value);
            }
        }

        public bool AutoDetectionInvalidTimeValid
        {
            get
            {
                return _AutoDetectionInvalidTimeValid;
            }
            set
            {
                SetProperty(ref _AutoDetectionInvalidTimeValid, value);
            }
        }

        public bool AutoDetectionUpperLimitValid
        {
            get
            {
                return _AutoDetectionUpperLimitValid;
            }
            set
            {
                SetProperty(ref _AutoDetectionUpperLimitValid, value);
            }
        }

        public bool AutoDetectionLowerLimitValid
        {
            get
            {
                return _AutoDetectionLowerLimitValid;
            }
            set
            {
                SetProperty(ref _AutoDetectionLowerLimitValid, value);
            }
        }

        public bool AutoDetectionLimitLRelationValid
        {
            get
            {
                return _AutoDetectionLimitLRelationValid;
            }
            set
            {
                SetProperty(ref _AutoDetectionLimitLRelationValid, value);
            }
        }

        public bool AnalogOutputReferenceValid
        {
            get
            {
                return _AnalogOutputReferenceValid;
            }
            set
            {
                SetProperty(ref _AnalogOutputReferenceValid, value);
            }
        }

        /// <summary>
        /// Writes every setting back to the currently selected parameter set without deriving
        /// anything. Segments is sent as held, not rebuilt from SegmentsArray, and
        /// AverageNumberOfTimes as stored, not recomputed from NumberOfAveraging. Unlike the other
        /// write paths, it sends the limits of all three judge methods.
        /// </summary>
        public void WriteBackParametersetCondition()
        {
            if (TheLSMModel.Rebooting)
            {
                return;
            }

            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Edge)
            {
                TheCommander.SEDG_E(StartEdge, EndEdge);
            }
            else
            {
                TheCommander.SEDG_S(Segments);
            }
            TheCommander.SCOND_SMPN(NumberOfSamples);
            TheCommander.SCOND_SMPA(SampleCalc);
            TheCommander.SDEBUG_RNGTYPE(RoundnessOrCylindricity);

            // Sent as stored, so a NumberOfAveraging change made since the last load or
            // SetParametersetCondition2 doesn't reach the device here.
            TheCommander.SCOND_AVEN(AverageNumberOfTimes);
            TheCommander.SCOND_AVEA(AverageMethod);

            TheCommander.SABO_N(AbnormalValueEliminationCount);
            TheCommander.SABO_LandH(
                AbnormalValueEliminationLowerLimit,
                AbnormalValueEliminationUpperLimit);

            // 全ての判定方法についての上下限値をCNに読み込ませて、
            // LSMの現在の判定方法の上下限値だけを維持する
            enumJudgeMethod currentJudgeMethod = TheCommander.GJDG_T();
            // 上下限方式
            TheCommander.SJDG_T(enumJudgeMethod.LowerUpperLimit);
            // Each SJDG_T switch must come before the limit writes of its method. The final SJDG_T
            // restores the type read by GJDG_T, so the device ends on its original judge method.
            TheCommander.SJDG_LandH(
                JudgeMethodLowerLimit,
                JudgeMethodUpperLimit);
            // 多段数式
            TheCommander.SJDG_T(enumJudgeMethod.MultiLimit);
            // The same in-place filling of MultilimitsStageLimits as in SetParametersetCondition2;
            // limits nulled by a smaller stage count are sent as null.
            MultilimitsStageLimits.NumberOfStages = (int)MultilimitsNumberOfStageSet;
            MultilimitsStageLimits.Limit[0] = MultilimitsStageLimits.NumberOfStages;
            MultilimitsStageLimits.Limit[1] = MultilimitsStageLimitL1;
            MultilimitsStageLimits.Limit[2] = MultilimitsStageLimitL2;
            MultilimitsStageLimits.Limit[3] = MultilimitsStageLimitL3;
            MultilimitsStageLimits.Limit[4] = MultilimitsStageLimitL4;
            MultilimitsStageLimits.Limit[5] = MultilimitsStageLimitL5;
            MultilimitsStageLimits.Limit[6] = MultilimitsStageLimitL6;
            TheCommander.SJDG_nn(MultilimitsStageLimits);
            // 基準値寸法方式
            TheCommander.SJDG_T(enumJudgeMethod.NominalTolerance);
            TheCommander.SJDG_t(NominalToleranceNominal);
            TheCommander.SJDG_landh(
                NominalToleranceLowerLimit,
                NominalToleranceUpperLimit);
            TheCommander.SJDG_t(NominalToleranceNominal);
            // Switches the device back to the judge type it had when this method began.
            TheCommander.SJDG_T(currentJudgeMethod);

            // LSMのバグのため、一度NoneにしてからNoneでなければ値を入れる
            TheCommander.SEXIO_AN_OUTR(null);
            // 準備完了時電圧出力設定
            TheCommander.SEXIO_AN_OUTR(AnalogOutputReference);
            // アナログ出力スケール
            TheCommander.SEXIO_AN_OUTS(AnalogOutputScale);

            TheCommander.SAUT_N(AutoDetectionNumberOfMeasurement);
            TheCommander.SAUT_D(AutoDetectionInvalidTime);
            TheCommander.SAUT_LandH(
                AutoDetectionLowerLimit,
                AutoDetectionUpperLimit);

            // The label is written last, still to the currently selected set.
            TheCommander.SCOND_P_NAME(_ParameterSetLabel);
        }

        /// <summary>
        /// Runs WriteBackParametersetCondition against parameter set PNo, then selects the previous
        /// set again. It has no Rebooting check of its own: while rebooting the selection is still
        /// switched and restored, and only the inner write-back is skipped.
        /// </summary>
        public void WriteBackSpecifiedParametersetCondition( int PNo )
        {
            int pnoBK = TheCommander.GCOND_P();
            TheCommander.SCOND_P(PNo);
            WriteBackParametersetCondition();
            TheCommander.SCOND_P(pnoBK);
        }

        public bool NumberOfSamplesValid
        {
            get
            {
                return _NumberOfSamplesValid;
            }
            set
            {
                SetProperty(ref _NumberOfSamplesValid, value);
            }
        }

        public bool StartEdgeValid
        {
            get
            {
                return _StartEdgeValid;
            }
            set
            {
                SetProperty(ref _StartEdgeValid, value);
            }
        }

        public bool EndEdgeValid
        {
            get
            {
                return _EndEdgeValid;
            }
            set
            {
                SetProperty(ref _EndEdgeValid, value);
            }
        }

        public bool EdgeValueRelationValid
        {
            get
            {
                return _EdgeValueRelationValid;
            }
            set
            {
                SetProperty(ref _EdgeValueRelationValid, value);
            }
        }

        /// <summary>
        /// Local change only; nothing is sent to the device.
        /// </summary>
        public void ClearAutoAdjustStatus()
        {
            ParameterSetAutoAdjust = LSMModel.enumParameterSetAutoAdjust.NONE;
        }

        public void LoadSettingsFromLSM_Galdetix()
        {
            return;
        }

        /// <summary>
        /// Applies a preset to the local properties only, with no device call. It is the
        /// counterpart of GetMeasurementOverview: for non-transparent work in Segment mode,
        /// classifying the result again gives back the same preset, for every preset except Other
        /// and Edge.
        /// </summary>
        public void SetMeasurementOverview(enumMeasurementOverview argMeasurementOverview)
        {
            switch (argMeasurementOverview)
            {
                case enumMeasurementOverview.OuterDiameter:
                    Segments = new List<int> { 2 };
                    NumberOfSamples = 1;
                    SampleCalc = Commander.enumSampleCalc.Average;
                    break;
                case enumMeasurementOverview.AverageOuterDiameter:
                    Segments = new List<int> { 2 };
                    // A count of exactly 1 would classify as OuterDiameter, so it becomes 0, which
                    // also sets ZeroRun_Allowed. Any other count is kept. Example: 1 becomes 0,
                    // while 8 stays 8.
                    if (NumberOfSamples == 1)
                    {
                        NumberOfSamples = 0;
                    }
                    SampleCalc = Commander.enumSampleCalc.Average;
                    break;
                case enumMeasurementOverview.RunoutSEG1:
                    Segments = new List<int> { 1 };
                    if (NumberOfSamples == 1)
                    {
                        NumberOfSamples = 0;
                    }
                    SampleCalc = Commander.enumSampleCalc.Range;
                    break;
                case enumMeasurementOverview.RunoutSEG3:
                    Segments = new List<int> { 3 };
                    if (NumberOfSamples == 1)
                    {
                        NumberOfSamples = 0;
                    }
                    SampleCalc = Commander.enumSampleCalc.Range;
                    break;
                // Roundness and Cylindricity are the only presets that also set
                // RoundnessOrCylindricity.
                case enumMeasurementOverview.Roundness:
                    RoundnessOrCylindricity = Commander.enumRoundnessOrCylindricity.Roundness;
                    Segments = new List<int> { 2 };
                    if (NumberOfSamples == 1)
                    {
                        NumberOfSamples = 0;
                    }
                    SampleCalc = Commander.enumSampleCalc.Range;
                    break;
                case enumMeasurementOverview.Cylindricity:
                    RoundnessOrCylindricity = Commander.enumRoundnessOrCylindricity.Cylindricity;
                    Segments = new List<int> { 2 };
                    if (NumberOfSamples == 1)
                    {
                        NumberOfSamples = 0;
                    }
                    SampleCalc = Commander.enumSampleCalc.Range;
                    break;
                // The gap presets force exactly one sample with Average.
                case enumMeasurementOverview.GapSEG1:
                    Segments = new List<int> { 1 };
                    NumberOfSamples = 1;
                    SampleCalc = Commander.enumSampleCalc.Average;
                    break;
                case enumMeasurementOverview.GapSEG3:
                    Segments = new List<int> { 3 };
                    NumberOfSamples = 1;
                    SampleCalc = Commander.enumSampleCalc.Average;
                    break;
                // Other and Edge change nothing except MeasurementOverview.
                case enumMeasurementOverview.Other:
                    break;
                case enumMeasurementOverview.Edge:
                    break;
            }
            MeasurementOverview = argMeasurementOverview;
            // In Segment mode the checkboxes are rewritten in place to match the new Segments, so
            // SegmentsArray must already exist with seven entries. Example: the RunoutSEG3 preset
            // leaves only index 2 true.
            if (TheLSMModel.SpecificationMethod == enumSpecificationMethod.Segment)
            {
                for (int i = 1; i <= 7; i++)
                {
                    SegmentsArray[i - 1] = false;
                }
                foreach (var seg in Segments)
                {
                    if (1 <= seg && seg <= 7)
                    {
                        SegmentsArray[seg - 1] = true;
                    }
                }
                // Entries changed in place bypass SetProperty, so the change is announced by name.
                RaisePropertyChanged("SegmentsArray");

            }
        }

        /// <summary>
        /// The values are set explicitly and don't follow declaration order, so moving a member
        /// leaves its numeric value unchanged.
        /// </summary>
        public enum enumMeasurementOverview
        {
            OuterDiameter = 2,
            RunoutSEG1 = 3,
            RunoutSEG3 = 4,
            AverageOuterDiameter = 5,
            Roundness = 0,
            Cylindricity = 1,
            GapSEG1 = 6,
            GapSEG3 = 7,
            Other = 8,
            Edge = 9,
        }
    }
}
