/*
 * Fills a measurement configuration and twenty parameter sets, writes them with XmlSerializer and
 * UTF-8 into a temp folder of their own, reads them back, and compares every public property by
 * reflection. Even-numbered sets carry values in the optional fields and odd ones leave them null,
 * so both forms of each nullable value cross the file. Segments and the set list are compared as
 * sequences, because Equals on two lists compares only references.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using ComLib;
using LSMPAK;
using Xunit;

namespace LSMPAK.Tests
{
    /// <summary>
    /// LSMModel.SaveMeasurementConfigFile / LoadMeasurementConfigFile cannot run here (LSMModel's
    /// constructor reaches App), so this takes their WPF-free layer: the MeasurementConfig file
    /// written and read back with the same serializer and encoding they use.
    /// </summary>
    public class MeasurementConfigFileTests
    {
        [Fact]
        public void EverySettingAndAllTwentySetsSurviveTheFile()
        {
            // Every top-level property is set here, and the reflection loop below compares each
            // one by name after loading.
            var saved = new MeasurementConfig
            {
                SystemName = ProductInfo.Product,
                Version = "3.0.0",
                TransparentWork = true,
                SpecificationMethod = enumSpecificationMethod.Edge,
                UltraFine = true,
                TwoItems = true,
                DetectionMethod = enumDetectionMethod.Position,
                NumberOfScans = enumNumberOfScans.N16,
                AveragingMethod = enumAveragingMethod.Moving,
                AbnormalValueElimination = enumAbnormalValueElimination.USE2,
                JudgeMethod = enumJudgeMethod.NominalTolerance,
                VoltageWhenNoWork = 2,
                ActionOnRunSignal = Commander.enumRunType.PeriodContinuousRun,
                STBorACK = Commander.enumSTBorACK.ACK,
                THLSettingEnabled = LSMModel.enumEnabledSelection.ENABLE,
                THLValue = 1.25m,
                DustDetection = LSMModel.enumEnabledSelection.ENABLE,
                STBLength = Commander.enumSTBLength._50ms,
                InputFilter = Commander.enumInFilter._20ms,
                CalibrationRange = Commander.enumCalibrationRange.CurrentParametersetPair,
                PresetRange = Commander.enumPresetRange.CurrentGroup,
                ParametersetInfos = new List<ParametersetInfo>(),
            };
            // There are twenty sets, numbered n = 0 to 19, and each field is derived from n so
            // that no two sets are alike.
            for (int n = 0; n < 20; n++)
            {
                // Odd sets leave the optional limits empty, as the edit pages store an empty box.
                decimal? limit = (n % 2 == 0) ? -1.23456m + n : (decimal?)null;
                // Example: for n = 2 the limit is -1.23456 + 2 = 0.76544 and the upper abnormal
                // limit is 2.76544. For n = 3 the limit is null, and lifted arithmetic keeps limit
                // + 2 null too.
                saved.ParametersetInfos.Add(new ParametersetInfo
                {
                    MeasurementOverview = ParameterSetModel.enumMeasurementOverview.Roundness,
                    StartEdge = n + 1,
                    EndEdge = n + 2,
                    Segments = new List<int> { 1, 3, n % 7 + 1 },
                    NumberOfSamples = n * 10,
                    SampleCalc = Commander.enumSampleCalc.Range,
                    RoundnessOrCylindricity = Commander.enumRoundnessOrCylindricity.Cylindricity,
                    AverageNumberOfTimes = 64,
                    AverageMethod = enumAveragingMethod.Moving,
                    AbnormalValueEliminationCount = (n % 2 == 0) ? n + 1 : (int?)null,
                    AbnormalValueEliminationUpperLimit = limit + 2,
                    AbnormalValueEliminationLowerLimit = limit,
                    JudgeMethodUpperLimit = limit + 1,
                    JudgeMethodLowerLimit = limit,
                    NominalToleranceUpperLimit = limit + 0.5m,
                    NominalToleranceLowerLimit = limit - 0.5m,
                    NominalToleranceNominal = limit,
                    MultilimitsNumberOfStageSet = enumMultilimitsNumberOfStages.N5,
                    MultilimitsStageLimitL1 = limit,
                    MultilimitsStageLimitL2 = limit + 1,
                    MultilimitsStageLimitL3 = limit + 2,
                    MultilimitsStageLimitL4 = limit + 3,
                    MultilimitsStageLimitL5 = null,
                    MultilimitsStageLimitL6 = null,
                    AnalogOutputReference = limit,
                    AnalogOutputScale = Commander.enumAnalogScale.x100,
                    AutoDetectionNumberOfMeasurement = (n % 2 == 0) ? 999 : (int?)null,
                    AutoDetectionInvalidTime = (n % 2 == 0) ? 9999 : (int?)null,
                    AutoDetectionUpperLimit = limit + 4,
                    AutoDetectionLowerLimit = limit,
                    ParameterSetLabel = (n == 0) ? "" : "SET_" + n,
                });
            }

            // A GUID subfolder lets the fixed file name be used without clashing, and the folder
            // is removed as a whole in finally.
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "MeasurementConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            MeasurementConfig loaded;
            try
            {
                var serializer = new XmlSerializer(typeof(MeasurementConfig));
                using (var sw = new StreamWriter(file, false, Encoding.UTF8))
                {
                    serializer.Serialize(sw, saved);
                }
                Assert.Contains("<measurement-config", File.ReadAllText(file));
                using (var sr = new StreamReader(file, Encoding.UTF8))
                {
                    loaded = (MeasurementConfig)serializer.Deserialize(sr);
                }
            }
            finally
            {
                // The delete is recursive, so the folder and the XML file inside it go together.
                Directory.Delete(Path.GetDirectoryName(file), true);
            }

            // ParametersetInfos is left out here because its lists would compare by reference; the
            // sets are checked one by one below.
            foreach (var p in typeof(MeasurementConfig).GetProperties().Where(p => p.Name != nameof(MeasurementConfig.ParametersetInfos)))
            {
                // The static Equals handles null on either side and compares boxed values, so a
                // null decimal? matches null and 1.25m matches 1.25m.
                Assert.True(Equals(p.GetValue(saved), p.GetValue(loaded)), p.Name);
            }
            // A count of exactly 20 shows that no set was dropped or added on the way through the
            // file.
            Assert.Equal(20, loaded.ParametersetInfos.Count);
            for (int n = 0; n < 20; n++)
            {
                foreach (var p in typeof(ParametersetInfo).GetProperties().Where(p => p.Name != nameof(ParametersetInfo.Segments)))
                {
                    // The message names the set index and the property, so a failure points to the
                    // exact field.
                    Assert.True(Equals(p.GetValue(saved.ParametersetInfos[n]), p.GetValue(loaded.ParametersetInfos[n])), $"set {n}: {p.Name}");
                }
                // Assert.Equal compares the lists element by element in order; for n = 8 both must
                // read 1, 3, 2.
                Assert.Equal(saved.ParametersetInfos[n].Segments, loaded.ParametersetInfos[n].Segments);
            }
        }
    }
}
