/*
 * Holds the application's error catalogue and translates firmware error bit flags into displayable
 * entries. A single lazily created instance keeps three tables: application code to entry (code,
 * localized name and severity), firmware flag to application code, and application code to
 * firmware flag. ErrorsListFromFWFlags walks the entry table and uses the code-to-flag table to
 * pick the entries whose flags are set. Names come from the running WPF application's resources,
 * so the instance must first be reached while Application.Current is available.
 * UpdateErrorsListContent refreshes those names in place.
 */
using static ComLib.Commander;
using System;
using System.Collections.Generic;
using System.Windows;

namespace LSMPAK.Model
{
    /// <summary>
    /// One catalogue row. Instances are shared, so changing Name on an entry returned by the
    /// lookups changes it for every holder.
    /// </summary>
    public class classLSMErrorEntry
    {
        public enumErrorCode Code;
        public string Name;
        public enumErrorSeverity Severity;
    }

    public class classLSMErrorDictionaries
    {
        /// <summary>
        /// Catalogue of 19 entries: H0001 to H0007, P0001, E0001, E0002, E0004 to E0009, W0001,
        /// C0001 and C0002.
        /// </summary>
        private Dictionary<enumErrorCode, classLSMErrorEntry> EnumToEntryDictionary;

        /// <summary>
        /// Maps every listed firmware flag to an application code. Many flags map to
        /// enumErrorCode._0, and two map to _1 and _2; none of these three codes has a catalogue
        /// entry.
        /// </summary>
        private Dictionary<enumErrorFlags, enumErrorCode> FWtoAppCodeDictionary;
        /// <summary>
        /// Reverse lookup for 17 codes. C0001 and C0002 have no firmware flag, so
        /// ErrorsListFromFWFlags never reports them.
        /// </summary>
        private Dictionary<enumErrorCode, enumErrorFlags> AppToFWCodeDictionary;

        private static classLSMErrorDictionaries _classLSMErrorDictionaries;
        /// <summary>
        /// The first access runs the constructor, and with it every resource lookup; later accesses
        /// return that same instance.
        /// </summary>
        public static classLSMErrorDictionaries Instance
        {
            get
            {
                if (_classLSMErrorDictionaries == null)
                {
                    _classLSMErrorDictionaries = new classLSMErrorDictionaries();
                }
                return _classLSMErrorDictionaries;
            }
        }

