/*
 * Wraps a comma-separated text command protocol that runs over one shared PortBuffer. Each public
 * method builds one command string, usually sends it with SendCommandAndWaitResponse, and reads
 * the first character of the reply as a one-digit return code, where 0 means success and
 * unparsable text becomes -1. Any value is taken from the reply text after the first
 * Command.Length + 1 characters, and that text becomes an int, enum, bool, nullable decimal,
 * address, string or small result class. Getters signal failure with null, -1, false,
 * UInt32.MaxValue or an Unknown member. Setters check their arguments locally, return -1 without
 * sending when a check fails, and otherwise return the code from the reply. A few operations split
 * sending from waiting, raise the buffer's Timeout_ms for one wait and restore it, or read a
 * binary block after the text reply, and all of them rely on thePortBuffer being assigned first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using Prism.Mvvm;
using System.Globalization;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Concurrency;
using LSMPAK;
using System.Net;
using DebugUtility;

namespace ComLib
{
    /// <summary>
    /// Holds no state of its own besides thePortBuffer; BindableBase is inherited, but none of the
    /// members below raises change notifications.
    /// </summary>
    public class Commander : BindableBase
    {
        /// <summary>
        /// The shared transport for every command. It must be assigned before the first call,
        /// because every method dereferences it without a null check. A few methods change its
        /// Timeout_ms for one wait and then write the saved value back, so calls on the same buffer
        /// during that wait see the changed timeout too.
        /// </summary>
        public PortBuffer thePortBuffer;

        /// <summary>
        /// Holds the four comma-separated fields of the GCF reply in reply order; each field
        /// defaults to an empty string, not null.
        /// </summary>
        public class classControllerVerInfo
        {
            public string ModelName = "";
            public string Version = "";
            public string Date = "";
            public string Time = "";

            /// <summary>
            /// Writes one "name = value" line per field, each ended by AppendLine's newline, for
            /// logging or display.
            /// </summary>
            public string DumpText()
            {
                StringBuilder theSB = new StringBuilder();
                theSB.AppendLine("ModelName = " + ModelName);
                theSB.AppendLine("Version = " + Version);
                theSB.AppendLine("Date = " + Date);
                theSB.AppendLine("Time = " + Time);
                return theSB.ToString();
            }
        }

        /// <summary>
        /// Returns null when the return code is not 0 or when fewer than four fields follow; any
        /// fields after the fourth are ignored.
        /// </summary>
        public classControllerVerInfo GCF()
        {
            string Command = "GCF,1000";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);


            Int32 ReturnCode;
            // Only the first character of the reply is parsed, so a code is always a single digit
            // 0–9. A letter or sign in that position becomes -1, which every check below treats as
            // failure.
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            // The payload is everything after the first Command.Length + 1 characters of the
            // reply. Splitting it on commas gives the fields in reply order, so a payload of four
            // fields maps in turn to ModelName, Version, Date and Time.
            string[] strReturns = Response.Substring(Command.Length + 1).Split(',');
            if (strReturns.Count() < 4)
                return null;

            classControllerVerInfo theResult = new classControllerVerInfo()
            {
                ModelName = strReturns[0],
                Version = strReturns[1],
                Date = strReturns[2],
                Time = strReturns[3]
            };
            return theResult;
        }

        /// <summary>
        /// Returns the one-digit code from the reply, or -1 when it can't be parsed.
        /// </summary>
        public int SINSP_USBSERIAL(string UsbSerial)
        {
            string Command;
            // An empty string selects the C_USBSERIAL form, which carries no value, so an empty
            // serial can never be sent as a value. A non-empty value is appended unchecked, so a
            // comma inside it becomes an extra field in the command text.
            if(UsbSerial == "")
                Command = "SINSP,1000,C_USBSERIAL";
            else
            {
                string NewSerial = UsbSerial ;
                Command = "SINSP,1000,USBSERIAL," + NewSerial;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            int ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns an empty string on failure, where most string getters in this class return null,
        /// so a failed read looks the same as an empty serial.
        /// </summary>
        public string GINSP_USBSERIAL()
        {
            string Command = "GINSP,1000,USBSERIAL";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            int ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return "";

            // The whole remainder is returned, commas included, with no splitting.
            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// Blocking form of the STR operation: it sends the command, then waits up to 40 s for the
        /// matching reply through PCOND_STR_ReceiveResponse.
        /// </summary>
        public Int32 PCOND_STR()
        {
            PCOND_STR_SenndCommand();
            return PCOND_STR_ReceiveResponse();
        }

        /// <summary>
        /// Send half only; nothing waits for the reply here. Pair it with PCOND_STR_ReceiveResponse
        /// or PCOND_STR_ReceiveResponse_Async, which match the reply by the same command text, so
        /// the text must stay identical in all three.
        /// </summary>
        public void PCOND_STR_SenndCommand()
        {
            string Command = "PCOND,1000,STR";
            thePortBuffer.SendCommand(Command);

        }

        /// <summary>
        /// Waits for the reply to an STR command already sent and parses its return code. The
        /// buffer's timeout is swapped for 40 s for this one wait.
        /// </summary>
        public Int32 PCOND_STR_ReceiveResponse()
        {
            string Command = "PCOND,1000,STR";
            double SavedTimeout_ms = thePortBuffer.Timeout_ms;
            // 40 * 1000 gives 40 000 ms; the previous value was saved just above.
            thePortBuffer.Timeout_ms = 40 * 1000;

            long TimeBeforeSTRCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;
            string Response = thePortBuffer.WaitResponseTo(Command);
            long TimeAfterSTRCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;

            // Restored before the reply is parsed, so a reply that doesn't parse still leaves the
            // buffer at its earlier timeout.
            thePortBuffer.Timeout_ms = SavedTimeout_ms;

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }
        /// <summary>
        /// Same send-then-wait order as PCOND_STR, but it awaits WaitResponseTo_Async, so the
        /// caller's thread is not held for the up-to-40 s wait.
        /// </summary>
        public async Task<Int32> PCOND_STR_Async()
        {
            PCOND_STR_SenndCommand();
            return await PCOND_STR_ReceiveResponse_Async();
        }

        /// <summary>
        /// Async counterpart of PCOND_STR_ReceiveResponse. It swaps in the same 40 s timeout and
        /// puts the saved value back after the await completes.
        /// </summary>
        public async Task<Int32> PCOND_STR_ReceiveResponse_Async()
        {
            string Command = "PCOND,1000,STR";
            double SavedTimeout_ms = thePortBuffer.Timeout_ms;
            thePortBuffer.Timeout_ms = 40 * 1000;
            long TimeBeforeSTRCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;
            // Awaited with the raised timeout still in place; any other call on this buffer during
            // the await also runs under 40 s.
            string Response = await thePortBuffer.WaitResponseTo_Async(Command);
            long TimeAfterSTRCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;
            thePortBuffer.Timeout_ms = SavedTimeout_ms;

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Returns 0 both when the command fails and when the value won't parse, so a result of 0
        /// can't be told apart from a real parameter set 0.
        /// </summary>
        public int GCOND_P()
        {
            string Command = "GCOND,1000,P";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            // Failure returns 0 here, not the -1 that most integer getters in this class use.
            if (ReturnCode != 0)
                return 0;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;
            return theResult;

        }

        /// <summary>
        /// Returns the code from the reply, or -1 without sending when the number is out of range.
        /// </summary>
        public int SCOND_P(int PNo)
        {
            // Only 0 through 19 are sent; 20 or more and any negative number return -1 before
            // anything goes out. PNo 5, for example, sends SCOND,1000,P,5.
            if (PNo >= 20)
                return -1;
            if (PNo <= -1)
                return -1;

            string Command = string.Format("SCOND,1000,P,{0}", PNo);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// True only for a successful reply whose value parses as 1. A value of 0, any other
        /// number, junk text or a failed command all give false.
        /// </summary>
        public bool GEDG_CAPFIN()
        {
            string Command = "GEDG,1000,CAPFIN";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;

            // Anything but exactly 1 counts as false, so 2 reads as false as well.
            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;

            return B;
        }

        /// <summary>
        /// Returns the raw value text without mapping it, or null on failure; SEDG_Tsub lists the
        /// codes the setter accepts.
        /// </summary>
        public string GEDG_T()
        {
            string Command = "GEDG,1000,T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// Forwards to SEDG_Tsub with the same argument and result.
        /// </summary>
        public int SEDG_T(string EDGType)
        {
            return SEDG_Tsub(EDGType);
        }

        /// <summary>
        /// Validates the type code locally, then sends it and returns the reply code.
        /// </summary>
        public int SEDG_Tsub(string EDGType)
        {
            // Only the single characters 0–3, N, P, D and G pass. Any other string, including an
            // empty one, returns -1 without sending, and matching is case-sensitive, so "n" is
            // rejected.
            switch (EDGType)
            {
                case "0":
                case "1":
                case "2":
                case "3":
               case "N":
               case "P":
               case "D":
               case "G":
                    break;
                default:
                    return -1;
            }

            // The code is appended as given, so the command ends in the single accepted character.
            string Command = "SEDG,1000,T," + EDGType;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns null only when the return code is not 0.
        /// </summary>
        public List<int> GEDG_P()
        {
            string Command = "GEDG,1000,P";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return null;

            // Convert.ToInt32 converts every field, so a non-numeric or empty field throws
            // FormatException instead of producing null. A payload of 2,4,6 gives the list [2, 4,
            // 6].
            List<Int32> PNumbers = Response.Substring(Command.Length + 1).Split(',').Select(x => Convert.ToInt32(x)).ToList();
            return PNumbers;
        }

        /// <summary>
        /// No range or count check is made here; the list goes out as given and the code from the
        /// reply is returned.
        /// </summary>
        public int SEDG_S(List<int> Segments)
        {
            // string.Join turns [1, 3, 5] into "1,3,5", so the command is SEDG,1000,S,1,3,5. An
            // empty list leaves a trailing comma after S, and a null list throws
            // ArgumentNullException.
            string SegmentsString = string.Join(",", Segments);
            string Command = "SEDG,1000,S," + SegmentsString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Both edge numbers go out as decimal integers with no range or ordering check, so a start
        /// above the end is sent unchanged.
        /// </summary>
        public int SEDG_E(int StartEdge, int EndEdge)
        {
            string Command = string.Format("SEDG,1000,E,{0},{1}", StartEdge, EndEdge);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// A failed command returns None, the same value as a real reply of 0, so None alone does
        /// not show that the read succeeded.
        /// </summary>
        public enumDetectionMethod GAUT_T()
        {
            string Command = "GAUT,1000,T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return enumDetectionMethod.None;

            string theResult = Response.Substring(Command.Length + 1);

            enumDetectionMethod B = enumDetectionMethod.None;
            // P maps to Position and D to Diameter. A reply of 0 and any text not listed leave B
            // at None.
            switch (theResult)
            {
                case "P":
                    B = enumDetectionMethod.Position;
                    break;
                case "D":
                    B = enumDetectionMethod.Diameter;
                    break;
                case "0":
                    B = enumDetectionMethod.None;
                    break;
            }
            return B;
        }

        /// <summary>
        /// Inverse of GAUT_T: Position becomes P, Diameter D and None 0. A value cast to the enum
        /// outside these three returns -1 without sending.
        /// </summary>
        public int SAUT_T(enumDetectionMethod detectionMethod)
        {
            string TypeString = "0";
            switch (detectionMethod)
            {
                case enumDetectionMethod.Position:
                    TypeString = "P";
                    break;
                case enumDetectionMethod.Diameter:
                    TypeString = "D";
                    break;
                case enumDetectionMethod.None:
                    TypeString = "0";
                    break;
                default:
                    return -1;
            }

            string Command = "SAUT,1000,T," + TypeString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// A failed command returns N16, so a failure reads the same as a real N16 setting.
        /// </summary>
        public enumNumberOfScans GAUT_C()
        {
            string Command = "GAUT,1000,C";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            // Falls back to N16 rather than to a separate failure value.
            if (ReturnCode != 0)
                return enumNumberOfScans.N16;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;
            // The parsed integer is cast straight to the enum. A number outside its members gives
            // an unnamed enum value, and unparsable text becomes 0 cast to the enum.
            return (enumNumberOfScans)theResult;
        }

        /// <summary>
        /// Returns the code from the reply, or -1 without sending for a value that is not accepted.
        /// </summary>
        public int SAUT_C(enumNumberOfScans AUTCount)
        {
            switch (AUTCount)
            {
                default:
                    return -1;
                case enumNumberOfScans.N1:
                case enumNumberOfScans.N16:
                    break;
            }

            // The enum's integer value is what goes on the wire; the default case above has
            // already returned -1 for anything other than N1 and N16.
            string Command = string.Format("SAUT,1000,C,{0}", (int)AUTCount);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns Simple on failure. Otherwise it casts the parsed integer, or 0 when the text
        /// doesn't parse, to the enum.
        /// </summary>
        public enumAveragingMethod GCOND_AVEA()
        {
            string Command = "GCOND,1000,AVEA";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumAveragingMethod.Simple;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;
            return (enumAveragingMethod)theResult;
        }

        /// <summary>
        /// Sends the averaging method's integer value and returns the code from the reply.
        /// </summary>
        public int SCOND_AVEA(enumAveragingMethod AVEA)
        {
            // The range check works on the integer value, 0 or 1, not on named members, so a cast
            // 2 is rejected even if the enum defines it.
            if ((int)AVEA < 0 || (int)AVEA > 1)
                return -1;

            string Command = string.Format("SCOND,1000,AVEA,{0}", (int)AVEA);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// NONE is both the failure result and a real setting. Any other number is cast to the enum
        /// without a check.
        /// </summary>
        public enumAbnormalValueElimination GABO_T()
        {
            string Command = "GABO,1000,T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return enumAbnormalValueElimination.NONE;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;
            return (enumAbnormalValueElimination)theResult;
        }

        /// <summary>
        /// Only integer values 0, 1 and 2 are sent; anything else returns -1 before sending.
        /// </summary>
        public int SABO_T(enumAbnormalValueElimination ABOType)
        {
            if ((int)ABOType < 0 || (int)ABOType > 2)
                return -1;

            string Command = string.Format("SABO,1000,T,{0}", (int)ABOType);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// LowerUpperLimit is the failure result as well as a real setting, and the parsed number
        /// is cast unchecked.
        /// </summary>
        public enumJudgeMethod GJDG_T()
        {
            string Command = "GJDG,1000,T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return enumJudgeMethod.LowerUpperLimit;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;
            return (enumJudgeMethod)theResult;
        }

        /// <summary>
        /// Only integer values 0–2 are sent; anything else returns -1 without sending.
        /// </summary>
        public int SJDG_T(enumJudgeMethod JudgeMethod)
        {
            if ((int)JudgeMethod < 0 || (int)JudgeMethod > 2)
                return -1;

            string Command = string.Format("SJDG,1000,T,{0}", (int)JudgeMethod);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// True only when the value parses as 1; a failed command, unparsable text and any other
        /// number all read as false.
        /// </summary>
        public bool GEXIO_AN_OUTC()
        {
            string Command = "GEXIO,1000,AN_OUTC";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return B;
        }

        /// <summary>
        /// Encodes the flag as 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int SEXIO_AN_OUTC(bool CopyEnabled)
        {
            bool B = CopyEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("SEXIO,1000,AN_OUTC,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for both a failed command and unparsable text, so any non-negative result is
        /// the count exactly as reported.
        /// </summary>
        public int GCOND_AVEN()
        {
            string Command = "GCOND,1000,AVEN";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;


            Int32 theReturn;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theReturn))
                theReturn = -1;
            return theReturn;
        }

        /// <summary>
        /// Only powers of two from 1 to 2048 pass. 64 is sent as SCOND,1000,AVEN,64, while 100
        /// returns -1 without sending. GCOND_AVEN returns whatever the device reports and applies
        /// no such check.
        /// </summary>
        public int SCOND_AVEN(int NumberOfTimes)
        {
            switch (NumberOfTimes)
            {
                case 1:
                case 2:
                case 4:
                case 8:
                case 16:
                case 32:
                case 64:
                case 128:
                case 256:
                case 512:
                case 1024:
                case 2048:
                    break;
                default:
                    return -1;
            }


            string Command = string.Format("SCOND,1000,AVEN,{0}", NumberOfTimes);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text, otherwise the parsed sample count.
        /// </summary>
        public int GCOND_SMPN()
        {
            string Command = "GCOND,1000,SMPN";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;
            Int32 theReturn;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theReturn))
                theReturn = -1;
            return theReturn;
        }

        /// <summary>
        /// Accepts 0 through 999; a negative number or 1000 and above returns -1 without sending.
        /// </summary>
        public int SCOND_SMPN(int NumberOfSamples)
        {
            if (NumberOfSamples <= -1)
                return -1;
            if (NumberOfSamples >= 1000)
                return -1;

            string Command = string.Format("SCOND,1000,SMPN,{0}", NumberOfSamples);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// GSTS_B calls this to decide whether one or two parameter sets follow, so a failed read
        /// here counts as a single set there.
        /// </summary>
        public bool GCOND_SUBMEAS()
        {
            string Command = "GCOND,1000,SUBMEAS";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            int theResult = 0;
            // Only the first character of the value is read, so a reply value of 10 would count as
            // 1 and give true.
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;

            return B;
        }

        /// <summary>
        /// Sending 1 here is what GSTS_B later reads back through GCOND_SUBMEAS to size its binary
        /// read for two parameter sets.
        /// </summary>
        public int SCOND_SUBMEAS(bool TwoItems)
        {
            Int32 I = 0;
            if (TwoItems)
                I = 1;
            else
                I = 0;

            string Command = string.Format("SCOND,1000,SUBMEAS,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text; otherwise the whole value field
        /// parsed as an integer.
        /// </summary>
        public int GCOND_DATA_DOT_POINT()
        {
            string Command = "GCOND,1000,DATA_DOT_POINT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return -1;

            Int32 theReturn;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theReturn))
                theReturn = -1;
            return theReturn;
        }

        /// <summary>
        /// Reads one character of the value: only 1 gives true, and failures read as false.
        /// </summary>
        public bool GCOND_IDLE_O()
        {
            string Command = "GCOND,1000,IDLE_O";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            int theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return B;
        }

        /// <summary>
        /// Encodes true as 1 and false as 0 in the command.
        /// </summary>
        public int SCOND_IDLE_O(bool IdlingOutput)
        {
            int I = 0;
            if (IdlingOutput)
                I = 1;
            else
                I = 0;

            string Command = string.Format("SCOND,1000,IDLE_O,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Turns the option digit back into the signed value SEXIO_AN_OUTE takes, reading only the
        /// first character of the value.
        /// </summary>
        public int GEXIO_AN_OUTE()
        {
            string Command = "GEXIO,1000,AN_OUTE";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            int theReturn = -1;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theReturn))
                theReturn = -1;

            // Maps 0 to 0, 1 to 5 and 2 to -5. An unknown digit or unparsable text falls to the
            // default and gives 0, while a failed command gave -1 above.
            switch (theReturn)
            {
                case 0:
                    return 0;
                case 1:
                    return 5;
                case 2:
                    return -5;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Maps the signed value to an option number and returns the code from the reply.
        /// </summary>
        public int SEXIO_AN_OUTE(int Voltage)
        {
            int EnumOption = 0;
            switch(Voltage)
            {
                case 0:
                    EnumOption = 0;
                    break;
                case 5:
                    EnumOption = 1;
                    break;
                case -5:
                    EnumOption = 2;
                    break;
                // Any value other than 0, 5 or -5, such as 10, is sent as option 0 instead of
                // being rejected, so the call can succeed while selecting 0.
                default:
                    EnumOption = 0;
                    break;
            }


            string Command = string.Format("SEXIO,1000,AN_OUTE,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// The integer values are the option numbers SCOND_SCAN_mode sends. Unknown = -1 is a local
        /// failure marker and is never sent.
        /// </summary>
        public enum enumScanMode : int
        {
            SimpleAverage_OriginalWaveform= 0,
            SimpleAverage_DifferenciatedWaveform = 1,
            MovingAverage_OriginalWaveform = 2,
            MovingAverage_DifferenciatedWaveform = 3,
            Unknown = -1,
        }

        /// <summary>
        /// The option numbers 0–2 go on the wire; Unknown only marks a failed read in GEXIO_RUN_T.
        /// </summary>
        public enum enumRunType : int
        {
            SingleRun = 0,
            PeriodContinuousRun = 1,
            ContinuousRun = 2,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown when the return code is not 0.
        /// </summary>
        public enumRunType GEXIO_RUN_T()
        {
            string Command = "GEXIO,1000,RUN_T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumRunType.Unknown;

            Int32 theReturn;
            // Only one character is parsed; unparsable text gives -1, which casts to Unknown, and
            // a digit above 2 yields an unnamed enum value.
            if (!Int32.TryParse(Response.Substring(Command.Length + 1 , 1), out theReturn))
                theReturn = -1;
            return (enumRunType)theReturn;
        }

        /// <summary>
        /// Only the three named run types are sent; Unknown and any other cast value return -1
        /// without sending.
        /// </summary>
        public int SEXIO_RUN_T(enumRunType RunType)
        {
            switch (RunType)
            {
                default:
                    return -1;
                case enumRunType.SingleRun:
                case enumRunType.PeriodContinuousRun:
                case enumRunType.ContinuousRun:
                    break;
            }

            int EnumOption = (int)RunType;
            string Command = string.Format("SEXIO,1000,RUN_T,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// STB is sent as 0 and ACK as 1; Unknown marks a failed read only.
        /// </summary>
        public enum enumSTBorACK : int
        {
            STB = 0,
            ACK = 1,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text. It reads one character and casts it to
        /// the enum.
        /// </summary>
        public enumSTBorACK GEXIO_ACK_T()
        {
            string Command = "GEXIO,1000,ACK_T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumSTBorACK.Unknown;

            Int32 theReturn;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1 , 1), out theReturn))
                theReturn = -1;
            return (enumSTBorACK)theReturn;
        }

        /// <summary>
        /// Sends the integer value of STB or ACK and returns the code from the reply.
        /// </summary>
        public int SEXIO_ACK_T(enumSTBorACK AckType)
        {
            // The nested checks reject anything that is neither STB nor ACK, including Unknown,
            // before sending.
            if (AckType != enumSTBorACK.STB)
                if (AckType != enumSTBorACK.ACK)
                    return -1;

            int EnumOption = (int)AckType;
            string Command = string.Format("SEXIO,1000,ACK_T,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// True only when the whole value parses as 1; failures read as false.
        /// </summary>
        public bool GSYS_CHG_UNIT()
        {
            string Command = "GSYS,1000,CHG_UNIT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;

            return B;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false.
        /// </summary>
        public int SSYS_CHG_UNIT(bool UnitIsChangable)
        {
            Int32 I;
            bool B = UnitIsChangable;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("SSYS,1000,CHG_UNIT,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// These names are local only; on the wire the units are the letters M and I, mapped in
        /// GSYS_UNIT and SSYS_UNIT.
        /// </summary>
        public enum enumLengthUnit : int
        {
            mm = 0,
            IN = 1,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown when the return code is not 0.
        /// </summary>
        public enumLengthUnit GSYS_UNIT()
        {
            string Command = "GSYS,1000,UNIT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return enumLengthUnit.Unknown;

            enumLengthUnit B = enumLengthUnit.Unknown;
            switch(Response.Substring(Command.Length + 1 , 1))
            {
                case "M" :
                    B = enumLengthUnit.mm;
                    break;
                case "I" :
                    B = enumLengthUnit.IN;
                    break;
                default :
                    B = enumLengthUnit.Unknown;
                    break;
            }

            return B;
        }

        /// <summary>
        /// mm goes out as M and IN as I; Unknown or any other value returns -1 without sending.
        /// </summary>
        public int SSYS_UNIT(enumLengthUnit LengthUnit)
        {
            string TypeString = "M";
            switch (LengthUnit)
            {
                case enumLengthUnit.mm:
                    TypeString = "M";
                    break;
                case enumLengthUnit.IN:
                    TypeString = "I";
                    break;
                default:
                    return -1;
            }

            string Command = "SSYS,1000,UNIT," + TypeString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Reads the first character of the value; only 1 gives true.
        /// </summary>
        public bool GEDG_THL_E()
        {
            string Command = "GEDG,1000,THL_E";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return B;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int SEDG_THL_E(bool THLEnabled)
        {
            Int32 I = 0;
            if (THLEnabled)
                I = 1;
            else
                I = 0;
            string Command = string.Format("SEDG,1000,THL_E,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the threshold on a 0–5 scale with two decimals, or -1 when the raw read failed.
        /// </summary>
        public decimal GEDG_THL_5c00()
        {
            Int32 I = GEDG_THL();
            if (I < 0)
                return -1;
            // Scales the raw range 0–16383 onto 0–5. Raw 8192, for example, gives 5·8192/16383 ≈
            // 2.5002, which decimal rounding cuts to 2.50.
            return Math.Round((decimal)(5.0 * I / 16383.0), 2);
        }

        /// <summary>
        /// Returns -1 when the return code is not 0, and 0 when the value text doesn't parse.
        /// </summary>
        public int GEDG_THL()
        {
            string Command = "GEDG,1000,THL";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 theResult = 0;
            // The value is hexadecimal, parsed with the invariant culture, so 3FFF gives 16383.
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = 0;

            return theResult;
        }

        /// <summary>
        /// Converts a 0–5 value to the raw threshold and sends it through SEDG_THL; out-of-range
        /// input returns -1 without sending.
        /// </summary>
        public int SEDG_THL_5c00(decimal Value5c00)
        {
            if (Value5c00 < 0)
                return -1;
            if (Value5c00 > 5)
                return -1;

            // The input is rounded to two decimals first, then scaled and rounded with
            // Math.Round's to-even rule. 2.5 gives 2.5·16383/5 = 8191.5, which rounds to 8192,
            // while 5.00 gives exactly 16383.
            Int32 theIntNumber = (Int32)Math.Round((double)Math.Round(Value5c00, 2) * 16383.0 / 5);
            return SEDG_THL(theIntNumber);
        }

        /// <summary>
        /// The raw range 0–16383 is enforced here, so direct callers get the same limit as
        /// SEDG_THL_5c00.
        /// </summary>
        public int SEDG_THL(int NumberOfTHL)
        {
            if (NumberOfTHL < 0 || NumberOfTHL > 16383)
                return -1;

            // Uppercase hex with no padding or prefix, so 255 goes out as FF and 8192 as 2000,
            // matching the hex parse in GEDG_THL.
            string ValueString = NumberOfTHL.ToString("X");

            string Command = "SEDG,1000,THL," + ValueString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// True only when the first character of the value is 1; a failed command reads as false.
        /// </summary>
        public bool GCOND_DIRT()
        {
            string Command = "GCOND,1000,DIRT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return B;
        }

        /// <summary>
        /// Encodes the flag as 1 or 0 and returns the code from the reply.
        /// </summary>
        public int SCOND_DIRT(bool DirtyDetectionLEnabled)
        {
            Int32 I = 0;
            if (DirtyDetectionLEnabled)
                I = 1;
            else
                I = 0;
            string Command = string.Format("SCOND,1000,DIRT,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// The options are numbered 0–8 on the wire; SEXIO_STB_T checks that numeric range rather
        /// than the named members.
        /// </summary>
        public enum enumSTBLength : int
        {
            _AUTO = 0,
            _0c1ms = 1,
            _0c3ms = 2,
            _2ms = 3,
            _5ms = 4,
            _10ms = 5,
            _20ms = 6,
            _50ms = 7,
            _100ms = 8,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown when the return code is not 0.
        /// </summary>
        public enumSTBLength GEXIO_STB_T()
        {
            string Command = "GEXIO,1000,STB_T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumSTBLength.Unknown;

            Int32 theResult;
            // A single character is enough because the valid options are 0–8. Unparsable text
            // gives -1, which casts to Unknown.
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;
            return (enumSTBLength)theResult;
        }

        /// <summary>
        /// Rejects any integer value below 0 or above 8, which includes Unknown, before sending.
        /// </summary>
        public int SEXIO_STB_T(enumSTBLength STBLength)
        {
            if ((int)STBLength < 0 || (int)STBLength > 8)
                return -1;

            int EnumOption = (int)STBLength;
            string Command = string.Format("SEXIO,1000,STB_T,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Unlike most enums here, each member's value is the number sent on the wire itself, 2, 5
        /// or 20, not an index.
        /// </summary>
        public enum enumInFilter : int
        {
            _2ms = 2,
            _5ms = 5,
            _20ms = 20,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown on failure, otherwise the parsed number cast to the enum.
        /// </summary>
        public enumInFilter GEXIO_IN_FILTER()
        {
            string Command = "GEXIO,1000,IN_FILTER";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumInFilter.Unknown;

            Int32 theResult;
            // The whole value field is parsed, not just one character, so the two-digit 20
            // survives.
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = -1;
            return (enumInFilter)theResult;
        }

        /// <summary>
        /// Only the three named filter values are sent; any other value returns -1.
        /// </summary>
        public int SEXIO_IN_FILTER(enumInFilter InFilter)
        {
            switch (InFilter)
            {
                default:
                    return -1;
                case enumInFilter._2ms:
                case enumInFilter._5ms:
                case enumInFilter._20ms:
                    break;
            }

            int EnumOption = (int)InFilter;
            string Command = string.Format("SEXIO,1000,IN_FILTER,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Values 0–2 go on the wire; Unknown marks a failed read only.
        /// </summary>
        public enum enumPresetRange : int
        {
            CurrentParameterset = 0,
            CurrentGroup = 1,
            AllParameterset = 2,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text. It reads one character and casts it to
        /// the enum.
        /// </summary>
        public enumPresetRange GPST_R()
        {
            string Command = "GPST,1000,R";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return enumPresetRange.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;
            return (enumPresetRange)theResult;
        }

        /// <summary>
        /// Accepts integer values 0 through 2 only; anything else returns -1 without sending.
        /// </summary>
        public int SPST_R(enumPresetRange PresetRange)
        {
            if ((int)PresetRange < 0 || (int)PresetRange > 2)
                return -1;

            int EnumOption = (int)PresetRange;
            string Command = string.Format("SPST,1000,R,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends 1 or 0 for the flag and returns the code from the reply; no reply value is read.
        /// </summary>
        public int PPST_T(bool PresetIsEnabled)
        {
            bool B = PresetIsEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("PPST,1000,T,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// GPST fills this from a three-field reply: a direction letter, a 0/1 enable flag and a
        /// decimal value.
        /// </summary>
        public class classPresetSettings
        {
            public enumPresetDirection PresetDirection;
            public bool IsEnabled;
            public decimal PresetValue;

            public string DumpText()
            {
                StringBuilder theSB = new StringBuilder();
                theSB.AppendLine(string.Format("PresetDirection = {0}", PresetDirection));
                theSB.AppendLine(string.Format("IsEnabled = {0}", IsEnabled));
                theSB.AppendLine(string.Format("PresetValue = {0}", PresetValue));
                return theSB.ToString();
            }
        }

        /// <summary>
        /// On the wire the directions are M and P. Unknown = -9 is never produced by GPST, which
        /// returns null instead.
        /// </summary>
        public enum enumPresetDirection : int
        {
            Plus = 1,
            Minus = -1,
            Unknown = -9
        }

        /// <summary>
        /// Every field must be valid or the whole result is null. For example, a payload of
        /// P,1,12.5 gives Plus, enabled and 12.5.
        /// </summary>
        public classPresetSettings GPST()
        {
            string Command = "GPST,1000";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strReturns = Response.Substring(Command.Length + 1).Split(',');
            if (strReturns.Count() < 3)
                return null;

            classPresetSettings theResult = new classPresetSettings();

            // The direction must be exactly M or P; any other text, such as a lowercase letter,
            // returns null.
            switch (strReturns[0])
            {
                case "M":
                    theResult.PresetDirection = enumPresetDirection.Minus;
                    break;
                case "P":
                    theResult.PresetDirection = enumPresetDirection.Plus;
                    break;
                default:
                    return null;
            }

            int m;
            if (!int.TryParse(strReturns[1], out m))
                return null;

            switch (m)
            {
                case 0:
                    theResult.IsEnabled = false;
                    break;
                case 1:
                    theResult.IsEnabled = true;
                    break;
                default:
                    return null;
            }

            // Parsed with the invariant culture and NumberStyles.Number, so the result doesn't
            // depend on the PC's regional settings. A leading sign and a dot decimal point are
            // allowed.
            if (!decimal.TryParse(strReturns[2].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.PresetValue))
                return null;

            return theResult;
        }

        /// <summary>
        /// Returns -1 without sending for Unknown or any other direction that is neither Minus nor
        /// Plus.
        /// </summary>
        public int SPST(enumPresetDirection PSDirection, decimal PSValue)
        {
            string strPresetDirection;
            switch (PSDirection)
            {
                case enumPresetDirection.Minus:
                    strPresetDirection = "M";
                    break;
                case enumPresetDirection.Plus:
                    strPresetDirection = "P";
                    break;
                default:
                    return -1;

            }

            // The value is formatted with the invariant culture, so 0.25 goes out as
            // SPST,1000,M,0.25 even on a PC that uses a decimal comma. No sub-key sits between the
            // device number and the direction.
            string Command = string.Format(CultureInfo.InvariantCulture, "SPST,1000,{0},{1}", strPresetDirection, PSValue);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends 1 or 0 for the flag and returns the code from the reply.
        /// </summary>
        public int POST_T(bool PresetIsEnabled)
        {
            bool B = PresetIsEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("POST,1000,T,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// GOST_V fills this from two fields: a 0/1 enable flag and a decimal offset.
        /// </summary>
        public class classOffsetSettings
        {
            public bool IsEnabled;
            public decimal OffsetValue;

            public string DumpText()
            {
                StringBuilder theSB = new StringBuilder();
                theSB.AppendLine(string.Format("IsEnabled = {0}", IsEnabled));
                theSB.AppendLine(string.Format("OffsetValue = {0}", OffsetValue));
                return theSB.ToString();
            }
        }

        /// <summary>
        /// Needs at least two fields: a flag that is exactly 0 or 1, then a decimal value. Any
        /// other flag or an unparsable value gives null.
        /// </summary>
        public classOffsetSettings GOST_V()
        {
            string Command = "GOST,1000,V";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strReturns = Response.Substring(Command.Length + 1).Split(',');
            if (strReturns.Count() < 2)
                return null;

            classOffsetSettings theResult = new classOffsetSettings();


            int m;
            if (!int.TryParse(strReturns[0], out m))
                return null;

            switch (m)
            {
                case 0:
                    theResult.IsEnabled = false;
                    break;
                case 1:
                    theResult.IsEnabled = true;
                    break;
                default:
                    return null;
            }

            if (!decimal.TryParse(strReturns[1].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.OffsetValue))
                return null;

            return theResult;
        }

        /// <summary>
        /// No range check is made; the value is sent as given.
        /// </summary>
        public int SOST_V(decimal OSValue)
        {
            decimal D = OSValue;

            // The value is formatted invariantly, so -0.5 sends SOST,1000,V,-0.5. Unlike the
            // nullable setters, zero goes out as a plain 0.
            string Command = string.Format(CultureInfo.InvariantCulture, "SOST,1000,V,{0}", D);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Numbering starts at 1; the values 1–4 are sent on the wire, and Unknown marks a failed
        /// read.
        /// </summary>
        public enum enumSampleCalc : int
        {
            Max = 1,
            Min = 2,
            Range = 3,
            Average = 4,
            Unknown = -1,
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text; one character is read and cast.
        /// </summary>
        public enumSampleCalc GCOND_SMPA()
        {
            string Command = "GCOND,1000,SMPA";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumSampleCalc.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;
            return (enumSampleCalc)theResult;
        }

        /// <summary>
        /// Only Max, Min, Range and Average are sent; any other value returns -1.
        /// </summary>
        public int SCOND_SMPA(enumSampleCalc SampleCalc)
        {
            switch (SampleCalc)
            {
                default:
                    return -1;
                case enumSampleCalc.Max:
                case enumSampleCalc.Min:
                case enumSampleCalc.Range:
                case enumSampleCalc.Average:
                    break;
            }

            int EnumOption = (int)SampleCalc;
            string Command = string.Format("SCOND,1000,SMPA,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Roundness is sent as 0 and Cylindricity as 1; Unknown is a local failure marker.
        /// </summary>
        public enum enumRoundnessOrCylindricity : int
        {
            Roundness = 0,
            Cylindricity = 1,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text, otherwise one character cast to the enum.
        /// </summary>
        public enumRoundnessOrCylindricity GDEBUG_RNGTYPE()
        {
            string Command = "GDEBUG,1000,RNGTYPE";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumRoundnessOrCylindricity.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;
            return (enumRoundnessOrCylindricity)theResult;
        }

        /// <summary>
        /// Accepts integer values 0 and 1 only.
        /// </summary>
        public int SDEBUG_RNGTYPE(enumRoundnessOrCylindricity RoundnessOrCylindricity)
        {
            if ((int)RoundnessOrCylindricity < 0 || (int)RoundnessOrCylindricity > 1)
                return -1;

            int EnumOption = (int)RoundnessOrCylindricity;
            string Command = string.Format("SDEBUG,1000,RNGTYPE,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Has three outcomes: -1 for a failed command or unparsable text, null when the device
        /// reports 0, and the count otherwise.
        /// </summary>
        public int? GABO_N()
        {
            string Command = "GABO,1000,N";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 I;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out I))
                I = -1;

            // 0 is mapped to null, the inverse of SABO_N, which sends 0 for null.
            if (I == 0)
                return null;
            else
                return I;
        }

        /// <summary>
        /// Returns the code from the reply, or -1 without sending when the count is out of range.
        /// </summary>
        public int SABO_N(int? ContinuousCount)
        {
            // Null becomes 0; after that only 0–100 passes, so 101 returns -1 without sending.
            if(!ContinuousCount.HasValue)
                ContinuousCount = 0;

            if (ContinuousCount < 0)
                return -1;
            if (ContinuousCount > 100)
                return -1;

            string Command = string.Format("SABO,1000,N,{0}", ContinuousCount);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// A reply of exactly "0" means no limit and gives null. A failed command or unparsable
        /// text also gives null, so null alone doesn't show the limit is unset.
        /// </summary>
        public decimal? GABO_H()
        {
            const string Command = "GABO,1000,H";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);

            decimal? theResult;
            // The comparison is on the exact text, so a reply of 0.0 is parsed and returned as the
            // decimal 0.
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal D;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out D))
                    return null;
                theResult = D;
            }

            return theResult;
        }

        /// <summary>
        /// Null sends 0, which stands for "no limit". A real zero whose invariant text is "0" is
        /// sent as 0.0, so it stays distinct from the "0" that means null when sending and when
        /// reading back.
        /// </summary>
        public int SABO_H(decimal? UpperLimit)
        {
            decimal? NullableD = UpperLimit;
            string strUpperLimit = "0";
            if (NullableD != null)
            {
                strUpperLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                // For example, 0m becomes 0.0, while 0.00m already prints as 0.00 and 1.25m as
                // 1.25, so neither changes.
                if (strUpperLimit == "0")
                    strUpperLimit = "0.0";
            }
            else
                strUpperLimit = "0";

            string Command = "SABO,1000,H," + strUpperLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same rules as GABO_H: exact "0" gives null, failures give null, and anything else is
        /// parsed as an invariant decimal.
        /// </summary>
        public decimal? GABO_L()
        {
            const string Command = "GABO,1000,L";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Same encoding as SABO_H: null goes out as 0, and a zero that prints as "0" goes out as
        /// 0.0.
        /// </summary>
        public int SABO_L(decimal? LowerLimit)
        {
            decimal? NullableD = LowerLimit;
            string strLowerLimit = "0";
            if (NullableD != null)
            {
                strLowerLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strLowerLimit == "0")
                    strLowerLimit = "0.0";
            }
            else
                strLowerLimit = "0";

            string Command = "SABO,1000,L," + strLowerLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Writes a lower/upper pair in a fixed order and returns the first non-zero code, or the
        /// code from the last write.
        /// </summary>
        public int SABO_LandH(decimal? LowerLimit, decimal? UpperLimit)
        {
            int IntReturnCode;
            // When both limits are given, lower must be strictly below upper or -1 is returned
            // before anything is sent. If either side is null, the check is skipped.
            if (LowerLimit != null && UpperLimit != null)
                if (LowerLimit >= UpperLimit)
                    return -1;

            // Both limits are cleared first, lower then upper, and only then written, lower then
            // upper, so each write meets an unset opposite limit rather than the old one. A
            // non-zero code stops the sequence early, which can leave both limits cleared.
            IntReturnCode = SABO_L(null);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SABO_H(null);
            if (IntReturnCode != 0)
                return IntReturnCode;

            IntReturnCode = SABO_L(LowerLimit);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SABO_H(UpperLimit);

            return IntReturnCode;
        }

        /// <summary>
        /// Exact "0" gives null for no limit; a failed command or unparsable text also gives null.
        /// </summary>
        public decimal? GJDG_H()
        {
            string Command = "GJDG,1000,H";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Null goes out as 0, and a zero that prints as "0" goes out as 0.0 to keep it distinct
        /// from "no limit".
        /// </summary>
        public int SJDG_H(decimal? UpperLimit)
        {
            decimal? NullableD = UpperLimit;
            string strUpperLimit = "0";
            if (NullableD != null)
            {
                strUpperLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strUpperLimit == "0")
                    strUpperLimit = "0.0";
            }
            else
                strUpperLimit = "0";

            string Command = "SJDG,1000,H," + strUpperLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same null rules as GJDG_H, but for the lower limit key L.
        /// </summary>
        public decimal? GJDG_L()
        {
            const string Command = "GJDG,1000,L";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Same encoding as SJDG_H, but for the key L.
        /// </summary>
        public int SJDG_L(decimal? LowerLimit)
        {
            decimal? NullableD = LowerLimit;
            string strLowerLimit = "0";
            if (NullableD != null)
            {
                strLowerLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strLowerLimit == "0")
                    strLowerLimit = "0.0";
            }
            else
                strLowerLimit = "0";

            string Command = "SJDG,1000,L," + strLowerLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same order as SABO_LandH: it checks lower &lt; upper when both are set, clears L then H,
        /// writes L then H, and stops at the first non-zero code.
        /// </summary>
        public int SJDG_LandH(decimal? LowerLimit, decimal? UpperLimit)
        {
            int IntReturnCode;
            if (LowerLimit != null && UpperLimit != null)
                if (LowerLimit >= UpperLimit)
                    return -1;

            IntReturnCode = SJDG_L(null);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SJDG_H(null);
            if (IntReturnCode != 0)
                return IntReturnCode;

            IntReturnCode = SJDG_L(LowerLimit);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SJDG_H(UpperLimit);

            return IntReturnCode;
        }

        /// <summary>
        /// The key differs from GJDG_H only by letter case, so the lowercase h must be kept in the
        /// command text. Null rules match GJDG_H.
        /// </summary>
        public decimal? GJDG_h()
        {
            string Command = "GJDG,1000,h";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Writes the lowercase h key with the same null-to-0 and zero-to-0.0 encoding as SJDG_H.
        /// </summary>
        public int SJDG_h(decimal? UpperLimit)
        {
            decimal? NullableD = UpperLimit;
            string strUpperLimit = "0";
            if (NullableD != null)
            {
                strUpperLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strUpperLimit == "0")
                    strUpperLimit = "0.0";
            }
            else
                strUpperLimit = "0";

            string Command = "SJDG,1000,h," + strUpperLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Reads the lowercase l key; exact "0", failure and unparsable text all give null.
        /// </summary>
        public decimal? GJDG_l()
        {
            const string Command = "GJDG,1000,l";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Writes the lowercase l key with the same encoding as SJDG_L.
        /// </summary>
        public int SJDG_l(decimal? LowerLimit)
        {
            decimal? NullableD = LowerLimit;
            string strLowerLimit = "0";
            if (NullableD != null)
            {
                strLowerLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strLowerLimit == "0")
                    strLowerLimit = "0.0";
            }
            else
                strLowerLimit = "0";

            string Command = "SJDG,1000,l," + strLowerLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Uses the lowercase l and h keys in the same clear-then-write order as SJDG_LandH,
        /// rejecting lower &gt;= upper when both are set.
        /// </summary>
        public int SJDG_landh(decimal? LowerLimit, decimal? UpperLimit)
        {
            int IntReturnCode;
            if (LowerLimit != null && UpperLimit != null)
                if (LowerLimit >= UpperLimit)
                    return -1;

            IntReturnCode = SJDG_l(null);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SJDG_h(null);
            if (IntReturnCode != 0)
                return IntReturnCode;

            IntReturnCode = SJDG_l(LowerLimit);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SJDG_h(UpperLimit);

            return IntReturnCode;
        }

        /// <summary>
        /// Reads the target value: "0" means unset and gives null, as do failures.
        /// </summary>
        public decimal? GJDG_t()
        {
            string Command = "GJDG,1000,t";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Null sends 0, and a zero that prints as "0" goes out as 0.0.
        /// </summary>
        public int SJDG_t(decimal? Target)
        {
            decimal? NullableD = Target;
            string strTarget = "0";
            if (NullableD != null)
            {
                strTarget = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strTarget == "0")
                    strTarget = "0.0";
            }
            else
                strTarget = "0";

            string Command = "SJDG,1000,t," + strTarget;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Parses with the current culture and returns null instead of a sentinel when the text is
        /// not an integer.
        /// </summary>
        private Int32? TryParseNullableInt32(string Text)
        {
            Int32 I;
            if (Int32.TryParse(Text, out I))
                return I;
            else
                return null;
        }

        /// <summary>
        /// Follows the same "0" means null rule as the inline getters. "0" gives null, "0.0" gives
        /// 0, and "1,5" gives 1.5 once its comma is turned into a dot.
        /// </summary>
        private decimal? TryParseNullableDecimal(string Text)
        {
            if (Text == "0")
                return null;
            decimal d;
            if (decimal.TryParse(Text.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                return d;
            else
                return null;
        }

        /// <summary>
        /// Shared form of the encoding the nullable setters inline: null becomes "0", a zero that
        /// prints as "0" becomes "0.0", and any other value its invariant text.
        /// </summary>
        private string TextFromNullableDecimal(decimal? NullableDecimal)
        {
            if (NullableDecimal == null)
                return "0";
            string ss = Convert.ToString(NullableDecimal, CultureInfo.InvariantCulture);
            if (ss == "0")
                return "0.0";
            return ss;
        }

        /// <summary>
        /// Limit is indexed from 1 to match the limit numbers on the wire, so n stages use Limit[1]
        /// through Limit[n-1]. Limit[0] stays null on every path in this class and GJDG_nn.
        /// </summary>
        public class classStageLimits
        {
            public Int32? NumberOfStages;
            /// <summary>
            /// Seven slots, indexes 0–6; only indexes 1 and up are read or written by the methods
            /// here.
            /// </summary>
            public decimal?[] Limit = new decimal?[7];

            /// <summary>
            /// Leaves NumberOfStages and every limit null; GJDG_nn starts from this and returns it
            /// as is when the reply has no valid stage count.
            /// </summary>
            public classStageLimits()
            {
                ;
            }

            /// <summary>
            /// The first params value goes into Limit[1], the second into Limit[2] and so on, so
            /// callers pass limits in wire order without a placeholder for index 0.
            /// </summary>
            public classStageLimits(Int32? NumberOfStages, params decimal?[] Limit)
            {
                this.NumberOfStages = NumberOfStages;
                for (int i = 0; (i <= 6) && (i <= (Limit.Length - 1)); i++)
                    this.Limit[i + 1] = Limit[i];
            }

            /// <summary>
            /// Null limits show as empty slots in the joined text, so NumberOfStages 3 with two
            /// limits gives Limit{,1.5,2.5,,,,}.
            /// </summary>
            public override string ToString()
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("classStageLimits{NumberOfStages(");
                sb.Append(NumberOfStages.ToString());
                sb.Append(") Limit{");
                sb.Append(string.Join(",", Limit));
                sb.Append("}}");
                return sb.ToString();
            }

        }

        /// <summary>
        /// Returns null for a failed command, and an empty classStageLimits, not null, when the
        /// reply has no stage count in 3–7.
        /// </summary>
        public classStageLimits GJDG_nn()
        {
            const string Command = "GJDG,1000,nn";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            // Created before the code check so the early returns below can hand back an empty
            // object rather than null.
            classStageLimits theResult = new classStageLimits();

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
            {
                theResult = null;
                return theResult;
            }

            string[] strResultValues = Response.Substring(Command.Length + 1).Split(',');
            if (strResultValues.Count() <= 0)
                return theResult;

            Int32? I;
            I = TryParseNullableInt32(strResultValues[0]);
            if (I == null)
                return theResult;
            // A count outside 3–7 returns the object with NumberOfStages still null, so callers
            // must check that field as well as the reference.
            if ((I < 3) || (I > 7))
                return theResult;

            theResult.NumberOfStages = I;
            // Each field after the count goes into Limit[1], Limit[2] and so on through
            // TryParseNullableDecimal, so "0" fields become null. A payload of 4,1.0,2.0,3.0 gives
            // NumberOfStages 4 and Limit[1..3] = 1.0, 2.0, 3.0.
            for (int i = 1; i <= (strResultValues.Count() - 1); i++)
                theResult.Limit[i] = TryParseNullableDecimal(strResultValues[i]);
            return theResult;
        }

        /// <summary>
        /// Returns -1 without sending for a null object, a null count or a count outside 3–7.
        /// </summary>
        public int SJDG_nn(classStageLimits StageLimits)
        {
            if (StageLimits == null)
                return -1;

            if (StageLimits.NumberOfStages == null)
                return -1;
            if (StageLimits.NumberOfStages < 3)
                return -1;
            if (StageLimits.NumberOfStages > 7)
                return -1;

            List<String> Args = new List<string>();
            Args.Add("SJDG,1000,nn");
            Args.Add(StageLimits.NumberOfStages.ToString());

            // Exactly NumberOfStages - 1 limits are sent, from Limit[1] upward. For example, 3
            // stages with Limit[1] = 1.5 and Limit[2] = null send SJDG,1000,nn,3,1.5,0.
            for (int i = 1; i <= StageLimits.NumberOfStages - 1; i++)
            {
                Args.Add(TextFromNullableDecimal(StageLimits.Limit[i]));
            }

            string Command = string.Join(",", Args);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// An exact "0" reply gives null, as do a failed command and unparsable text; anything else
        /// is an invariant decimal.
        /// </summary>
        public decimal? GEXIO_AN_OUTR()
        {
            const string Command = "GEXIO,1000,AN_OUTR";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Null goes out as 0, and a zero that prints as "0" goes out as 0.0 so it is not read back
        /// as null.
        /// </summary>
        public int SEXIO_AN_OUTR(decimal? Reference)
        {
            decimal? NullableD = Reference;
            string strReference = "0";
            if (NullableD != null)
            {
                strReference = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strReference == "0")
                    strReference = "0.0";
            }
            else
                strReference = "0";

            string Command = "SEXIO,1000,AN_OUTR," + strReference;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Numbering starts at 1: x1 is option 1 and x10000 option 5, with Unknown as the local
        /// failure marker.
        /// </summary>
        public enum enumAnalogScale : int
        {
            x1 = 1,
            x10 = 2,
            x100 = 3,
            x1000 = 4,
            x10000 = 5,
            Unknown = -1,
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text. It reads one character, enough for
        /// options 1–5, and casts it.
        /// </summary>
        public enumAnalogScale GEXIO_AN_OUTS()
        {
            string Command = "GEXIO,1000,AN_OUTS";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumAnalogScale.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;

            return (enumAnalogScale)theResult;
        }

        /// <summary>
        /// Only the five named scales are sent; any other value, including Unknown, returns -1.
        /// </summary>
        public int SEXIO_AN_OUTS(enumAnalogScale EnumOption)
        {
            switch (EnumOption)
            {
                default:
                    return -1;
                case enumAnalogScale.x1:
                case enumAnalogScale.x10:
                case enumAnalogScale.x100:
                case enumAnalogScale.x1000:
                case enumAnalogScale.x10000:
                    break;
            }

            int EnumOptionInt = (int)EnumOption;
            string Command = string.Format("SEXIO,1000,AN_OUTS,{0}", EnumOptionInt);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Options 0–3 go on the wire; Unknown marks a failed read.
        /// </summary>
        public enum enumOutputCondition : int
        {
            None = 0,
            All = 1,
            NGonly = 2,
            OKonly = 3,
            Unknown = -1

        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text, otherwise one character cast to the enum.
        /// </summary>
        public enumOutputCondition GCOND_PRC()
        {
            string Command = "GCOND,1000,PRC";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumOutputCondition.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;

            return (enumOutputCondition)theResult;
        }

        /// <summary>
        /// Only None, All, NGonly and OKonly are sent; anything else returns -1.
        /// </summary>
        public int SCOND_PRC(enumOutputCondition EnumOption)
        {
            switch (EnumOption)
            {
                default:
                    return -1;
                case enumOutputCondition.None:
                case enumOutputCondition.All:
                case enumOutputCondition.NGonly:
                case enumOutputCondition.OKonly:
                    break;
            }

            int EnumOptionInt = (int)EnumOption;
            string Command = string.Format("SCOND,1000,PRC,{0}", EnumOptionInt);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;

        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text, otherwise the whole value as an
        /// integer.
        /// </summary>
        public int GCOND_PRT()
        {
            string Command = "GCOND,1000,PRT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = -1;

            return theResult;
        }

        /// <summary>
        /// Accepts 0 through 999; anything outside returns -1 without sending.
        /// </summary>
        public int SCOND_PRT(int IntervalTime)
        {
            int x = IntervalTime;
            if (x < 0 || x > 999)
                return -1;

            string Command = string.Format("SCOND,1000,PRT,{0}", x);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text, null when the device reports 0, and
        /// the count otherwise.
        /// </summary>
        public int? GAUT_N()
        {
            string Command = "GAUT,1000,N";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 I;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out I))
                I = -1;

            if (I == 0)
                return null;
            else
                return I;
        }

        /// <summary>
        /// Null becomes 0, and then only 0–999 passes; 1000 returns -1 without sending.
        /// </summary>
        public int SAUT_N(int? NumberOfMeasurement)
        {
            int x;
            if (NumberOfMeasurement == null)
                x = 0;
            else
                x = NumberOfMeasurement.Value;

            if (x < 0 || x > 999)
                return -1;
            string Command = string.Format("SAUT,1000,N,{0}", x);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same three outcomes as GAUT_N: -1 for failure, null for a reported 0, otherwise the
        /// value.
        /// </summary>
        public int? GAUT_D()
        {
            string Command = "GAUT,1000,D";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 I;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out I))
                I = -1;

            if (I == 0)
                return null;
            else
                return I;
        }

        /// <summary>
        /// Null becomes 0, and then only 0–9999 passes.
        /// </summary>
        public int SAUT_D(int? DeadTime)
        {
            int x;
            if (DeadTime == null)
                x = 0;
            else
                x = DeadTime.Value;

            if (x < 0 || x > 9999)
                return -1;
            string Command = string.Format("SAUT,1000,D,{0}", x);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Exact "0" gives null for unset; a failed command or unparsable text also gives null.
        /// </summary>
        public decimal? GAUT_H()
        {
            string Command = "GAUT,1000,H";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Null goes out as 0, and a zero that prints as "0" goes out as 0.0.
        /// </summary>
        public int SAUT_H(decimal? UpperLimit)
        {
            decimal? NullableD = UpperLimit;
            string strUpperLimit = "0";
            if (NullableD != null)
            {
                strUpperLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strUpperLimit == "0")
                    strUpperLimit = "0.0";
            }
            else
                strUpperLimit = "0";

            string Command = "SAUT,1000,H," + strUpperLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same null rules as GAUT_H, but for the key L.
        /// </summary>
        public decimal? GAUT_L()
        {
            string Command = "GAUT,1000,L";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Same encoding as SAUT_H, but for the key L.
        /// </summary>
        public int SAUT_L(decimal? LowerLimit)
        {
            decimal? NullableD = LowerLimit;
            string strLowerLimit = "0";
            if (NullableD != null)
            {
                strLowerLimit = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strLowerLimit == "0")
                    strLowerLimit = "0.0";
            }
            else
                strLowerLimit = "0";

            string Command = "SAUT,1000,L," + strLowerLimit;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Rejects lower &gt;= upper when both are set, then clears L and H and writes L and H in
        /// that order, returning the first non-zero code.
        /// </summary>
        public int SAUT_LandH(decimal? LowerLimit, decimal? UpperLimit)
        {
            int IntReturnCode;
            if (LowerLimit != null && UpperLimit != null)
                if (LowerLimit >= UpperLimit)
                    return -1;

            IntReturnCode = SAUT_L(null);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SAUT_H(null);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SAUT_L(LowerLimit);
            if (IntReturnCode != 0)
                return IntReturnCode;
            IntReturnCode = SAUT_H(UpperLimit);

            return IntReturnCode;
        }

        /// <summary>
        /// True only when the first character of the value is 1; failures read as false.
        /// </summary>
        public bool GSTAT_E()
        {
            const string Command = "GSTAT,1000,E";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return false;

            int theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return B;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int PSTAT_E(bool StatisticsEnabled)
        {
            bool B = StatisticsEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("PSTAT,1000,E,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// GSTAT_A fills this from a tagged reply; the two counts are ints and the five statistics
        /// are decimals.
        /// </summary>
        public class classStatisticsData
        {
            public int ParameterSetNo;
            public int NumberOfData;
            public decimal Average;
            public decimal Maximum;
            public decimal Minimum;
            public decimal Range;
            public decimal StdDev;
            /// <summary>
            /// One "Name:value" line per field, separated by CRLF.
            /// </summary>
            public override string ToString()
            {
                return string.Format("ParameterSetNo:{0}\r\nNumberOfData:{1}\r\nAverage:{2}\r\nMaximum:{3}\r\nMinimum:{4}\r\nRange:{5}\r\nStdDev:{6}",
                    ParameterSetNo, NumberOfData, Average, Maximum, Minimum, Range, StdDev);
            }
        }

        /// <summary>
        /// The payload must hold at least 14 fields, alternating tag and value, with P, N, A, X, N,
        /// R, S at the even positions. A payload of P,1,N,100,A,2.5,X,3.0,N,2.0,R,1.0,S,0.2 gives
        /// set 1 with 100 data, average 2.5, maximum 3.0, minimum 2.0, range 1.0 and std dev 0.2.
        /// </summary>
        public classStatisticsData GSTAT_A()
        {
            string Command = "GSTAT,1000,A";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strResultValues = Response.Substring(Command.Length + 1).Split(',');
            if (strResultValues.Count() < 14)
                return null;

            if (strResultValues[0] != "P")
                return null;
            if (strResultValues[2] != "N")
                return null;
            if (strResultValues[4] != "A")
                return null;
            if (strResultValues[6] != "X")
                return null;
            // The minimum's tag is N, the same letter as the data-count tag at index 2; only its
            // position tells the two apart.
            if (strResultValues[8] != "N")
                return null;
            if (strResultValues[10] != "R")
                return null;
            if (strResultValues[12] != "S")
                return null;

            // Values are parsed only after all seven tags match. Any value that fails to parse
            // returns null, so a partly filled object is never returned.
            classStatisticsData theResult = new classStatisticsData();
            if (!int.TryParse(strResultValues[1], out theResult.ParameterSetNo))
                return null;
            if (!int.TryParse(strResultValues[3], out theResult.NumberOfData))
                return null;
            if (!decimal.TryParse(strResultValues[5].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.Average))
                return null;
            if (!decimal.TryParse(strResultValues[7].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.Maximum))
                return null;
            if (!decimal.TryParse(strResultValues[9].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.Minimum))
                return null;
            if (!decimal.TryParse(strResultValues[11].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.Range))
                return null;
            if (!decimal.TryParse(strResultValues[13].Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out theResult.StdDev))
                return null;
            return theResult;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int PSTAT_C(bool BothParameterSetIsCleared)
        {
            bool B = BothParameterSetIsCleared;
            int I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("PSTAT,1000,C,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the label text unchanged, or null on failure.
        /// </summary>
        public string GCOND_P_NAME()
        {
            string Command = "GCOND,1000,P_NAME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// Returns the code from the reply, or -1 without sending when the label contains
        /// disallowed characters.
        /// </summary>
        public int SCOND_P_NAME(string PSLabel)
        {
            string Command;
            if (PSLabel == "")
                Command = "SCOND,1000,C_P_NAME";
            else
            {
                string NewPSLabel = PSLabel;
                // An empty string has already taken the C_P_NAME branch. A non-empty label must be
                // ASCII letters, digits or underscores only, so a space or comma returns -1, and a
                // null label makes Regex.IsMatch throw ArgumentNullException.
                if (!Regex.IsMatch(NewPSLabel, @"^[A-Za-z0-9_]*$"))
                    return -1;
                Command = "SCOND,1000,P_NAME," + NewPSLabel;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the controller label text, or null on failure.
        /// </summary>
        public string GCOND_S_NAME()
        {
            string Command = "GCOND,1000,S_NAME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends the C_S_NAME form. A non-empty label must match ^[A-Za-z0-9_]*$ or
        /// -1 is returned without sending.
        /// </summary>
        public int SCOND_S_NAME(string ControllerLabel)
        {
            string Command;
            if (ControllerLabel == "")
                Command = "SCOND,1000,C_S_NAME";
            else
            {
                string NewControllerLabel = ControllerLabel;
                if (!Regex.IsMatch(NewControllerLabel, @"^[A-Za-z0-9_]*$"))
                    return -1;
                Command = "SCOND,1000,S_NAME," + NewControllerLabel;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// True only when the whole value parses as 1; a failed command reads as false.
        /// </summary>
        public bool GIFBD_CONNECT()
        {
            string Command = "GIFBD,1000,CONNECT";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return false;

            Int32 theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = 0;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;

            return B;
        }

        /// <summary>
        /// Returns the name text unchanged, or null on failure.
        /// </summary>
        public string GIFBD_DV_NAME()
        {
            string Command = "GIFBD,1000,DV_NAME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// There is no check and no clearing form: the name is appended as given, so an empty name
        /// sends a trailing comma.
        /// </summary>
        public int SIFBD_DV_NAME(string DeviceName)
        {

            string NewDeviceName = DeviceName;
            string Command = "SIFBD,1000,DV_NAME," + NewDeviceName;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns null when the return code is not 0 or the value is not hexadecimal.
        /// </summary>
        public IPAddress GIFBD_IP()
        {
            string Command = "GIFBD,1000,IP";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            int iIP;
            // The address arrives as eight hex digits in the form SIFBD_IP writes, with the first
            // octet in the highest digits. Parsing into int keeps all 32 bits, so a top digit of 8
            // or above gives a negative int.
            if (!int.TryParse(Response.Substring(Command.Length + 1), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iIP))
                return null;

            // On a little-endian host HostToNetworkOrder reverses the bytes, so the first octet
            // ends up in the lowest byte. The cast through uint to long keeps that bit pattern
            // without sign extension, and IPAddress(long) reads its lowest byte as the first
            // octet.
            return new IPAddress((long)(uint)IPAddress.HostToNetworkOrder(iIP));
        }

        /// <summary>
        /// Returns -1 without sending for a null address, otherwise the code from the reply.
        /// </summary>
        public int SIFBD_IP(IPAddress NewIPAddress)
        {
            if (NewIPAddress == null)
                return -1;

            // GetAddressBytes yields bytes in network order, so BitConverter.ToString gives pairs
            // like AA-BB-CC-DD with the first octet first. Stripping the dashes leaves the eight
            // hex digits GIFBD_IP reads back; an IPv6 address would give 32 digits.
            string IPString = BitConverter.ToString(NewIPAddress.GetAddressBytes()).Replace("-", string.Empty);

            string Command = "SIFBD,1000,IP," + IPString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the stored text unchanged, or null on failure.
        /// </summary>
        public string GINSP_EEP_SENSOR_TIME()
        {
            string Command = "GINSP,1000,EEP_SENSOR_TIME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends the C_EEP_SENSOR_TIME form; any other value is appended unchecked.
        /// </summary>
        public int SINSP_EEP_SENSOR_TIME(string EepromTime)
        {
            string Command;
            if (EepromTime == "")
                Command = "SINSP,1000,C_EEP_SENSOR_TIME";
            else
            {
                string NewSerial = EepromTime;
                Command = "SINSP,1000,EEP_SENSOR_TIME," + NewSerial;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the sensor code text, or null on failure.
        /// </summary>
        public string GINSP_EEP_SENSOR_CODE()
        {
            string Command = "GINSP,1000,EEP_SENSOR_CODE";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends the clearing form C_EEP_SENSOR_CODE; otherwise the code is
        /// appended as given.
        /// </summary>
        public int SINSP_EEP_SENSOR_CODE(string SensorCode)
        {
            string Command;
            if (SensorCode == "")
                Command = "SINSP,1000,C_EEP_SENSOR_CODE";
            else
            {
                string NewSerial = SensorCode;
                Command = "SINSP,1000,EEP_SENSOR_CODE," + NewSerial;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the value text, or null on failure.
        /// </summary>
        public string GIFBD_CD_PT_NO()
        {
            string Command = "GIFBD,1000,CD_PT_NO";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// The text is appended with no check and no clearing form, whatever the parameter name
        /// suggests.
        /// </summary>
        public int SIFBD_CD_PT_NO(string SensorCode)
        {
            string NewSensorCode = SensorCode;
            string Command = "SIFBD,1000,CD_PT_NO," + NewSensorCode;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the serial text, or null on failure.
        /// </summary>
        public string GINSP_MSERIAL()
        {
            string Command = "GINSP,1000,MSERIAL";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends C_MSERIAL; otherwise the serial is appended unchecked.
        /// </summary>
        public int SINSP_MSERIAL(string MSerial)
        {
            string Command;
            if (MSerial == "")
                Command = "SINSP,1000,C_MSERIAL";
            else
            {
                string NewSerial = MSerial;
                Command = "SINSP,1000,MSERIAL," + NewSerial;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the serial number text, or null on failure.
        /// </summary>
        public string GINSP_EEP_SENSOR_SERIAL_NO()
        {
            string Command = "GINSP,1000,EEP_SENSOR_SERIAL_NO";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends the clearing form C_EEP_SENSOR_SERIAL_NO; otherwise the value is
        /// appended unchecked.
        /// </summary>
        public int SINSP_EEP_SENSOR_SERIAL_NO(string SerialNo)
        {
            string Command;
            if (SerialNo == "")
                Command = "SINSP,1000,C_EEP_SENSOR_SERIAL_NO";
            else
            {
                string NewSerial = SerialNo;
                Command = "SINSP,1000,EEP_SENSOR_SERIAL_NO," + NewSerial;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns eight question marks instead of null when the code is unparsable or not 0, so a
        /// null check won't detect a failure here.
        /// </summary>
        public string GIFBD_SER_NO()
        {
            string Command = "GIFBD,1000,SER_NO";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                return "????????";
            if (ReturnCode != 0)
                return "????????";

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// The serial is appended with no check and no clearing form.
        /// </summary>
        public int SIFBD_SER_NO(string SerialNo)
        {
            string NewSerialNo = SerialNo;
            string Command = "SIFBD,1000,SER_NO," + NewSerialNo;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Decodes the mask exactly as GIFBD_IP decodes an address: eight hex digits, byte-swapped
        /// on a little-endian host, then passed to IPAddress(long).
        /// </summary>
        public IPAddress GIFBD_NETMASK()
        {
            string Command = "GIFBD,1000,NETMASK";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            int iIP;
            if (!int.TryParse(Response.Substring(Command.Length + 1), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iIP))
                return null;

            return new IPAddress((long)(uint)IPAddress.HostToNetworkOrder(iIP));
        }

        /// <summary>
        /// Encodes the mask with the same dash-stripped BitConverter hex as SIFBD_IP; a null mask
        /// returns -1.
        /// </summary>
        public int SIFBD_NETMASK(IPAddress NewIPAddress)
        {
            if (NewIPAddress == null)
                return -1;

            string IPString = BitConverter.ToString(NewIPAddress.GetAddressBytes()).Replace("-", string.Empty);

            string Command = "SIFBD,1000,NETMASK," + IPString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Decodes the gateway the same way as GIFBD_IP; null on failure or non-hex text.
        /// </summary>
        public IPAddress GIFBD_GATEWAY()
        {
            string Command = "GIFBD,1000,GATEWAY";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            int iIP;
            if (!int.TryParse(Response.Substring(Command.Length + 1), System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out iIP))
                return null;

            return new IPAddress((long)(uint)IPAddress.HostToNetworkOrder(iIP));
        }

        /// <summary>
        /// Encodes the gateway like SIFBD_IP; a null address returns -1 without sending.
        /// </summary>
        public int SIFBD_GATEWAY(IPAddress NewIPAddress)
        {
            if (NewIPAddress == null)
                return -1;

            string IPString = BitConverter.ToString(NewIPAddress.GetAddressBytes()).Replace("-", string.Empty);

            string Command = "SIFBD,1000,GATEWAY," + IPString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the name text, or null on failure.
        /// </summary>
        public string GINSP_MNAME()
        {
            string Command = "GINSP,1000,MNAME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends C_MNAME; otherwise the text is appended unchecked.
        /// </summary>
        public int SINSP_MNAME(string MName)
        {
            string Command;
            if (MName == "")
                Command = "SINSP,1000,C_MNAME";
            else
            {
                string NewMName = MName;
                Command = "SINSP,1000,MNAME," + NewMName;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the value text, or null on failure.
        /// </summary>
        public string GINSP_MPARTS()
        {
            string Command = "GINSP,1000,MPARTS";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends C_MPARTS; otherwise the text is appended unchecked.
        /// </summary>
        public int SINSP_MPARTS(string MParts)
        {
            string Command;
            if (MParts == "")
                Command = "SINSP,1000,C_MPARTS";
            else
            {
                string NewMParts = MParts;
                Command = "SINSP,1000,MPARTS," + NewMParts;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the code text, or null on failure.
        /// </summary>
        public string GINSP_MCODE()
        {
            string Command = "GINSP,1000,MCODE";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends C_MCODE; otherwise the text is appended unchecked.
        /// </summary>
        public int SINSP_MCODE(string MCode)
        {
            string Command;
            if (MCode == "")
                Command = "SINSP,1000,C_MCODE";
            else
            {
                string NewMCode = MCode;
                Command = "SINSP,1000,MCODE," + NewMCode;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the sensor model text, or null on failure; SensorIsConnected treats a non-blank
        /// result as a connected sensor.
        /// </summary>
        public string GINSP_EEP_SENSOR_MODEL()
        {
            string Command = "GINSP,1000,EEP_SENSOR_MODEL";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// An empty string sends C_EEP_SENSOR_MODEL; otherwise the model text is appended
        /// unchecked.
        /// </summary>
        public int SINSP_EEP_SENSOR_MODEL(string SensorModel)
        {
            string Command;
            if (SensorModel == "")
                Command = "SINSP,1000,C_EEP_SENSOR_MODEL";
            else
            {
                string NewSensorModel = SensorModel;
                Command = "SINSP,1000,EEP_SENSOR_MODEL," + NewSensorModel;
            }
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the name text, or null on failure; GetMACAdresses splits this value on '-' to
        /// choose how many MAC addresses to return.
        /// </summary>
        public string GIFBD_PD_NAME()
        {
            string Command = "GIFBD,1000,PD_NAME";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            return Response.Substring(Command.Length + 1);
        }

        /// <summary>
        /// The name is appended with no check and no clearing form.
        /// </summary>
        public int SIFBD_PD_NAME(string DeviceName)
        {
            string NewDeviceName = DeviceName;
            string Command = "SIFBD,1000,PD_NAME," + NewDeviceName;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Options 0–3 are sent as their integer values; Unknown is never sent.
        /// </summary>
        public enum enumResetOption : int
        {
            System = 0,
            FPGAwithConfig = 1,
            FPGAwithoutConfig = 2,
            OnlyInterfaceBoard = 3,
            Unknown = -1
        }

        /// <summary>
        /// Sends the reset without waiting, then takes a separate path for each option to learn
        /// when the other side is usable again.
        /// </summary>
        public async Task<Int32> PSYS_RESET(enumResetOption ResetOption)
        {
            if ((int)ResetOption < 0 || (int)ResetOption > 3)
                return -1;
            int EnumOption = (int)ResetOption;
            string Command = string.Format("PSYS,1000,RESET,{0}", EnumOption);
            // Values outside 0–3 have already returned -1, so only a valid option is sent here.
            thePortBuffer.SendCommand(Command);

            Int32 ReturnCode;
            switch (ResetOption)
            {
                case enumResetOption.System:
                    await OpenPort();
                    ReturnCode = 0;
                    break;
                case enumResetOption.FPGAwithConfig:
                    await Task.Delay(17000);
                    ReturnCode = WaitResetResponse(Command);
                    break;
                case enumResetOption.FPGAwithoutConfig:
                    await Task.Delay(2000);
                    ReturnCode = WaitResetResponse(Command);
                    break;
                case enumResetOption.OnlyInterfaceBoard:
                    // For OnlyInterfaceBoard, port type 0 keeps the connection and polls for
                    // readiness, and any other port type reconnects. For the other options, System
                    // reconnects and reports 0 without reading a reply, and FPGAwithConfig and
                    // FPGAwithoutConfig sleep 17 s and 2 s before reading the reply to the reset
                    // command.
                    if ((int)thePortBuffer.thePort.PortType == 0)
                        ReturnCode = await WaitInterfaceBoardReady();
                    else
                        ReturnCode = await OpenPort();
                    break;
                default:
                    ReturnCode = -1;
                    break;
            }
            return ReturnCode;
        }

        /// <summary>
        /// Reads the reply to the given command text with the buffer's current timeout and turns
        /// its first character into the code, or -1 when that character is not a digit.
        /// </summary>
        private Int32 WaitResetResponse(string Command)
        {
            Int32 ReturnCode;
            if (!Int32.TryParse(thePortBuffer.WaitResponseTo(Command).Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Reconnects the same port object and reports 0 once Reconnect completes.
        /// </summary>
        private async Task<Int32> OpenPort()
        {
            await thePortBuffer.thePort.Reconnect();
            return 0;
        }

        /// <summary>
        /// Polls once a second with GIFBD,1000,VD_ID until a reply code of 0 comes back, which
        /// returns 0, or until more than 15 s have passed, which returns the last code seen.
        /// </summary>
        private async Task<Int32> WaitInterfaceBoardReady()
        {
            Stopwatch StopWatch = Stopwatch.StartNew();
            int ReturnCode;
            do
            {
                // The delay comes before each probe, so the first probe goes out about 1 s after
                // the reset, and with quick replies roughly fifteen probes fit in the window.
                await Task.Delay(1000);

                string Comando = "GIFBD,1000,VD_ID";
                if (!Int32.TryParse(thePortBuffer.SendCommandAndWaitResponse(Comando).Substring(0, 1), out ReturnCode))
                    ReturnCode = -1;

                if (ReturnCode == 0)
                    return 0;
            } while (StopWatch.ElapsedMilliseconds <= 15000);

            return ReturnCode;
        }


        /// <summary>
        /// Send half only, so it always returns 0; PSYS_INIEEP_WaitResponse reads the reply.
        /// </summary>
        public int PSYS_INIEEP_SendCommand()
        {
            string Command = string.Format("PSYS,1000,INIEEP");
            thePortBuffer.SendCommand(Command);
            return 0;
        }

        /// <summary>
        /// Although declared async it contains no await, so it blocks the caller for the whole wait
        /// and returns an already completed task. The timeout is raised to 60 s for this wait and
        /// then restored, and a null reply gives -1.
        /// </summary>
        public async Task<int> PSYS_INIEEP_WaitResponse()
        {
            double SavedTimeout_ms = thePortBuffer.Timeout_ms;
            thePortBuffer.Timeout_ms = 60 * 1000;
            string Command = string.Format("PSYS,1000,INIEEP");
            string Response = thePortBuffer.WaitResponseTo(Command);
            thePortBuffer.Timeout_ms = SavedTimeout_ms;

            if (Response == null)
                return -1;
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends INIEEP_R and then reconnects through W_FPGA_WithConfig without reading any reply,
        /// so the result is 0 whenever Reconnect completes.
        /// </summary>
        public async Task<int> PSYS_INIEEP_R()
        {
            string Command = string.Format("PSYS,1000,INIEEP_R");
            thePortBuffer.SendCommand(Command);
            return await W_FPGA_WithConfig();
        }

        /// <summary>
        /// Reconnects the port and reports 0, the same steps as OpenPort.
        /// </summary>
        private async Task<int> W_FPGA_WithConfig()
        {
            await thePortBuffer.thePort.Reconnect();
            return 0;
        }

        /// <summary>
        /// Sends the same command text as PSYS_INIEEP_SendCommand but returns nothing;
        /// PSYS_INIEEP_Async uses this one.
        /// </summary>
        public void PSYS_INIEEP_SenndCommand()
        {
            string Command = "PSYS,1000,INIEEP";
            thePortBuffer.SendCommand(Command);

        }
   
        /// <summary>
        /// Sends INIEEP and then awaits its reply under a 30 s timeout through
        /// PSYS_INIEEP_ReceiveResponse_Async.
        /// </summary>
        public async Task<Int32> PSYS_INIEEP_Async()
        {
            PSYS_INIEEP_SenndCommand();
            return await PSYS_INIEEP_ReceiveResponse_Async();
        }

        /// <summary>
        /// Raises the timeout to 30 s, shorter than the 60 s the blocking PSYS_INIEEP_WaitResponse
        /// uses, and restores the saved value after the await.
        /// </summary>
        public async Task<Int32> PSYS_INIEEP_ReceiveResponse_Async()
        {
            string Command = "PSYS,1000,INIEEP";
            double SavedTimeout_ms = thePortBuffer.Timeout_ms;
            thePortBuffer.Timeout_ms = 30 * 1000;

            long TimeBeforeINIEEPCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;
            string Response = await thePortBuffer.WaitResponseTo_Async(Command);
            long TimeAfterINIEEPCommand = GlobalStopWatch.Instance.ElapsedMilliseconds;
            thePortBuffer.Timeout_ms = SavedTimeout_ms;

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the ERROR_LOG operation and returns only the code from the reply.
        /// </summary>
        public int PSYS_ERROR_LOG()
        {
            string Command = "PSYS,1000,ERROR_LOG";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Every comma-separated field must parse as an integer, so a payload of 3,17,0 gives {3,
        /// 17, 0}. One bad field, or an empty payload that splits into a single empty field, makes
        /// the whole result null.
        /// </summary>
        public int[] GSYS_ERROR_LOG()
        {
            string Command = "GSYS,1000,ERROR_LOG";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strReturns = Response.Substring(Command.Length + 1).Split(',');
            int NN = strReturns.Count();
            int[] theResult = new int[NN];

            for (int i = 0; i <= NN - 1; i++)
            {
                if (!int.TryParse(strReturns[i], out theResult[i]))
                    return null;
            }
            return theResult;
        }

        /// <summary>
        /// Numbering starts at 1; values 1 and 2 are sent, and Unknown marks a failed read.
        /// </summary>
        public enum enumCalibrationRange : int
        {
            CurrentParametersetPair = 1,
            AllParametersetPair = 2,
            Unknown = -1
        }

        /// <summary>
        /// Returns Unknown on failure or unparsable text, otherwise one character cast to the enum.
        /// </summary>
        public enumCalibrationRange GCAL_R()
        {
            string Command = "GCAL,1000,R";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumCalibrationRange.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;

            return (enumCalibrationRange)theResult;
        }

        /// <summary>
        /// Only the two named ranges are sent; any other value returns -1.
        /// </summary>
        public int SCAL_R(enumCalibrationRange CalibrationRange)
        {
            switch (CalibrationRange)
            {
                default:
                    return -1;
                case enumCalibrationRange.CurrentParametersetPair:
                case enumCalibrationRange.AllParametersetPair:
                    break;
            }

            int EnumOption = (int)CalibrationRange;
            string Command = string.Format("SCAL,1000,R,{0}", EnumOption);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the C calibration operation and returns only the code from the reply.
        /// </summary>
        public int PCAL_C()
        {
            string Command = "PCAL,1000,C";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Exact "0" gives null, as do a failed command and unparsable text; anything else is an
        /// invariant decimal.
        /// </summary>
        public decimal? GCAL_H()
        {
            string Command = "GCAL,1000,H";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Null goes out as 0, and a zero that prints as "0" goes out as 0.0, the same encoding as
        /// the other nullable setters.
        /// </summary>
        public int PCAL_H(decimal? CalValue)
        {
            decimal? NullableD = CalValue;
            string strCalValue = "0";
            if (NullableD != null)
            {
                strCalValue = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strCalValue == "0")
                    strCalValue = "0.0";
            }
            else
                strCalValue = "0";

            string Command = "PCAL,1000,H," + strCalValue;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Same null rules as GCAL_H, but for the key L.
        /// </summary>
        public decimal? GCAL_L()
        {
            string Command = "GCAL,1000,L";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strResultValue = Response.Substring(Command.Length + 1);
            decimal? theResult;
            if (strResultValue == "0")
                theResult = null;
            else
            {
                decimal d;
                if (!decimal.TryParse(strResultValue.Replace(',', '.'), System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                    return null;
                theResult = d;
            }
            return theResult;
        }

        /// <summary>
        /// Same encoding as PCAL_H, but for the key L.
        /// </summary>
        public int PCAL_L(decimal? CalValue)
        {
            decimal? NullableD = CalValue;
            string strCalValue = "0";
            if (NullableD != null)
            {
                strCalValue = Convert.ToString(NullableD, CultureInfo.InvariantCulture);
                if (strCalValue == "0")
                    strCalValue = "0.0";
            }
            else
                strCalValue = "0";

            string Command = "PCAL,1000,L," + strCalValue;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the P operation and returns only the code from the reply.
        /// </summary>
        public int PLIGHT_P()
        {
            string Command = "PLIGHT,1000,P";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns false for a failed command, null for value text that doesn't parse, and
        /// otherwise true only for 1.
        /// </summary>
        public bool? GLIGHT_E()
        {
            string Command = "GLIGHT,1000,E";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return false;

            int theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                return null;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;
            return (bool?)B;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int SLIGHT_E(bool LightAmountMemoryEnabled)
        {
            bool B = LightAmountMemoryEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;

            string Command = string.Format("SLIGHT,1000,E,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text, otherwise the whole value as a plain
        /// integer with no enum mapping.
        /// </summary>
        public int GCOND_OPT_POS()
        {
            string Command = "GCOND,1000,OPT_POS";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;

            if (ReturnCode != 0)
                return -1;

            string strEnumOption = Response.Substring(Command.Length + 1);

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = -1;

            return theResult;
        }

        /// <summary>
        /// Parses the whole value field and casts it; failure or unparsable text gives Unknown.
        /// </summary>
        public enumScanMode GCOND_SCAN_mode()
        {
            string Command = "GCOND,1000,SCAN_mode";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return enumScanMode.Unknown;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                theResult = -1;

            return (enumScanMode)theResult;
        }

        /// <summary>
        /// Only the four named scan modes are sent; Unknown and any other value return -1.
        /// </summary>
        public int SCOND_SCAN_mode(enumScanMode EnumOption)
        {
            switch (EnumOption)
            {
                default:
                    return -1;
                case enumScanMode.SimpleAverage_OriginalWaveform:
                case enumScanMode.SimpleAverage_DifferenciatedWaveform:
                case enumScanMode.MovingAverage_OriginalWaveform:
                case enumScanMode.MovingAverage_DifferenciatedWaveform:
                    break;
            }

            int EnumOptionInt = (int)EnumOption;
            string Command = string.Format("SCOND,1000,SCAN_mode,{0}", EnumOptionInt);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// The members combine bitwise, so Debug | Power has the value 5.
        /// </summary>
        [Flags]
        public enum enumLEDs : uint
        {
            None = 0,
            Debug = 1,
            Error = 2,
            Power = 4
        }

        /// <summary>
        /// Sends the combined flag bits as an unsigned decimal and the half cycle unchecked. Debug
        /// | Error with 250, for example, sends SDEBUG,1000,LED,3,250.
        /// </summary>
        public int SDEBUG_LED(enumLEDs LEDs, int HalfCycle_ms)
        {
            uint IntEnum = (uint)LEDs;
            string Command = string.Format("SDEBUG,1000,LED,{0},{1}", IntEnum, HalfCycle_ms);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns null for both a failed command and unparsable text, otherwise true only for 1.
        /// </summary>
        public bool? GCOND_FUNC_CK()
        {
            string Command = "GCOND,1000,FUNC_CK";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            int theResult = 0;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1), out theResult))
                return null;

            bool B = false;
            if (theResult == 1)
                B = true;
            else
                B = false;

            return (bool?)B;
        }

        /// <summary>
        /// Sends 1 for true and 0 for false, then returns the code from the reply.
        /// </summary>
        public int SCOND_FUNC_CK(bool CheckEnabled)
        {
            bool B = CheckEnabled;
            Int32 I = 0;
            if (B == true)
                I = 1;
            else
                I = 0;
            string Command = string.Format("SCOND,1000,FUNC_CK,{0}", I);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// CountOfEdge has 11 slots, but only indexes 1–10 are filled and dumped, so index 0 stays
        /// 0. GINSP_UPDN3 fills every field from hexadecimal text.
        /// </summary>
        public class classRGAS3Output
        {
            public UInt16 FirstField;
            public UInt16 NumberOfAveraging;
            public UInt32[] CountOfEdge = new UInt32[11];
            public UInt32 CountOfEdgeNminus1;
            public UInt32 CountOfEdgeN;
            public UInt32 NumberOfEdges;
            public UInt32 REF_WID_CNT;

            /// <summary>
            /// Shows each value both in hex and in decimal, for example 0x1F = 31.
            /// </summary>
            public string DumpText()
            {
                StringBuilder theSB = new StringBuilder();
                theSB.AppendLine(string.Format("FirstFiled = 0x{0:X} = {1}", FirstField, FirstField));
                theSB.AppendLine(string.Format("NumberOfAveraging = 0x{0:X} = {1}", NumberOfAveraging, NumberOfAveraging));
                for (int i = 1; i <= 10; i++)
                {
                    theSB.AppendLine(string.Format("CountOfEdge[{0}] = 0x{1:X} = {2}", i, CountOfEdge[i], CountOfEdge[i]));
                }
                theSB.AppendLine(string.Format("CountOfEdgeNminus1 = 0x{0:X} = {1}", CountOfEdgeNminus1, CountOfEdgeNminus1));
                theSB.AppendLine(string.Format("CountOfEdgeN = 0x{0:X} = {1}", CountOfEdgeN, CountOfEdgeN));
                theSB.AppendLine(string.Format("NumberOfEdges = 0x{0:X} = {1}", NumberOfEdges, NumberOfEdges));
                theSB.AppendLine(string.Format("REF_WID_CNT = 0x{0:X} = {1}", REF_WID_CNT, REF_WID_CNT));

                return theSB.ToString();
            }
        }

        /// <summary>
        /// CountOfEdge has 10 slots, of which indexes 1–9 are used. GetReferenceInterval reads
        /// Ref_Wid_Cnt together with NumberOfAveraging.
        /// </summary>
        public class classRGAS1Output
        {
            public UInt16 FirstField;
            public UInt16 NumberOfAveraging;
            public UInt32[] CountOfEdge = new UInt32[10];
            public UInt32 Ref_Wid_Cnt;

            public string DumpText()
            {
                StringBuilder theSB = new StringBuilder();
                theSB.AppendLine(string.Format("FirstFiled = 0x{0:X} = {1}", FirstField, FirstField));
                theSB.AppendLine(string.Format("NumberOfAveraging = 0x{0:X} = {1}", NumberOfAveraging, NumberOfAveraging));
                for (int i = 1; i <= 9; i++)
                {
                    theSB.AppendLine(string.Format("CountOfEdge[{0}] = 0x{1:X} = {2}", i, CountOfEdge[i], CountOfEdge[i]));
                }
                theSB.AppendLine(string.Format("Ref_Wid_Cnt = 0x{0:X} = {1}", Ref_Wid_Cnt, Ref_Wid_Cnt));

                return theSB.ToString();
            }
        }


        /// <summary>
        /// Needs at least 16 hex fields: [0] FirstField, [1] NumberOfAveraging, [2]–[11]
        /// CountOfEdge[1]–[10], then [12]–[15] for the last four. Any unparsable field returns
        /// null, and since HexNumber accepts no 0x prefix, 1F parses while 0x1F fails.
        /// </summary>
        public classRGAS3Output GINSP_UPDN3()
        {
            string Command = "GINSP,1000,UPDN3";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            if (Response == null)
                return null;

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strValues = Response.Substring(Command.Length + 1).Split(',');
            if (strValues.Count() < 16)
                return null;

            classRGAS3Output theResult = new classRGAS3Output();

            if (!UInt16.TryParse(strValues[0], NumberStyles.HexNumber, null, out theResult.FirstField))
                return null;
            if (!UInt16.TryParse(strValues[1], NumberStyles.HexNumber, null, out theResult.NumberOfAveraging))
                return null;
            // Adding 1 to i shifts the field index so field 2 lands in CountOfEdge[1] and field 11
            // in CountOfEdge[10].
            for (int i = 1; i <= 10; i++)
            {
                if (!UInt32.TryParse(strValues[i + 1], NumberStyles.HexNumber, null, out theResult.CountOfEdge[i]))
                    return null;
            }
            if (!UInt32.TryParse(strValues[12], NumberStyles.HexNumber, null, out theResult.CountOfEdgeNminus1))
                return null;
            if (!UInt32.TryParse(strValues[13], NumberStyles.HexNumber, null, out theResult.CountOfEdgeN))
                return null;
            if (!UInt32.TryParse(strValues[14], NumberStyles.HexNumber, null, out theResult.NumberOfEdges))
                return null;
            if (!UInt32.TryParse(strValues[15], NumberStyles.HexNumber, null, out theResult.REF_WID_CNT))
                return null;

            return theResult;

        }


        /// <summary>
        /// Needs at least 12 hex fields: [0] FirstField, [1] NumberOfAveraging, [2]–[10]
        /// CountOfEdge[1]–[9], [11] Ref_Wid_Cnt. Any unparsable field gives null.
        /// </summary>
        public classRGAS1Output GDEBUG_RGAS1()
        {
            string Command = "GDEBUG,1000,RGAS1";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string[] strValues = Response.Substring(Command.Length + 1).Split(',');
            if (strValues.Count() < 12)
                return null;

            classRGAS1Output theResult = new classRGAS1Output();

            if (!UInt16.TryParse(strValues[0], NumberStyles.HexNumber, null, out theResult.FirstField))
                return null;
            if (!UInt16.TryParse(strValues[1], NumberStyles.HexNumber, null, out theResult.NumberOfAveraging))
                return null;
            // As in GINSP_UPDN3, field i + 1 lands in CountOfEdge[i], so indexes 1–9 are filled.
            for (int i = 1; i <= 9; i++)
            {
                if (!UInt32.TryParse(strValues[i + 1], NumberStyles.HexNumber, null, out theResult.CountOfEdge[i]))
                    return null;
            }
            if (!UInt32.TryParse(strValues[11], NumberStyles.HexNumber, null, out theResult.Ref_Wid_Cnt))
                return null;


            return theResult;

        }

        /// <summary>
        /// The value is hex. UInt32.MaxValue marks both a failed command and unparsable text, so a
        /// stored FFFFFFFF can't be told apart from a failure.
        /// </summary>
        public UInt32 GINSP_EEP_SCAN_MCNT_L()
        {
            string Command;
            Command = "GINSP,1000,EEP_SCAN_MCNT_L";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Written as uppercase hex without padding, so 300 goes out as 12C.
        /// </summary>
        public int SINSP_EEP_SCAN_MCNT_L(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_SCAN_MCNT_L," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Same hex parse and UInt32.MaxValue failure marker as the _L getter.
        /// </summary>
        public UInt32 GINSP_EEP_SCAN_MCNT_H()
        {
            string Command;
            Command = "GINSP,1000,EEP_SCAN_MCNT_H";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Written as unpadded uppercase hex, like the _L setter.
        /// </summary>
        public int SINSP_EEP_SCAN_MCNT_H(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_SCAN_MCNT_H," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns the mean reference count per averaging pass: Ref_Wid_Cnt divided by
        /// NumberOfAveraging in double, so 5000 / 16 gives 312.5. A zero averaging count yields
        /// infinity, or NaN for 0/0, rather than an exception.
        /// </summary>
        public double GetReferenceInterval()
        {
            classRGAS1Output theRGAS1Output = GDEBUG_RGAS1();
            return (double)theRGAS1Output.Ref_Wid_Cnt / (double)theRGAS1Output.NumberOfAveraging;
        }

        /// <summary>
        /// Hex value; UInt32.MaxValue stands for failure or unparsable text.
        /// </summary>
        public UInt32 GINSP_EEP_SENSOR_RESOL_SENSOR_LASER_SPEED()
        {
            string Command;
            Command = "GINSP,1000,EEP_SENSOR_RESOL_SENSOR_LASER_SPEED";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Sends the value as unpadded uppercase hex and returns the code from the reply.
        /// </summary>
        public int SINSP_EEP_SENSOR_RESOL_SENSOR_LASER_SPEED(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_SENSOR_RESOL_SENSOR_LASER_SPEED," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Hex value; UInt32.MaxValue stands for failure or unparsable text.
        /// </summary>
        public UInt32 GINSP_EEP_SENSOR_RESOL_FPGA_CLK()
        {
            string Command;
            Command = "GINSP,1000,EEP_SENSOR_RESOL_FPGA_CLK";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Sends the value as unpadded uppercase hex.
        /// </summary>
        public int SINSP_EEP_SENSOR_RESOL_FPGA_CLK(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_SENSOR_RESOL_FPGA_CLK," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Hex value; UInt32.MaxValue stands for failure or unparsable text.
        /// </summary>
        public UInt32 GINSP_EEP_WORK_POS_START()
        {
            string Command;
            Command = "GINSP,1000,EEP_WORK_POS_START";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Sends the value as unpadded uppercase hex.
        /// </summary>
        public int SINSP_EEP_WORK_POS_START(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_WORK_POS_START," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Hex value; UInt32.MaxValue stands for failure or unparsable text.
        /// </summary>
        public UInt32 GINSP_EEP_WORK_POS_RESOL()
        {
            string Command;
            Command = "GINSP,1000,EEP_WORK_POS_RESOL";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return UInt32.MaxValue;

            string strHexNumber = Response.Substring(Command.Length + 1);

            UInt32 theResult = 0;
            if (!UInt32.TryParse(strHexNumber, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out theResult))
                theResult = UInt32.MaxValue;

            return theResult;
        }

        /// <summary>
        /// Sends the value as unpadded uppercase hex and returns the code from the reply.
        /// </summary>
        public int SINSP_EEP_WORK_POS_RESOL(UInt32 SerialNo)
        {
            UInt32 No = SerialNo;
            var HexString = No.ToString("X");

            var Command = "SINSP,1000,EEP_WORK_POS_RESOL," + HexString;
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Returns three MAC addresses as one comma-separated string, or null on any failure.
        /// </summary>
        public string GIFBD_MAC()
        {
            string Command = "GIFBD,1000,MAC";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);
            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            string strMacAddress = Response.Substring(Command.Length + 1);
            // Exactly 36 hex digits are required: three groups of 12 digits, six bytes each.
            if (strMacAddress.Length != 36)
                return null;

            long[] uNumbers = new long[3];

            // Each 12-digit group is parsed as one long, so its top two bytes are always zero.
            for (int i = 0; i <= 2; i++)
            {
                if (!long.TryParse(strMacAddress.Substring(i * 2 * 6, 2 * 6), NumberStyles.HexNumber, null, out uNumbers[i]))
                    return null;
            }

            string[] Results = new string[3];
            for (int i = 0; i <= 2; i++)
            {
                // On a little-endian host HostToNetworkOrder puts the six address bytes last, and
                // skipping the first two zero bytes leaves them in reading order. For example,
                // digits 0123456789AB become 01-23-45-67-89-AB.
                byte[] b = BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(uNumbers[i])).ToList().Skip(2).ToArray();
                Results[i] = BitConverter.ToString(b);
            }

            return string.Join(",", Results);
        }


        /// <summary>
        /// Returns null when either read fails or the parts don't split into three.
        /// </summary>
        public string GetMACAdresses()
        {
            string strMAC;
            strMAC = GIFBD_MAC();
            if (strMAC == null)
                return null;
            string[] strMacSub = strMAC.Split(',');
            if (strMacSub.Count() != 3)
                return null;


            string strPD_NAME;
            strPD_NAME = GIFBD_PD_NAME();
            if (strPD_NAME == null)
                return null;
            string[] strPD_NAMEsub = strPD_NAME.Split('-');
            if (strPD_NAMEsub.Count() != 3)
                return null;


            // A PD_NAME whose middle part is PN, such as X-PN-Y, returns all three addresses; any
            // other middle part returns only the first.
            if (strPD_NAMEsub[1] == "PN")
                return strMAC;
            else
                return strMacSub[0];

        }


        /// <summary>
        /// Sends the C operation and returns only the code from the reply.
        /// </summary>
        public int PSTS_C()
        {
            string Command;
            Command = "PSTS,1000,C";

            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Holds one entry per parameter set, as decoded by GSTS_B.
        /// </summary>
        public class class_GSTS_B_Response
        {
            public class_GSTS_B_Response_ParameterSet[] ParameterSets;

            /// <summary>
            /// Writes each set's dump under an index header; ParameterSets must already be filled.
            /// </summary>
            public string TextDump()
            {
                StringBuilder stb = new StringBuilder();
                for (int i = 0; i <= ParameterSets.Count() - 1; i++)
                {
                    stb.Append(string.Format("ParameterSets[{0}] =\r\n", i));
                    stb.Append(ParameterSets[i].TextDump());
                }
                return stb.ToString();
            }
        }

        /// <summary>
        /// The fields appear in the order they occur in each 19-byte record of the GSTS_B binary
        /// block.
        /// </summary>
        public class class_GSTS_B_Response_ParameterSet
        {
            public Int32 ParameterSetNumber;
            public float IdleValue;
            public enumLSMStatus StatusHistory;
            public enumLSMError ErrorStatusHistory;
            public Int32 NumberOfAveraging;

            public string TextDump()
            {
                StringBuilder stb = new StringBuilder();
                stb.Append(string.Format("ParameterSetNumber = {0}\r\n", ParameterSetNumber));
                stb.Append(string.Format("IdleValue = {0}\r\n", IdleValue));
                stb.Append(string.Format("StatusHistory = {0}\r\n", StatusHistory));
                stb.Append(string.Format("ErrorStatusHistory = {0}\r\n", ErrorStatusHistory));
                stb.Append(string.Format("NumberOfAveraging = {0}\r\n", NumberOfAveraging));
                return stb.ToString();
            }
        }

        /// <summary>
        /// Reads a text reply followed by a fixed-size binary block; returns null for a non-zero
        /// code or when the block can't be read.
        /// </summary>
        public class_GSTS_B_Response GSTS_B()
        {
            class_GSTS_B_Response theResult = new class_GSTS_B_Response();

            int NumberOfParameterSets;
            // A failed SUBMEAS read returns false, so the method then expects a single set.
            if (GCOND_SUBMEAS())
                NumberOfParameterSets = 2;
            else
                NumberOfParameterSets = 1;

            string Command = "GSTS,1000,B";
            thePortBuffer.SendCommand(Command);
            // The text reply is consumed first so WaitNBytes starts at the first byte of the
            // binary block.
            string Response = thePortBuffer.WaitResponseTo(Command);

            int ReturnCode;
            if (!int.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return null;

            // Each set takes 19 bytes and one more byte follows the last set, so one set reads 20
            // bytes and two sets read 39. That last byte is read but not decoded.
            int theByteLength;
            if (NumberOfParameterSets == 2)
                theByteLength = 39;
            else
                theByteLength = 20;

            // A null block gives null before any decoding.
            byte[] theReadBytes = thePortBuffer.WaitNBytes(theByteLength);
            if (theReadBytes == null)
                return null;

            int ByteReadPointer = 0;
            theResult.ParameterSets = new class_GSTS_B_Response_ParameterSet[NumberOfParameterSets];
            // BitConverter reads in host byte order: int32 set number, float32 idle value, uint32
            // status, uint32 error status, int16 averaging count, then one skipped byte, 19 bytes
            // in all.
            for (int i = 0; i <= NumberOfParameterSets - 1; i++)
            {
                class_GSTS_B_Response_ParameterSet theParameterSet = new class_GSTS_B_Response_ParameterSet();
                theParameterSet.ParameterSetNumber = BitConverter.ToInt32(theReadBytes, ByteReadPointer);
                ByteReadPointer += 4;
                theParameterSet.IdleValue = BitConverter.ToSingle(theReadBytes, ByteReadPointer);
                ByteReadPointer += 4;
                theParameterSet.StatusHistory = (enumLSMStatus)BitConverter.ToUInt32(theReadBytes, ByteReadPointer);
                ByteReadPointer += 4;
                theParameterSet.ErrorStatusHistory = (enumLSMError)BitConverter.ToUInt32(theReadBytes, ByteReadPointer);
                ByteReadPointer += 4;
                theParameterSet.NumberOfAveraging = (Int32)BitConverter.ToInt16(theReadBytes, ByteReadPointer);
                ByteReadPointer += 2;
                ByteReadPointer += 1; // Dummy data
                theResult.ParameterSets[i] = theParameterSet;
            }

            return theResult;
        }



        /// <summary>
        /// Sends the R operation and returns only the code from the reply.
        /// </summary>
        public int PMEAS_R()
        {
            string Command = "PMEAS,1000,R";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the CR operation and returns only the code from the reply.
        /// </summary>
        public int PMEAS_CR()
        {
            string Command = "PMEAS,1000,CR";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the STOP operation and returns only the code from the reply.
        /// </summary>
        public int PMEAS_STOP()
        {
            string Command = "PMEAS,1000,STOP";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Sends the CL operation and returns only the code from the reply.
        /// </summary>
        public int PMEAS_CL()
        {
            string Command = "PMEAS,1000,CL";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Returns -1 for a failed command or unparsable text, otherwise the first character of the
        /// value as a number.
        /// </summary>
        public int GRING_T()
        {
            const string Command = "GRING,1000,T";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            if (ReturnCode != 0)
                return -1;

            Int32 theResult;
            if (!Int32.TryParse(Response.Substring(Command.Length + 1, 1), out theResult))
                theResult = -1;

            return (int)theResult;
        }

        /// <summary>
        /// Only 0 and 1 are sent; anything else returns -1.
        /// </summary>
        public int SRING_T(int Switch)
        {
            if (Switch < 0 || 1 < Switch)
                return -1;

            string Command = string.Format("SRING,1000,T,{0}", Switch);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }


        /// <summary>
        /// Sends the C operation and returns only the code from the reply.
        /// </summary>
        public int PRING_C()
        {
            string Command = "PRING,1000,C";
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            Int32 ReturnCode;
            if (!Int32.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;
        }

        /// <summary>
        /// Runs the three steps in order: send, read the text code, then read the binary block. The
        /// stopwatch readings mark the end of each step, and the result is null only when the text
        /// code is not 0.
        /// </summary>
        public class_GRING_B_Response GRING_B()
        {
            Stopwatch sw = GlobalObjects.GSW;

            var StartTime = sw.Elapsed;
            GRING_B_SendCommand();
            var TimeAfterGRING_B_SendCommand = sw.Elapsed;
            int ReturnCode = GRING_B_ReceiveText();
            var TimeAfterGRING_B_ReceiveText = sw.Elapsed;

            if (ReturnCode != 0)
                return null;

            class_GRING_B_Response theResult = GRING_B_ReceiveBinary();
            var TimeAfterGRING_B_ReceiveBinary = sw.Elapsed;
            return theResult;
        }

        /// <summary>
        /// The trailing 20 is part of the fixed command text, and GRING_B_ReceiveText must use the
        /// identical string to match the reply.
        /// </summary>
        public void GRING_B_SendCommand()
        {
            const string Command = "GRING,1000,B,20";
            thePortBuffer.SendCommand(Command);
        }

        /// <summary>
        /// Blocks the calling thread for 5 ms, so a caller can place it between the send and
        /// receive steps.
        /// </summary>
        public void GRING_B_Wait()
        {
            Thread.Sleep(5);
        }

        /// <summary>
        /// Waits for the reply under the buffer's current timeout, without the raise PCOND_STR
        /// uses, and returns its first character as the code.
        /// </summary>
        public int GRING_B_ReceiveText()
        {
            const string Command = "GRING,1000,B,20";

            Int32 ReturnCode;
            if (!Int32.TryParse(thePortBuffer.WaitResponseTo(Command).Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            return ReturnCode;

        }

        /// <summary>
        /// Reads a 4-byte length in host byte order, then that many bytes plus one, and decodes one
        /// or two parameter sets from them.
        /// </summary>
        public class_GRING_B_Response GRING_B_ReceiveBinary()
        {
            class_GRING_B_Response theResult = new class_GRING_B_Response();

            byte[] NumberOfBytesBytes = thePortBuffer.WaitNBytes(4);
            theResult.NumberOfBytes = BitConverter.ToInt32(NumberOfBytesBytes, 0);
            // The extra byte beyond NumberOfBytes is part of the read but isn't decoded below.
            byte[] theReadBytes = thePortBuffer.WaitNBytes(theResult.NumberOfBytes + 1);

            const int OffsetToNumberOfResults = 16;
            const int SizeOfResult = 8;

            // Offset 16 lies past the first set's four 4-byte header fields, so this is the first
            // set's result count. It is then used to size both sets in the check below.
            int theNumberOfResults = BitConverter.ToInt32(theReadBytes, OffsetToNumberOfResults);
            const int ByteSizeOf1ParameterSet = 20;
            const int NBytesToTerminator = 2;

            // Two sets need (20 + 8·n)·2 + 2 bytes. With n = 3 that is (20 + 24)·2 + 2 = 90, so a
            // block shorter than 90 bytes is decoded as one set.
            int ByteSizeOf2PparameterSets = (ByteSizeOf1ParameterSet + SizeOfResult * theNumberOfResults) * 2 + NBytesToTerminator;

            if (theReadBytes.Length < ByteSizeOf2PparameterSets)
                theResult.NumberOfParameterSets = 1;
            else
                theResult.NumberOfParameterSets = 2;


            theResult.ParameterSets = new class_GRING_B_Response_ParameterSet[theResult.NumberOfParameterSets];

            int theByteReadPointter = 0;
            for (int j = 0; j <= theResult.NumberOfParameterSets - 1; j++)
            {
                class_GRING_B_Response_ParameterSet theParameterSet = new class_GRING_B_Response_ParameterSet();
                theParameterSet.ParameterSetNumber = BitConverter.ToInt32(theReadBytes, theByteReadPointter);
                theByteReadPointter += 4;
                theParameterSet.StatusHistory = (enumLSMStatus)BitConverter.ToUInt32(theReadBytes, theByteReadPointter);
                theByteReadPointter += 4;
                theParameterSet.ErrorStatusHistory = (enumLSMError)BitConverter.ToUInt32(theReadBytes, theByteReadPointter);
                theByteReadPointter += 4;
                theParameterSet.BufferEmptySize = BitConverter.ToInt32(theReadBytes, theByteReadPointter);
                theByteReadPointter += 4;
                theParameterSet.NumberOfResults = BitConverter.ToInt32(theReadBytes, theByteReadPointter);
                theByteReadPointter += 4;

                int N;
                // A negative count is treated as zero results, so the array size is never negative
                // and the pointer moves straight on to the next set's header.
                if (theParameterSet.NumberOfResults < 0)
                    N = 0;
                else
                    N = theParameterSet.NumberOfResults;

                theParameterSet.Results = new class_GRING_B_Response_Result[N];
                for (int i = 0; i <= N - 1; i++)
                {
                    // Each result takes 8 bytes: a float32 measured value, a uint16 judge and a
                    // uint16 data status.
                    class_GRING_B_Response_Result theResultSub = new class_GRING_B_Response_Result();
                    theResultSub.MeasuredValue = BitConverter.ToSingle(theReadBytes, theByteReadPointter);
                    theByteReadPointter += 4;
                    theResultSub.Judge = BitConverter.ToUInt16(theReadBytes, theByteReadPointter);
                    theByteReadPointter += 2;
                    theResultSub.DataStatus = BitConverter.ToUInt16(theReadBytes, theByteReadPointter);
                    theByteReadPointter += 2;
                    theParameterSet.Results[i] = theResultSub;
                } // for i

                theResult.ParameterSets[j] = theParameterSet;
            }  // for J

            return theResult;

        }

        /// <summary>
        /// Always returns an object; when the code is not 0 only ReturnCode is set. The function
        /// goes on the wire as its integer value.
        /// </summary>
        public class_GFUNC_Response GFUNC(enumFunctions Function)
        {
            class_GFUNC_Response theResult = new class_GFUNC_Response();

            string Command = string.Format("GFUNC,1000,{0}", (int)Function);
            string Response = thePortBuffer.SendCommandAndWaitResponse(Command);

            int ReturnCode;
            if (!int.TryParse(Response.Substring(0, 1), out ReturnCode))
                ReturnCode = -1;
            theResult.ReturnCode = ReturnCode;
            if (ReturnCode != 0)
                return theResult;

            string[] strvalues = Response.Substring(Command.Length + 1).Split(',');

            // The four fields are converted with Convert, so a missing or non-numeric field throws
            // instead of returning a partial result.
            theResult.FunctionFlags = (enumFunctionFlags)Convert.ToInt32(strvalues[0]);
            theResult.SegmentFlags = (enumSegmentFlags)Convert.ToUInt32(strvalues[1]);
            theResult.AveragingMinimum = Convert.ToInt32(strvalues[2]);
            theResult.AveragingMaximum = Convert.ToInt32(strvalues[3]);

            return theResult;

        }

        /// <summary>
        /// Treats the sensor as present when the EEP_SENSOR_MODEL read succeeds with a non-blank
        /// name.
        /// </summary>
        public bool SensorIsConnected()
        {
            // Any exception during the exchange, for example from a short or null reply reaching
            // Substring, is caught and reported as false.
            try
            {
                string ModelName = GINSP_EEP_SENSOR_MODEL();
                if (ModelName == null)
                    return false;
                if (ModelName.Trim().Length == 0)
                    return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }


    }
}
