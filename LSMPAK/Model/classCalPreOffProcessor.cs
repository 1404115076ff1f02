/*
 * Combines a calibration stage, a preset stage and an offset stage into one conversion pipeline,
 * and saves or loads their settings together. Convert sends a raw value through calibration, then
 * preset, then offset, so each stage receives the previous stage's output. The calibration methods
 * are called in Begin/End pairs that feed reference outputs and measured inputs into the
 * calibration processor, and starting a calibration first clears all three stages. Preset and
 * offset can be armed, disarmed or cleared separately, but arming a preset also clears the offset.
 */
using LSMPAK.ViewModels;
using static ComLib.Commander;
using Prism.Mvvm;
using System;
using System.IO;
using System.Xml.Serialization;

namespace LSMPAK.Model
{
    internal class classCalPreOffProcessor : BindableBase
    {
        /// <summary>
        /// The three stage objects are created once in the constructor and never replaced, since
        /// their setters are private. Callers change them only through the methods below or through
        /// the stages' own members.
        /// </summary>
        public classCallibrationProcessor CalibrationProcessor
        {
            private set
            {
                SetProperty(ref _CalibrationProcessor, value);
            }
            get
            {
                return _CalibrationProcessor;
            }
        }
        classCallibrationProcessor _CalibrationProcessor;

        public classPresetProcessor PresetProcessor
        {
            private set
            {
                SetProperty(ref _PresetProcessor, value);
            }
            get
            {
                return _PresetProcessor;
            }
        }
        classPresetProcessor _PresetProcessor;

        public classOffsetProcessor OffsetProcessor
        {
            private set
            {
                SetProperty(ref _OffsetProcessor, value);
            }
            get
            {
                return _OffsetProcessor;
            }
        }
        classOffsetProcessor _OffsetProcessor;

        public classCalPreOffProcessor()
        {
            CalibrationProcessor = new classCallibrationProcessor();
            PresetProcessor = new classPresetProcessor();
            OffsetProcessor = new classOffsetProcessor();

            Clear();
        }

        public void Clear()
        {
            ClearAll();
        }

        public void ClearAll()
        {
            CalibrationProcessor.Clear();
            PresetProcessor.Clear();
            OffsetProcessor.Clear();
        }

        public void ClearCalibration()
        {
            // Always turn off/reset preset and offset state
            // when changing calibration
            ClearAll();
        }
        /// <summary>
        /// One-point calibration starts by wiping all stages and storing the reference output.
        /// Calibration stays inactive until the matching input arrives in P1CAL_End.
        /// </summary>
        public void P1CAL_Begin(decimal? OutputHigh)
        {
            ClearCalibration();
            CalibrationProcessor.OutputHigh = OutputHigh;
        }

        public void P1CAL_End(decimal? InputHigh)
        {
            CalibrationProcessor.InputHigh = InputHigh;
            // If the measured input is null or within epsilon of zero, the calibration processor
            // reports inactive and everything is wiped again, which leaves an identity conversion.
            if (!CalibrationProcessor.IsActive)
            {
                ClearCalibration();
            }
        }

        /// <summary>
        /// Step 1 of two-point calibration records the high reference output after a full clear.
        /// </summary>
        public void P2CAL_Step1_Begin(decimal? OutputHigh)
        {
            ClearCalibration();
            CalibrationProcessor.OutputHigh = OutputHigh;
        }

        public void P2CAL_Step1_End(decimal? InputHigh)
        {
            // Once this value is set, calibration already works as a one-point scale (high pair
            // only) until the low pair is complete. There is no failure check at this step.
            CalibrationProcessor.InputHigh = InputHigh;
        }

        public void P2CAL_Step2_Begin(decimal? OutputLow)
        {
            CalibrationProcessor.OutputLow = OutputLow;
        }