        /// <summary>
        /// The constructor is private, so the tables can be reached only through Instance.
        /// </summary>
        private classLSMErrorDictionaries()
        {
            // Each name is fetched with FindResource and cast to string. A missing key makes
            // FindResource throw, and a non-string resource makes the cast throw; either aborts
            // construction. All seven H codes share one name and severity A, the P and E codes
            // have severity B, and the W and C codes have severity C.
            EnumToEntryDictionary = new Dictionary<enumErrorCode, classLSMErrorEntry>
            {
                { enumErrorCode.H0001, new classLSMErrorEntry() { Code=enumErrorCode.H0001, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0002, new classLSMErrorEntry() { Code=enumErrorCode.H0002, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0003, new classLSMErrorEntry() { Code=enumErrorCode.H0003, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0004, new classLSMErrorEntry() { Code=enumErrorCode.H0004, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0005, new classLSMErrorEntry() { Code=enumErrorCode.H0005, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0006, new classLSMErrorEntry() { Code=enumErrorCode.H0006, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.H0007, new classLSMErrorEntry() { Code=enumErrorCode.H0007, Name=(string)Application.Current.FindResource("CRDKS_ErrorHardwear"), Severity=enumErrorSeverity.A }},
                { enumErrorCode.P0001, new classLSMErrorEntry() { Code=enumErrorCode.P0001, Name=(string)Application.Current.FindResource("CRDKS_ErrorPower"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0001, new classLSMErrorEntry() { Code=enumErrorCode.E0001, Name=(string)Application.Current.FindResource("CRDKS_ErrorCalibration"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0002, new classLSMErrorEntry() { Code=enumErrorCode.E0002, Name=(string)Application.Current.FindResource("CRDKS_ErrorOutputbufferOverflow"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0004, new classLSMErrorEntry() { Code=enumErrorCode.E0004, Name=(string)Application.Current.FindResource("CRDKS_ErrorEdge"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0005, new classLSMErrorEntry() { Code=enumErrorCode.E0005, Name=(string)Application.Current.FindResource("CRDKS_ErrorUndetectedEdge"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0006, new classLSMErrorEntry() { Code=enumErrorCode.E0006, Name=(string)Application.Current.FindResource("CRDKS_ErrorInsufficientLight"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0007, new classLSMErrorEntry() { Code=enumErrorCode.E0007, Name=(string)Application.Current.FindResource("CRDKS_ErrorDirtDetection"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0008, new classLSMErrorEntry() { Code=enumErrorCode.E0008, Name=(string)Application.Current.FindResource("CRDKS_ErrorNothingWork"), Severity=enumErrorSeverity.B }},
                { enumErrorCode.E0009, new classLSMErrorEntry() { Code=enumErrorCode.E0009, Name=(string)Application.Current.FindResource("CRDKS_ErrorMeasurementNumberOver"), Severity=enumErrorSeverity.B} },
                { enumErrorCode.W0001, new classLSMErrorEntry() { Code=enumErrorCode.W0001, Name=(string)Application.Current.FindResource("CRDKS_WarningAbnormalValueDetected"), Severity=enumErrorSeverity.C }},
                { enumErrorCode.C0001, new classLSMErrorEntry() { Code=enumErrorCode.C0001, Name=(string)Application.Current.FindResource("CRDKS_ErrorCalculation"), Severity=enumErrorSeverity.C }},
                { enumErrorCode.C0002, new classLSMErrorEntry() { Code=enumErrorCode.C0002, Name=(string)Application.Current.FindResource("CRDKS_ErrorCalculation"), Severity=enumErrorSeverity.C }},
            };

            // The two flag tables are separate. Adding a pair here does not affect
            // ErrorsListFromFWFlags, which reads only AppToFWCodeDictionary.
            FWtoAppCodeDictionary = new Dictionary<enumErrorFlags, enumErrorCode>
            {
                { enumErrorFlags.WARNING_ABNORMAL_DATA_OUT, enumErrorCode._1 },
                { enumErrorFlags.WARNING_ABNORMAL_DATA_OUT_ALL, enumErrorCode._2 },
                { enumErrorFlags.E_0x00000004, enumErrorCode._0 },
                { enumErrorFlags.E_0x00000008, enumErrorCode._0 },
                { enumErrorFlags.WARNING_OVER_DATA, enumErrorCode.H0007 },
                { enumErrorFlags.ERROR_STAT_OVER, enumErrorCode._0 },
                { enumErrorFlags.ERROR_CALIBATION, enumErrorCode.E0001 },
                { enumErrorFlags.WARNING_ABNORMAL_DATA_CNT, enumErrorCode.W0001 },
                { enumErrorFlags.ERROR_NOTHING_WORK, enumErrorCode.E0008 },
                { enumErrorFlags.ERROR_RING_OVER, enumErrorCode.E0002 },
                { enumErrorFlags.E_0x00000400, enumErrorCode._0 },
                { enumErrorFlags.ERROR_NO_SAMPLING, enumErrorCode.H0005},
                { enumErrorFlags.ERROR_NO_EDGE, enumErrorCode.E0005},
                { enumErrorFlags.ERROR_EDGE, enumErrorCode.E0004},
                { enumErrorFlags.E_0x00004000, enumErrorCode._0 },
                { enumErrorFlags.E_0x00008000, enumErrorCode._0 },
                { enumErrorFlags.ERROR_EEPROM, enumErrorCode.H0003},
                { enumErrorFlags.ERROR_EEPROM_MEAS, enumErrorCode.H0004},
                { enumErrorFlags.ERROR_FPGA, enumErrorCode.H0002},
                { enumErrorFlags.ERROR_LIGHT_INTENSITY, enumErrorCode.E0006},
                { enumErrorFlags.ERROR_LD_ERROR, enumErrorCode.H0006},
                { enumErrorFlags.ERROR_WATCH_DOG, enumErrorCode.H0001},
                { enumErrorFlags.E_0x00400000, enumErrorCode._0 },
                { enumErrorFlags.ERROR_DIRTY, enumErrorCode.E0007},
                { enumErrorFlags.ERROR_PWR, enumErrorCode.P0001},
                { enumErrorFlags.E_0x02000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x04000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x08000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x10000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x20000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x40000000, enumErrorCode._0 },
                { enumErrorFlags.E_0x80000000, enumErrorCode._0 },
                { enumErrorFlags.ERROR_MeasurementNumberOver, enumErrorCode.E0009 },
            };

            // Each key here also needs a matching key in EnumToEntryDictionary.
            // ErrorsListFromFWFlags visits only codes from that table, so a code listed only here
            // is never reported.
            AppToFWCodeDictionary = new Dictionary<enumErrorCode, enumErrorFlags>
            {
                { enumErrorCode.H0001,  enumErrorFlags.ERROR_WATCH_DOG},
                { enumErrorCode.H0002,  enumErrorFlags.ERROR_FPGA},
                { enumErrorCode.H0003,  enumErrorFlags.ERROR_EEPROM},
                { enumErrorCode.H0004,  enumErrorFlags.ERROR_EEPROM_MEAS},
                { enumErrorCode.H0005,  enumErrorFlags.ERROR_NO_SAMPLING},
                { enumErrorCode.H0006,  enumErrorFlags.ERROR_LD_ERROR},
                { enumErrorCode.H0007,  enumErrorFlags.WARNING_OVER_DATA},
                { enumErrorCode.P0001,  enumErrorFlags.ERROR_PWR},
                { enumErrorCode.E0001,  enumErrorFlags.ERROR_CALIBATION},
                { enumErrorCode.E0002,  enumErrorFlags.ERROR_RING_OVER},
                { enumErrorCode.E0004,  enumErrorFlags.ERROR_EDGE},
                { enumErrorCode.E0005,  enumErrorFlags.ERROR_NO_EDGE},
                { enumErrorCode.E0006,  enumErrorFlags.ERROR_LIGHT_INTENSITY},
                { enumErrorCode.E0007,  enumErrorFlags.ERROR_DIRTY},
                { enumErrorCode.E0008,  enumErrorFlags.ERROR_NOTHING_WORK},
                { enumErrorCode.E0009,  enumErrorFlags.ERROR_MeasurementNumberOver},
                { enumErrorCode.W0001,  enumErrorFlags.WARNING_ABNORMAL_DATA_CNT},
            };

        }

        /// <summary>
        /// Returns the shared catalogue entry, or null for a code that is not in the catalogue,
        /// such as enumErrorCode._0.
        /// </summary>
        public classLSMErrorEntry LSMErrorEntryFromAppErrorCode(enumErrorCode AppErrorCode)
        {
            if (EnumToEntryDictionary.ContainsKey(AppErrorCode)) {
                return EnumToEntryDictionary[AppErrorCode];
            }
            return null;
        }

        public List<classLSMErrorEntry> ErrorsListFromFWFlags(enumErrorFlags Flags)
        {
            List<classLSMErrorEntry> ResultList = new List<classLSMErrorEntry>();
            // When no flags are set, the result is an empty list, never null.
            if (Flags == enumErrorFlags.NoError) return ResultList;

            // Output order follows the enumeration order of EnumToEntryDictionary's keys, and each
            // code appears at most once.
            foreach(var Code in EnumToEntryDictionary.Keys)
            {
                if (AppToFWCodeDictionary.ContainsKey(Code)) {
                    var FWClag = AppToFWCodeDictionary[Code];
                    // HasFlag is true when every bit of the code's flag is set in Flags, so a
                    // combined mask yields several entries. For example, ERROR_FPGA combined with
                    // ERROR_PWR gives the H0002 and P0001 entries.
                    if (Flags.HasFlag(FWClag)){
                        // Adds the shared entry object, not a copy.
                        ResultList.Add(EnumToEntryDictionary[Code]);
                    }
                }
            }
            return ResultList;
        }

        /// <summary>
        /// Uses the same resource keys as the constructor, looked up again on each call, so the
        /// result reflects the resources in effect at that moment.
        /// </summary>
        public string ConvertErrorMessage(enumErrorCode value)
        {
            string ReturnMessage = "";
            switch ((enumErrorCode)value)
            {
                case enumErrorCode.H0001:
                case enumErrorCode.H0002:
                case enumErrorCode.H0003:
                case enumErrorCode.H0004:
                case enumErrorCode.H0005:
                case enumErrorCode.H0006:
                case enumErrorCode.H0007:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorHardwear");
                    break;
                case enumErrorCode.P0001:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorPower");
                    break;
                case enumErrorCode.E0001:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorCalibration");
                    break;
                case enumErrorCode.E0002:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorOutputbufferOverflow");
                    break;
                case enumErrorCode.E0004:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorEdge");
                    break;
                case enumErrorCode.E0005:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorUndetectedEdge");
                    break;
                case enumErrorCode.E0006:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorInsufficientLight");
                    break;
                case enumErrorCode.E0007:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorDirtDetection");
                    break;
                case enumErrorCode.E0008:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorNothingWork");
                    break;
                case enumErrorCode.E0009:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorMeasurementNumberOver");
                    break;
                case enumErrorCode.W0001:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_WarningAbnormalValueDetected");
                    break;
                case enumErrorCode.C0001:
                case enumErrorCode.C0002:
                    ReturnMessage = (string)Application.Current.FindResource("CRDKS_ErrorCalculation");
                    break;
                // Any code without a case here gets an empty string, including _0, _1 and _2 and
                // any code added to the catalogue but not to this switch.
                default:
                    ReturnMessage = "";
                    break;
            }
            return ReturnMessage;
        }

        /// <summary>
        /// Rewrites Name on every catalogue entry in place. The lookup methods hand out these same
        /// objects, so lists built earlier show the new names too. A catalogue code that is missing
        /// from ConvertErrorMessage ends up with an empty name.
        /// </summary>
        public void UpdateErrorsListContent()
        {
            foreach (var Code in EnumToEntryDictionary.Keys) {
                // Only a field of the entry object changes, not the dictionary itself, so this
                // edit is allowed while enumerating Keys.
                EnumToEntryDictionary[Code].Name = ConvertErrorMessage(Code);
            }
        }

    }
}
