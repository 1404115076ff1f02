/*
 * Checks each function's formula in the calculation model and the XML round trip of a calculation
 * configuration. The formulas run on a model created without its constructor, with only FunctionID
 * set. The config test serializes with XmlSerializer and UTF-8 into a uniquely named temp file. It
 * then checks the raw text for the file's element names, reads the file back and compares the
 * fields. The file is deleted in finally, whatever the assertions do.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using ComLib;
using LSMPAK.Model;
using Xunit;
using static LSMPAK.Model.classCalculationModel;

namespace LSMPAK.Tests
{
    public class CalculationSettingsTests
    {
        /// <summary>
        /// classCalculationModel's constructor opens files through App; the formula needs none of
        /// that, so the model is created without running it.
        /// </summary>
        private static decimal Calculate(enumFunctionID function, double[] values)
        {
            // Every field stays at its default; FunctionID is the only member set before
            // CalculateFunction runs.
            var model = (classCalculationModel)RuntimeHelpers.GetUninitializedObject(typeof(classCalculationModel));
            model.FunctionID = function;
            // The inline data are doubles, so each one is converted to decimal for the list
            // CalculateFunction takes.
            return model.CalculateFunction(values.Select(v => (decimal)v).ToList());
        }

        /// <summary>
        /// Worked values for 10.4, 10.0 and 9.8: the sum is 30.2 and the mean is 10.0667. The
        /// squared deviations add to 0.18667, and divided by 2 they give a root of 0.30551. The
        /// range is 10.4 - 9.8 = 0.6, the difference is 10.4 - 10.0 = 0.4, and film thickness is
        /// 0.4 / 2 = 0.2.
        /// </summary>
        [Theory]
        [InlineData(enumFunctionID.Sum, 30.2, 10.4, 10.0, 9.8)]
        [InlineData(enumFunctionID.Average, 10.0666667, 10.4, 10.0, 9.8)]
        [InlineData(enumFunctionID.StandardDeviation, 0.3055050, 10.4, 10.0, 9.8)]   // sample, n - 1
        [InlineData(enumFunctionID.StandardDeviation, 0.0, 10.4)]                    // fewer than two values
        [InlineData(enumFunctionID.Difference, 0.4, 10.4, 10.0)]                     // first minus second
        [InlineData(enumFunctionID.Range, 0.6, 10.0, 10.4, 9.8)]
        [InlineData(enumFunctionID.FilmThickness, 0.2, 10.4, 10.0)]                  // (first - second) / 2
        [InlineData((enumFunctionID)0, 10.0666667, 10.4, 10.0, 9.8)]                 // unknown id: mean
        public void EachMethodAppliesItsFormulaToTheArguments(enumFunctionID function, double expected, params double[] values)
        {
            // The decimal result is cast to double and compared to six places, so rounded
            // expectations such as 10.0666667 still match.
            Assert.Equal(expected, (double)Calculate(function, values), 6);
        }

        /// <summary>
        /// SaveCalculationConfig and LoadCalculationConfig2 need the running App, so the file is
        /// written and read here with the same serializer, encoding and value forms they use.
        /// </summary>
        [Fact]
        public void CalculationConfigIsWrittenAndReadBackInTheProgramsFormat()
        {
            // A null decimal? gives "" from ToString, which is the form the limits are stored in
            // when unset.
            decimal? unset = null;
            var saved = new CalculationConfig
            {
                SystemName = ProductInfo.Product,
                Version = ProductInfo.VersionString,
                CalcLabel = "Gap",
                CalcMethod = enumFunctionID.Difference,
                CalcItemCount = "3",
                CalcItemInfos = new List<CaluculationItemInfo>
                {
                    new CaluculationItemInfo { LSMLabel = "LSM002[A]", LSMReferredLabel = "LSM002[A]", LSMItemIndex = 2 },
                    new CaluculationItemInfo { LSMLabel = "LSM001[B]", LSMReferredLabel = "LSM001[B]", LSMItemIndex = 1, TwoItmesStatus = 1 },
                },
                JudgementMethod = enumJudgeMethod.NominalTolerance,
                JudgeMethodLowerLimit = unset.ToString(),
                JudgeMethodUpperLimit = unset.ToString(),
                NominalToleranceNominal = "10.5",
                NominalToleranceLowerLimit = "-0.1",
                NominalToleranceUpperLimit = "0.1",
                MultiLimitStageLimits = ((int?)7).ToString(),
                MultiLimitL1 = unset.ToString(), MultiLimitL2 = unset.ToString(), MultiLimitL3 = unset.ToString(),
                MultiLimitL4 = unset.ToString(), MultiLimitL5 = unset.ToString(), MultiLimitL6 = unset.ToString(),
            };

            // A GUID in the file name keeps separate runs from writing to the same temp file.
            string path = Path.Combine(Path.GetTempPath(), "LSMPAK_CalculationConfig_" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var xs = new XmlSerializer(typeof(CalculationConfig));
                using (var sw = new StreamWriter(path, false, System.Text.Encoding.UTF8))
                {
                    xs.Serialize(sw, saved);
                }
                // The raw text is checked because the element names are the file format:
                // lower-case, hyphenated, and with enums written by name.
                string text = File.ReadAllText(path);
                Assert.Contains("<calculation-config", text);
                Assert.Contains("<calcmethod>Difference</calcmethod>", text);
                Assert.Contains("<judgementmethod>NominalTolerance</judgementmethod>", text);
                Assert.Contains("<calciteminfos>", text);

                CalculationConfig loaded;
                using (var sr = new StreamReader(path, System.Text.Encoding.UTF8))
                {
                    loaded = (CalculationConfig)xs.Deserialize(sr);
                }

                Assert.Equal("Gap", loaded.CalcLabel);
                Assert.Equal(enumFunctionID.Difference, loaded.CalcMethod);
                Assert.Equal(enumJudgeMethod.NominalTolerance, loaded.JudgementMethod);
                // Items keep their order and argument index (1 = X, 2 = Y for difference).
                Assert.Equal(new[] { "LSM002[A]", "LSM001[B]" }, loaded.CalcItemInfos.Select(x => x.LSMReferredLabel));
                Assert.Equal(new[] { 2, 1 }, loaded.CalcItemInfos.Select(x => x.LSMItemIndex));
                // TwoItmesStatus is unsigned, so the expected value is written as 1u.
                Assert.Equal(1u, loaded.CalcItemInfos[1].TwoItmesStatus);
                // A nullable int with value 7 was saved through ToString, so it must come back as
                // the text "7".
                Assert.Equal("7", loaded.MultiLimitStageLimits);
                // An unset limit is saved as an empty element and comes back as "", not null: the
                // loader calls Replace on every limit string.
                Assert.Equal("", loaded.JudgeMethodLowerLimit);
                Assert.Equal("", loaded.MultiLimitL6);
            }
            finally
            {
                // The temp file is removed even when an assertion above fails.
                File.Delete(path);
            }
        }
    }
}
