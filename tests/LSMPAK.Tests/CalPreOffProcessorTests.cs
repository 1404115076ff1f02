using System.IO;
using LSMPAK.Model;
using Xunit;
using static ComLib.Commander;

namespace LSMPAK.Tests
{
    /// <summary>
    /// Calibration, preset and offset of the calculation result, as classCalculationModel joins
    /// them: Begin with the entered value, End with the next calculated value, then Convert
    /// (calibration -> preset -> offset), kept in CalculationCalibrationPresetOffset.xml.
    /// </summary>
    public class CalPreOffProcessorTests
    {
        // The wizard's entered value (Begin) and the next calculated value (End) of each point.
        static classCalPreOffProcessor P1(decimal output, decimal input)
        {
            var p = new classCalPreOffProcessor();
            p.P1CAL_Begin(output);
            p.P1CAL_End(input);
            return p;
        }

        static classCalPreOffProcessor P2(decimal outputHigh, decimal inputHigh, decimal outputLow, decimal inputLow)
        {
            var p = new classCalPreOffProcessor();
            p.P2CAL_Step1_Begin(outputHigh);
            p.P2CAL_Step1_End(inputHigh);
            p.P2CAL_Step2_Begin(outputLow);
            p.P2CAL_Step2_End(inputLow);
            return p;
        }

        [Fact]
        public void OnePointCalibrationScalesThroughZeroAndRefusesAZeroMaster()
        {
            var p = P1(10.0m, 8.0m);
            Assert.True(p.CalibrationProcessor.IsActive);
            Assert.Equal(5.0m, p.Convert(4.0m));

            // A master read as 0 cannot be scaled: calibration is cleared and values pass through.
            p = P1(10.0m, 0.0m);
            Assert.False(p.CalibrationProcessor.IsActive);
            Assert.Null(p.CalibrationProcessor.OutputHigh);
            Assert.Equal(4.0m, p.Convert(4.0m));
        }

        [Fact]
        public void TwoPointCalibrationFitsTheLineAndRefusesEqualReadings()
        {
            var p = P2(20.0m, 10.0m, 5.0m, 0.0m);
            Assert.Equal(2, p.CalibrationProcessor.NumberOfPoints);
            Assert.Equal(12.5m, p.Convert(5.0m));

            p = P2(20.0m, 10.0m, 5.0m, 10.0m);
            Assert.False(p.CalibrationProcessor.IsActive);
            Assert.Null(p.CalibrationProcessor.OutputLow);
            Assert.Equal(5.0m, p.Convert(5.0m));
        }

        [Fact]
        public void PresetTurnsTheCalibratedMasterIntoThePresetValueInBothDirections()
        {
            var p = P1(10.0m, 5.0m);                        // x2

            // Waiting for the master reading: not active yet.
            p.ActivatePreset(enumPresetDirection.Plus, 100.0m);
            Assert.Equal(8.0m, p.Convert(4.0m));

            p.CompletePreset(4.0m);                         // calibrated master 8 -> 100
            Assert.Equal(100.0m, p.Convert(4.0m));
            Assert.Equal(102.0m, p.Convert(5.0m));

            p.ActivatePreset(enumPresetDirection.Minus, 100.0m);
            p.CompletePreset(4.0m);
            Assert.Equal(100.0m, p.Convert(4.0m));
            Assert.Equal(98.0m, p.Convert(5.0m));           // a larger work reads smaller

            p.InactivatePreset();
            Assert.Equal(10.0m, p.Convert(5.0m));
            Assert.Equal(enumPresetDirection.Minus, p.PresetProcessor.PresetDirection);
        }

        [Fact]
        public void OffsetIsAddedLastAndCalibrationClearsPresetAndOffset()
        {
            var p = P1(10.0m, 5.0m);
            p.ActivatePreset(enumPresetDirection.Minus, 100.0m);
            p.CompletePreset(4.0m);
            p.ActivateOffset(0.5m);
            // 5 -> calibration 10 -> preset -10 + 108 = 98 -> offset 98.5 (offset before the
            // minus preset would give 97.5).
            Assert.Equal(98.5m, p.Convert(5.0m));

            p.InactivateOffset();
            Assert.Equal(98.0m, p.Convert(5.0m));
            Assert.Equal(0.5m, p.OffsetProcessor.OffsetValue);

            // A new preset drops the offset; a new calibration drops preset and offset.
            p.ActivateOffset(0.5m);
            p.ActivatePreset(enumPresetDirection.Plus, 1.0m);
            Assert.Null(p.OffsetProcessor.OffsetValue);
            p.P1CAL_Begin(10.0m);
            Assert.False(p.PresetProcessor.IsActive);
            Assert.Null(p.PresetProcessor.OutputMaster);
        }

        [Fact]
        public void SavedConfigLoadsIntoANewProcessorWithTheSameConversion()
        {
            var p = P2(20.0m, 10.0m, 5.0m, 0.0m);
            p.ActivatePreset(enumPresetDirection.Minus, 50.0m);
            p.CompletePreset(3.0m);
            p.ActivateOffset(-0.25m);
            p.InactivateOffset();                           // kept, but off

            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try
            {
                Assert.True(p.SaveConfig(file));
                var q = new classCalPreOffProcessor();
                Assert.True(q.LoadConfig(file));
                foreach (decimal x in new[] { -3.0m, 0.0m, 3.0m, 7.125m })
                {
                    Assert.Equal(p.Convert(x), q.Convert(x));
                }
                Assert.Equal(enumPresetDirection.Minus, q.PresetProcessor.PresetDirection);
                Assert.False(q.OffsetProcessor.IsActive);
                Assert.Equal(-0.25m, q.OffsetProcessor.OffsetValue);

                // A missing file is refused and leaves the processor as it was.
                Assert.False(q.LoadConfig(file + ".missing"));
                Assert.Equal(p.Convert(7.125m), q.Convert(7.125m));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
