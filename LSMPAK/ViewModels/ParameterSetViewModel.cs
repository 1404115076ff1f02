/*
 * Exposes one editable parameter set to a WPF view as Reactive.Bindings properties. The
 * constructor takes LSMobj.TheLSMModel.EditParameterSet once and turns each of its properties into
 * a ReactiveProperty with ToReactivePropertyAsSynchronized. Each link runs both ways: a value
 * written by the view goes to the model's setter, and a PropertyChanged event raised by the model
 * updates the matching property here. The properties fall into two groups, the settings themselves
 * and the bool "Valid" flags. The view model computes none of the flags; all of their values come
 * from the model.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Windows;

using ComLib;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Prism.Mvvm;

using System.ComponentModel;

namespace LSMPAK.ViewModels
{
    /// <summary>
    /// Holds no logic beyond the constructor. Every public property is created there and is meant
    /// to be read after construction. Replacing one of them through its public setter would leave
    /// the view bound to a property that is no longer linked to the model.
    /// </summary>
    public class ParameterSetViewModel : BindableBase, INotifyPropertyChanged
    {
        /// <summary>
        /// Set from the constructor's LSMobj argument. The model references below are read through
        /// it once, during construction.
        /// </summary>
        private LSMclass TheLSMclass;
        private LSMModel TheLSMModel;
        /// <summary>
        /// The edit parameter set captured at construction. Every property below stays tied to this
        /// instance, even if TheLSMModel.EditParameterSet later points to another object.
        /// </summary>
        private ParameterSetModel TheParameterSetModel;
        private ViewModel ParentVM;

        /// <summary>
        /// StartEdge and EndEdge are plain ints, so they cannot be empty. Their checks are reported
        /// by StartEdgeValid, EndEdgeValid and EdgeValueRelationValid.
        /// </summary>
        public ReactiveProperty<int> StartEdge { get; set; }
        public ReactiveProperty<int> EndEdge { get; set; }
        /// <summary>
        /// Only a reassignment of the whole list reaches the other side. Adding to or removing from
        /// the same List&lt;int&gt; instance raises no change notification.
        /// </summary>
        public ReactiveProperty<List<int>> Segments { get; set; }
        public ReactiveProperty<int> NumberOfSamples { get; set; }
        /// <summary>
        /// Two-way like the rest, so a binding to SampleCalc_Allowed could also write into the
        /// model.
        /// </summary>
        public ReactiveProperty<Commander.enumSampleCalc> SampleCalc { get; set; }
        public ReactiveProperty<bool> SampleCalc_Allowed { get; set; }
        public ReactiveProperty<ParameterSetModel.enumMeasurementOverview> MeasurementOverview { get; set; }
        public ReactiveProperty<int> AverageNumberOfTimes { get; set; }
        public ReactiveProperty<enumAveragingMethod> AverageMethod { get; set; }
        /// <summary>
        /// The abnormal-value and limit settings below are nullable, and a null value passes
        /// through to the model unchanged in either direction.
        /// </summary>
        public ReactiveProperty<int?> AbnormalValueEliminationCount { get; set; }
        public ReactiveProperty<decimal?> AbnormalValueEliminationUpperLimit { get; set; }
        public ReactiveProperty<decimal?> AbnormalValueEliminationLowerLimit { get; set; }
        public ReactiveProperty<decimal?> JudgeMethodUpperLimit { get; set; }
        public ReactiveProperty<decimal?> JudgeMethodLowerLimit { get; set; }
        public ReactiveProperty<decimal?> NominalToleranceUpperLimit { get; set; }
        public ReactiveProperty<decimal?> NominalToleranceLowerLimit { get; set; }
        public ReactiveProperty<decimal?> NominalToleranceNominal { get; set; }
        /// <summary>
        /// The number of stages appears three ways: as an int?, as an enum, and as a
        /// Commander.classStageLimits object beside the separate L1 to L6 values. This class does
        /// not keep them consistent, so any link between them has to come from the model.
        /// </summary>
        public ReactiveProperty<int?> MultilimitsNumberOfStages { get; set; }
        public ReactiveProperty<enumMultilimitsNumberOfStages> MultilimitsNumberOfStageSet { get; set; }
        public ReactiveProperty<Commander.classStageLimits> MultilimitsStageLimits { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL1 { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL2 { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL3 { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL4 { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL5 { get; set; }
        public ReactiveProperty<decimal?> MultilimitsStageLimitL6 { get; set; }
        public ReactiveProperty<decimal?> AnalogOutputReference { get; set; } 
        public ReactiveProperty<Commander.enumAnalogScale> AnalogOutputScale { get; set; }
        public ReactiveProperty<int?> AutoDetectionNumberOfMeasurement { get; set; }
        public ReactiveProperty<int?> AutoDetectionInvalidTime { get; set; }
        public ReactiveProperty<decimal?> AutoDetectionUpperLimit { get; set; }
        public ReactiveProperty<decimal?> AutoDetectionLowerLimit { get; set; }
        /// <summary>
        /// These three use types nested in LSMModel and ParameterSetModel, not the Commander types
        /// used for the sampling and analog settings above.
        /// </summary>
        public ReactiveProperty<LSMModel.enumEnabledSelection> Statistical { get; set; }
        public ReactiveProperty<String> ParameterSetLabel { get; set; }
        public ReactiveProperty<LSMModel.enumParameterSetAutoAdjust> ParameterSetAutoAdjust { get; set; }
        /// <summary>
        /// The validity flags mirror model properties of the same name with a "Valid" suffix. A
        /// view can bind to them, for example to mark an input, but nothing here sets them.
        /// </summary>
        public ReactiveProperty<bool> AbnormalValueEliminationCountValid { get; set; }
        public ReactiveProperty<bool> AbnormalValueEliminationUpperLimitValid { get; set; }
        public ReactiveProperty<bool> AbnormalValueEliminationLowerLimitValid { get; set; }
        public ReactiveProperty<bool> AbnormalValueEliminationLimitRelationValid { get; set; }
        public ReactiveProperty<bool> JudgeMethodUpperLimitValid { get; set; }
        public ReactiveProperty<bool> JudgeMethodLowerLimitValid { get; set; }
        public ReactiveProperty<bool> JudgeMethodLimitRelationValid { get; set; }
        public ReactiveProperty<bool> NominalToleranceUpperLimitValid { get; set; }
        public ReactiveProperty<bool> NominalToleranceLowerLimitValid { get; set; }
        public ReactiveProperty<bool> NominalToleranceNominalValid { get; set; }
        public ReactiveProperty<bool> NominalToleranceLimitRelationValid { get; set; }
        public ReactiveProperty<bool> MultilimitsNumberOfStagesValid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL1Valid { get; set; } 
        public ReactiveProperty<bool> MultilimitsStageLimitL2Valid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL3Valid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL4Valid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL5Valid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL6Valid { get; set; }
        /// <summary>
        /// The relation flags cover the five adjacent pairs from L1/L2 to L5/L6. The six per-stage
        /// flags above cover each limit on its own.
        /// </summary>
        public ReactiveProperty<bool> MultilimitsStageLimitL1andL2RelationValid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL2andL3RelationValid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL3andL4RelationValid { get; set; }

        public ReactiveProperty<bool> MultilimitsStageLimitL4andL5RelationValid { get; set; }
        public ReactiveProperty<bool> MultilimitsStageLimitL5andL6RelationValid { get; set; }
        public ReactiveProperty<bool> AutoDetectionNumberOfMeasurementValid { get; set; }
        public ReactiveProperty<bool> AutoDetectionInvalidTimeValid { get; set; }
        public ReactiveProperty<bool> AutoDetectionUpperLimitValid { get; set; }
        public ReactiveProperty<bool> AutoDetectionLowerLimitValid { get; set; }
        /// <summary>
        /// The single relation flag for the auto-detection upper and lower limits, next to the
        /// per-limit flags.
        /// </summary>
        public ReactiveProperty<bool> AutoDetectionLimitLRelationValid { get; set; }
        public ReactiveProperty<bool> AnalogOutputReferenceValid { get; set; }
        /// <summary>
        /// StartEdgeValid and EndEdgeValid cover each edge on its own, and EdgeValueRelationValid
        /// covers the pair.
        /// </summary>
        public ReactiveProperty<bool> StartEdgeValid { get; set; }
        public ReactiveProperty<bool> EndEdgeValid { get; set; }
        public ReactiveProperty<bool> EdgeValueRelationValid { get; set; }
        public ReactiveProperty<bool> NumberOfSamplesValid { get; set; }
        /// <summary>
        /// LSMobj and LSMobj.TheLSMModel must be non-null, or the body throws a
        /// NullReferenceException at the first dereference. The ParentVM argument shares its name
        /// with the field, so inside the body that name refers to the argument.
        /// </summary>
        public ParameterSetViewModel(ViewModel ParentVM, LSMclass LSMobj, FrameworkElement View)
        {
            // The three assignments must run in this order, since each one reads the object stored
            // by the one before.
            TheLSMclass = LSMobj;
            TheLSMModel = LSMobj.TheLSMModel;
            TheParameterSetModel = TheLSMModel.EditParameterSet;
            // ToReactivePropertyAsSynchronized reads the model's current value as the starting
            // value. It writes each new Value back through the model's setter and follows
            // PropertyChanged events carrying that property's name. For example, if the model sets
            // StartEdge to 5 and raises PropertyChanged("StartEdge"), StartEdge.Value becomes 5;
            // if the view then sets StartEdge.Value to 10, the model's StartEdge setter receives
            // 10.
            StartEdge = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.StartEdge);
            EndEdge = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.EndEdge);
            // The same list reference is shared with the model, so changes made to it in place are
            // seen by both sides without any notification.
            Segments = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.Segments);
            NumberOfSamples = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NumberOfSamples);
            SampleCalc = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.SampleCalc);
            // SampleCalc_Allowed is linked like any setting, so the model decides whether sample
            // calculation is allowed and the view only reflects it.
            SampleCalc_Allowed = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.SampleCalc_Allowed);
            MeasurementOverview = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MeasurementOverview);
            AverageNumberOfTimes = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AverageNumberOfTimes);
            AverageMethod = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AverageMethod);
            // The abnormal-value, judge and nominal-tolerance groups map one to one onto model
            // properties with the same names. Renaming a model property means changing its lambda
            // here too.
            AbnormalValueEliminationCount = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationCount);
            AbnormalValueEliminationUpperLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationUpperLimit);
            AbnormalValueEliminationLowerLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationLowerLimit);
            JudgeMethodUpperLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodUpperLimit);
            JudgeMethodLowerLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLowerLimit);
            NominalToleranceUpperLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceUpperLimit);
            NominalToleranceLowerLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLowerLimit);
            NominalToleranceNominal = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceNominal);
            // All three forms of the stage count and all six stage limits are linked separately. A
            // change to one of them updates only that one property here, unless the model raises
            // PropertyChanged for the others as well.
            MultilimitsNumberOfStages = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStages);
            MultilimitsNumberOfStageSet = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStageSet);
            MultilimitsStageLimits = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimits);
            MultilimitsStageLimitL1 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1);
            MultilimitsStageLimitL2 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2);
            MultilimitsStageLimitL3 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3);
            MultilimitsStageLimitL4 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4);
            MultilimitsStageLimitL5 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5);
            MultilimitsStageLimitL6 = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL6);
            // AnalogOutputScale uses the Commander enum type, so it must match the model
            // property's type exactly for the generic call to compile.
            AnalogOutputReference = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AnalogOutputReference);
            AnalogOutputScale = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AnalogOutputScale);
            AutoDetectionNumberOfMeasurement = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionNumberOfMeasurement);
            AutoDetectionInvalidTime = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionInvalidTime);
            AutoDetectionUpperLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionUpperLimit);
            AutoDetectionLowerLimit = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionLowerLimit);
            // Statistical, ParameterSetLabel and ParameterSetAutoAdjust close the settings group.
            // Everything after this block is a validity flag.
            Statistical = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.Statistical);
            ParameterSetLabel = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.ParameterSetLabel);
            ParameterSetAutoAdjust = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.ParameterSetAutoAdjust);

            // The validity flags are linked with the same two-way call as the settings. A flag in
            // the view changes only when the model raises PropertyChanged for that flag's own
            // name, not when the related setting changes.
            AbnormalValueEliminationCountValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationCountValid);
            AbnormalValueEliminationUpperLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationUpperLimitValid);
            AbnormalValueEliminationLowerLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationLowerLimitValid);
            AbnormalValueEliminationLimitRelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AbnormalValueEliminationLimitRelationValid);
            JudgeMethodUpperLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodUpperLimitValid);
            JudgeMethodLowerLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLowerLimitValid);
            JudgeMethodLimitRelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.JudgeMethodLimitRelationValid);
            NominalToleranceUpperLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceUpperLimitValid);
            NominalToleranceLowerLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLowerLimitValid);
            NominalToleranceNominalValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceNominalValid);
            NominalToleranceLimitRelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NominalToleranceLimitRelationValid);
            MultilimitsNumberOfStagesValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsNumberOfStagesValid);
            // One flag for each stage limit from L1 to L6, in the same order as the limit
            // properties linked above.
            MultilimitsStageLimitL1Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1Valid);
            MultilimitsStageLimitL2Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2Valid);
            MultilimitsStageLimitL3Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3Valid);
            MultilimitsStageLimitL4Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4Valid);
            MultilimitsStageLimitL5Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5Valid);
            MultilimitsStageLimitL6Valid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL6Valid);
            // The five relation flags each compare two neighbouring stages, L1/L2 through L5/L6.
            MultilimitsStageLimitL1andL2RelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL1andL2RelationValid);
            MultilimitsStageLimitL2andL3RelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL2andL3RelationValid);
            MultilimitsStageLimitL3andL4RelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL3andL4RelationValid);
            MultilimitsStageLimitL4andL5RelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL4andL5RelationValid);
            MultilimitsStageLimitL5andL6RelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.MultilimitsStageLimitL5andL6RelationValid);
            AutoDetectionNumberOfMeasurementValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionNumberOfMeasurementValid);
            AutoDetectionInvalidTimeValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionInvalidTimeValid);
            AutoDetectionUpperLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionUpperLimitValid);
            AutoDetectionLowerLimitValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionLowerLimitValid);
            // This is the only relation flag for auto-detection, and it sits beside the flags for
            // the measurement count, the invalid time and each limit.
            AutoDetectionLimitLRelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AutoDetectionLimitLRelationValid);
            AnalogOutputReferenceValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.AnalogOutputReferenceValid);
            // The edge flags follow the same pattern: one flag for each edge, then one for how the
            // start and end values relate.
            StartEdgeValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.StartEdgeValid);
            EndEdgeValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.EndEdgeValid);
            EdgeValueRelationValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.EdgeValueRelationValid);
            // This is the last link. It pairs with NumberOfSamples above, and the model must raise
            // PropertyChanged under this exact name for the view to see changes.
            NumberOfSamplesValid = TheParameterSetModel.ToReactivePropertyAsSynchronized(x => x.NumberOfSamplesValid);
        }
    }
}
