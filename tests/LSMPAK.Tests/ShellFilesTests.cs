/*
 * Checks the shipped source tree against what the program reads at start. Src climbs from the test
 * output folder to the one holding LSMPAK.sln and builds paths under its LSMPAK folder. Sources
 * reads every matching file outside obj and bin, Matches gathers the first regex group from all
 * texts, and Keyed maps each x:Key to its element. The tests read AppSettings.xml and the help
 * CSVs. They also check that every looked-up string key is present in both culture dictionaries,
 * and that looked-up styles and referenced images exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.Serialization;
using LSMPAK.Model;
using Xunit;

namespace LSMPAK.Tests
{
    /// <summary>
    /// The files the program ships and reads at start: AppSettings.xml, the help CSVs, the culture
    /// and style dictionaries and the images.
    /// </summary>
    public class ShellFilesTests
    {
        /// <summary>
        /// This is the XAML language namespace, whose Key attribute names the dictionary entries.
        /// </summary>
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static string Src(params string[] parts)
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // The tests must run from a folder somewhere below the solution file, since the loop
            // climbs until it finds one.
            while (!File.Exists(Path.Combine(dir.FullName, "LSMPAK.sln")))
                dir = dir.Parent;
            // Example: Src("Resources", "a.csv") gives <solution folder>/LSMPAK/Resources/a.csv,
            // and Src() gives the project folder itself.
            return Path.Combine(new[] { dir.FullName, "LSMPAK" }.Concat(parts).ToArray());
        }

        /// <summary>
        /// Wrapping obj and bin in separators excludes only folders with those exact names, not
        /// files whose names contain them.
        /// </summary>
        static IEnumerable<string> Sources(string pattern) =>
            Directory.EnumerateFiles(Src(), pattern, SearchOption.AllDirectories)
                     .Where(f => !f.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar)
                              && !f.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar))
                     .Select(File.ReadAllText);

        /// <summary>
        /// Only group 1 is kept, and the set collapses the same key found in many files.
        /// </summary>
        static HashSet<string> Matches(IEnumerable<string> texts, string regex) =>
            texts.SelectMany(t => Regex.Matches(t, regex).Select(m => m.Groups[1].Value)).ToHashSet();

        /// <summary>
        /// Elements without x:Key are skipped; a repeated key would make ToDictionary throw.
        /// </summary>
        static Dictionary<string, XElement> Keyed(string dictionaryPath) =>
            XDocument.Load(dictionaryPath).Root.Elements()
                     .Where(e => e.Attribute(X + "Key") != null)
                     .ToDictionary(e => e.Attribute(X + "Key").Value);

        [Fact]
        public void ShippedAppSettingsReadAsMainReadsThem()
        {
            // As App.Main: XmlSerializer(classAppSettings) over a UTF-8 StreamReader.
            var serializer = new XmlSerializer(typeof(classAppSettings));
            classAppSettings settings;
            using (var sr = new StreamReader(Src("AppSettings.xml"), Encoding.UTF8))
                settings = (classAppSettings)serializer.Deserialize(sr);

            Assert.Equal("USB", settings.CommunicationMethod);
            Assert.Equal(ComLib.enumConnectionMethod.USB, settings.ConnectionMethod);
            Assert.Equal(ComLib.Commander.enumLengthUnit.mm, settings.CommonUnit);
            // LoadCommonSettings decrypts anything but "", so the empty element must read as "".
            Assert.Equal("", settings.RuntimeSecurity);
            Assert.Equal(0u, settings.SecurityEnable);
            // SetStartupLanguage loads Culture/<LanguageCulture>/CultureResourceDictionary.xaml.
            Assert.True(File.Exists(Src("Culture", settings.LanguageCulture, "CultureResourceDictionary.xaml")));
        }

        [Theory]
        [InlineData("helplink_jp.csv")]
        [InlineData("helplink_us.csv")]
        public void HelpCsvGivesTheColumnsLoadHelpLinkDataUses(string file)
        {
            var records = new CsvFile().Read(Src("Resources", file), null);

            // LoadHelpLinkData adds record[0] as key of records 2, 3 and 4 (guidance, keyword 1
            // and 2); a short row or a repeated key would drop the whole file.
            Assert.NotEmpty(records);
            // Every row must have exactly five fields, since the loader reads indexes up to 4.
            Assert.All(records, r => Assert.Equal(5, r.Count));
            Assert.All(records, r => Assert.NotEmpty(r[2]));
            // The count of distinct keys must equal the row count, so no key repeats.
            Assert.Equal(records.Count, records.Select(r => r[0]).Distinct().Count());
            // No header row keyed "key" may be left among the records.
            Assert.DoesNotContain(records, r => r[0] == "key");
            var setting = records.Single(r => r[0] == "Setting");
            Assert.Equal(file == "helplink_us.csv" ? "Sets the language, the connection method, the unit and the password." : "言語、接続方式、単位、パスワードを設定します。", setting[2]);
        }

        [Theory]
        [InlineData("ja-JP")]
        [InlineData("en-US")]
        public void CultureDictionaryHoldsEveryStringKeyTheCodeLooksUp(string culture)
        {
            // FindResource throws on a missing key; XAML looks texts up as Dynamic/StaticResource.
            var keys = Matches(Sources("*.cs"), @"(?<!Try)FindResource\(""(\w+)""\)");
            // Keys found in XAML are limited to the CRDKS_ prefix.
            keys.UnionWith(Matches(Sources("*.xaml"), @"\{(?:Dynamic|Static)Resource (CRDKS_\w+)\}"));
            var dictionary = Keyed(Src("Culture", culture, "CultureResourceDictionary.xaml"));

            // This confirms the scan found keys at all, so an empty set cannot pass the check
            // below.
            Assert.Contains("CRDKS_Confirmation", keys);
            Assert.All(keys, k => Assert.True(dictionary.ContainsKey(k), k));
            // Every keyed entry must be a String element with non-blank text.
            Assert.All(dictionary.Values, e => Assert.Equal("String", e.Name.LocalName));
            Assert.All(dictionary.Values, e => Assert.False(string.IsNullOrWhiteSpace(e.Value)));
        }

        [Fact]
        public void StylesAndImagesTheCodeLooksUpExist()
        {
            // TryFindResource gives null silently on a missing style; a missing image fails when
            // the converter's pack URI is loaded.
            var styleKeys = Matches(Sources("*.cs"), @"TryFindResource\(""(\w+)""\)");
            // These two keys are added by hand because the regex does not find them.
            styleKeys.UnionWith(new[] { "CalcErrorOk", "CalcErrorNg" });
            var styles = Keyed(Src("Resources", "StyleResourceDictionary.xaml"));
            var images = Matches(Sources("*.cs"), @"/LSMPAK;component/Resources/(\w+\.png)");

            Assert.All(styleKeys, k => Assert.True(styles.ContainsKey(k), k));
            // The exact count of 16 means adding or removing an image reference requires updating
            // this number.
            Assert.Equal(16, images.Count);
            Assert.All(images, i => Assert.True(File.Exists(Src("Resources", i)), i));
        }
    }
}