        /// <summary>
        /// The low pair completes the two-point line. If the two inputs are within epsilon of each
        /// other, the processor goes inactive and all stages are cleared.
        /// </summary>
        public void P2CAL_Step2_End(decimal? InputLow)
        {
            CalibrationProcessor.InputLow = InputLow;
            if (!CalibrationProcessor.IsActive)
            {
                ClearCalibration();
            }
        }

        /// <summary>
        /// Clearing the preset clears the offset too; calibration is kept.
        /// </summary>
        public void ClearPreset()
        {
            PresetProcessor.Clear();
            OffsetProcessor.Clear();
        }

        public void InactivatePreset()
        {
            PresetProcessor.IsActive = false;
        }

        /// <summary>
        /// Arming a preset discards any offset before storing the direction and the target output.
        /// The matching input is supplied later by CompletePreset.
        /// </summary>
        public void ActivatePreset(enumPresetDirection PresetDirection, decimal OutputMaster)
        {
            OffsetProcessor.Clear();
            PresetProcessor.PresetDirection = PresetDirection;
            PresetProcessor.OutputMaster = OutputMaster;
        }

        public void CompletePreset(decimal UncalibratedInputMaster)
        {
            // The raw input master passes through calibration only, not through preset or offset.
            // It is therefore stored in the same units that PresetProcessor.Convert receives
            // inside Convert.
            decimal CalibratedInputMaster = CalibrationProcessor.Convert(UncalibratedInputMaster);
            PresetProcessor.InputMaster = CalibratedInputMaster;
        }

        public void ClearOffset()
        {
            OffsetProcessor.Clear();
        }

        public void InactivateOffset()
        {
            OffsetProcessor.IsActive = false;
        }

        public void ActivateOffset(decimal OffsetValue)
        {
            OffsetProcessor.OffsetValue = OffsetValue;
        }

        public decimal Convert(decimal InputValue)
        {
            decimal CalibratedValue = CalibrationProcessor.Convert(InputValue);
            decimal PresetValue = PresetProcessor.Convert(CalibratedValue);
            return OffsetProcessor.Convert(PresetValue);
        }

        public bool SaveConfig(String FilePathName)
        {
            bool Done = false;

            // The three stage snapshots are serialized together as one XML document in UTF-8,
            // overwriting the file.
            CalPreOffConfig ConfigModel = new CalPreOffConfig();
            ConfigModel.Calibration = CalibrationProcessor.Configuraition;
            ConfigModel.Preset = PresetProcessor.Configuraition;
            ConfigModel.Offset = OffsetProcessor.Configuraition;

            XmlSerializer serializer = new XmlSerializer(typeof(CalPreOffConfig));
            // Any failure, such as an unwritable path or a serialization error, is reported as
            // false.
            try
            {
                using (StreamWriter sw = new StreamWriter(FilePathName, false, System.Text.Encoding.UTF8))
                {
                    serializer.Serialize(sw, ConfigModel);
                }
                Done = true;
            }
            catch (Exception)
            {
                Done = false;
            }
            return Done;
        }

        public bool LoadConfig(String FilePathName)
        {
            bool Done = false;

            XmlSerializer serializer = new XmlSerializer(typeof(CalPreOffConfig));
            CalPreOffConfig ConfigModel = new CalPreOffConfig();
            try
            {
                using (StreamReader sr = new StreamReader(FilePathName, System.Text.Encoding.UTF8))
                {
                    // Stages are assigned only after the whole document deserializes, so a file
                    // that fails to deserialize leaves all three stages as they were. The
                    // calibration setter copies the stored coefficients as they are, without
                    // recomputing them.
                    ConfigModel = (CalPreOffConfig)serializer.Deserialize(sr);
                    CalibrationProcessor.Configuraition = ConfigModel.Calibration;
                    PresetProcessor.Configuraition = ConfigModel.Preset;
                    OffsetProcessor.Configuraition = ConfigModel.Offset;
                }
                Done = true;
            }
            catch (Exception)
            {
                Done = false;
            }
            return Done;
        }

    }
}
