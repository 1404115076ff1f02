// A stand-in for the measuring controller, NOT the device. It keeps the controller's settings, its
// 20 parameter sets, a ring buffer of results and per-set statistics in memory, and answers each
// command line as ComLib (Commander, PortBuffer, TCPPort) reads it. Every reply comes from this
// state; the defaults are the ones the program's parsers accept.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace LsmDevice
{
    public sealed class Device : IDisposable
    {
        const int Sets = 20, RingCapacity = 4096, PeriodMs = 20;
        // The simulated work piece across the scan: gap 2.5 mm | work 10.0 mm | gap 2.5 mm.
        const double Gap = 2.5, Diameter = 10.0, Noise = 0.0005;
        const uint MEASURE = 0x1, PRESET_NOW = 0x100, OFFSET_NOW = 0x200, ERROR_RING_OVER = 0x200;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // Every key the program gets or sets: default, rule for its set command, per parameter set.
        // Rules: "a|b" one of; "i:lo:hi" integer; "d" decimal without exponent; "x:max" hex;
        // "ip" 8 hex digits; "s" text; "w" label [A-Za-z0-9_]*; "-" read only or set by its own command.
        static readonly (string Key, string Default, string Rule, bool PerSet)[] Table =
        {
            ("CF", "SIMCTRL,1.00,20240101,000000", "-", false),
            ("INSP.USBSERIAL", "", "s", false), ("INSP.MSERIAL", "", "s", false),
            ("INSP.MNAME", "SIMCTRL", "s", false), ("INSP.MCODE", "SC01", "s", false),
            ("INSP.MPARTS", "SP01", "s", false), ("INSP.EEP_SENSOR_MODEL", "SIMSENSOR30", "s", false),
            ("INSP.EEP_SENSOR_CODE", "SS01", "s", false), ("INSP.EEP_SENSOR_SERIAL_NO", "SENS0001", "s", false),
            ("INSP.EEP_SENSOR_TIME", "0", "s", false),
            ("INSP.EEP_SCAN_MCNT_L", "1F4", "x:FFFFFFFF", false), ("INSP.EEP_SCAN_MCNT_H", "7D0", "x:FFFFFFFF", false),
            ("INSP.EEP_WORK_POS_START", "2328", "x:FFFFFFFF", false), ("INSP.EEP_WORK_POS_RESOL", "32", "x:FFFFFFFF", false),
            ("INSP.EEP_SENSOR_RESOL_SENSOR_LASER_SPEED", "1388", "x:FFFFFFFF", false),
            ("INSP.EEP_SENSOR_RESOL_FPGA_CLK", "32", "x:FFFFFFFF", false),
            ("INSP.UPDN3", "0,1,BB8,1388,0,0,0,0,0,0,0,0,BB8,1388,2,2710", "-", false),
            ("COND.P", "0", "i:0:19", false), ("COND.SUBMEAS", "0", "0|1", false), ("COND.S_NAME", "", "w", false),
            ("COND.P_NAME", "", "w", true), ("COND.SMPN", "1", "i:0:999", true), ("COND.SMPA", "4", "i:1:4", true),
            ("COND.AVEN", "1", "1|2|4|8|16|32|64|128|256|512|1024|2048", true), ("COND.AVEA", "0", "0|1", true),
            ("COND.DATA_DOT_POINT", "4", "-", false), ("COND.DIRT", "0", "0|1", false), ("COND.PRC", "0", "i:0:3", false),
            ("COND.PRT", "0", "i:0:999", false), ("COND.IDLE_O", "0", "0|1", false), ("COND.OPT_POS", "200", "-", false),
            ("COND.SCAN_mode", "0", "i:0:3", false), ("COND.FUNC_CK", "0", "0|1", false),
            ("EDG.T", "0", "0|1|2|3|N|P|D|G", true), ("EDG.P", "2", "-", true),
            ("EDG.THL_E", "0", "0|1", false), ("EDG.THL", "1FFF", "x:3FFF", false), ("EDG.CAPFIN", "1", "-", false),
            ("AUT.T", "0", "0|P|D", false), ("AUT.C", "1", "1|16", false), ("AUT.N", "0", "i:0:999", true),
            ("AUT.D", "0", "i:0:9999", true), ("AUT.H", "0", "d", true), ("AUT.L", "0", "d", true),
            ("ABO.T", "0", "i:0:2", false), ("ABO.N", "0", "i:0:100", true), ("ABO.H", "0", "d", true), ("ABO.L", "0", "d", true),
            ("JDG.T", "0", "i:0:2", true), ("JDG.H", "0", "d", true), ("JDG.L", "0", "d", true), ("JDG.h", "0", "d", true),
            ("JDG.l", "0", "d", true), ("JDG.t", "0", "d", true), ("JDG.nn", "7,0,0,0,0,0,0", "-", true),
            ("EXIO.AN_OUTE", "0", "i:0:2", false), ("EXIO.AN_OUTC", "0", "0|1", false), ("EXIO.AN_OUTR", "0", "d", true),
            ("EXIO.AN_OUTS", "1", "i:1:5", true), ("EXIO.RUN_T", "2", "i:0:2", false), ("EXIO.ACK_T", "0", "0|1", false),
            ("EXIO.STB_T", "0", "i:0:8", false), ("EXIO.IN_FILTER", "5", "2|5|20", false),
            ("SYS.UNIT", "M", "M|I", false), ("SYS.CHG_UNIT", "0", "0|1", false), ("SYS.ERROR_LOG", "0", "-", false),
            ("PST.R", "0", "i:0:2", false), ("PST.D", "P", "-", true), ("PST.T", "0", "-", true), ("PST.V", "0", "-", true),
            ("OST.T", "0", "-", true), ("OST.V", "0", "d", true),
            ("CAL.H", "0", "-", true), ("CAL.L", "0", "-", true), ("CAL.R", "2", "1|2", false),
            ("LIGHT.E", "0", "0|1", false), ("RING.T", "0", "0|1", false), ("STAT.E", "0", "-", true),
            ("DEBUG.RNGTYPE", "0", "0|1", true), ("DEBUG.LED", "0,-2", "-", false),
            ("DEBUG.RGAS1", "0,1,BB8,1388,0,0,0,0,0,0,0,2710", "-", false),
            ("IFBD.CONNECT", "1", "-", false), ("IFBD.DV_NAME", "SIMDEV", "s", false), ("IFBD.IP", "", "ip", false),
            ("IFBD.NETMASK", "FF000000", "ip", false), ("IFBD.GATEWAY", "00000000", "ip", false),
            ("IFBD.SER_NO", "IF0001", "s", false), ("IFBD.CD_PT_NO", "IFC01", "s", false),
            ("IFBD.PD_NAME", "IF-EN-1", "s", false), ("IFBD.VD_ID", "1", "-", false),
            ("IFBD.MAC", "020000000001020000000002020000000003", "-", false),
            ("FUNC.n", "0,127,1,2048", "-", false),
        };
        // Lower / upper pairs the device keeps apart (the program clears both before it moves them).
        static readonly (string Lo, string Hi)[] Pairs = { ("JDG.L", "JDG.H"), ("JDG.l", "JDG.h"), ("ABO.L", "ABO.H"), ("AUT.L", "AUT.H") };

        sealed class Stat { public int N; public double Sum, SumSq, Min, Max; }
        readonly record struct Result(float Value, ushort Judge);

        readonly LsmDeviceOptions options;
        readonly Dictionary<string, (string Rule, bool PerSet)> schema = Table.ToDictionary(t => t.Key, t => (t.Rule, t.PerSet));
        readonly Queue<Result[]> ring = new Queue<Result[]>();
        readonly Random random = new Random();
        readonly Timer timer;
        readonly object gate = new object();
        Dictionary<string, string> global;
        Dictionary<string, string>[] sets;
        Stat[] stats;
        bool measuring;
        uint errors;

        /// <summary>Number of command lines handled so far.</summary>
        public int CommandCount { get; private set; }

        public Device(LsmDeviceOptions options)
        {
            this.options = options;
            Reset();
            timer = new Timer(_ => { lock (gate) { if (measuring) Push(); } }, null, PeriodMs, PeriodMs);
        }

        public void Dispose() => timer.Dispose();

        void Reset()
        {
            global = Table.Where(t => !t.PerSet).ToDictionary(t => t.Key, t => t.Default);
            sets = Enumerable.Range(0, Sets).Select(_ => Table.Where(t => t.PerSet).ToDictionary(t => t.Key, t => t.Default)).ToArray();
            global["INSP.USBSERIAL"] = global["INSP.MSERIAL"] = options.Serial;
            global["COND.S_NAME"] = options.Label;
            global["SYS.UNIT"] = options.Unit;
            global["SYS.CHG_UNIT"] = options.Unit == "I" ? "1" : "0";
            global["IFBD.IP"] = string.Concat(options.Address.GetAddressBytes().Select(b => b.ToString("X2")));
            stats = Enumerable.Range(0, Sets).Select(_ => new Stat()).ToArray();
            ring.Clear();
            measuring = false;
            errors = 0;
        }

        /// <summary>Answers one command line (without 0x1E and CR LF) with the complete reply.</summary>
        public byte[] Handle(string cmd)
        {
            lock (gate)
            {
                CommandCount++;
                string[] tok = cmd.Split(',');
                if (tok[0].Length < 2 || tok.Length < 2 || tok[1] != "1000")
                    return Reply(cmd, 1);
                string fam = tok[0].Substring(1), item = tok.Length > 2 ? tok[2] : "";
                string[] args = tok.Skip(3).ToArray();
                string key = item == "" ? fam : fam + "." + item;
                switch (tok[0][0])
                {
                    case 'G': return Get(cmd, fam, item, key, args);
                    case 'S': return Reply(cmd, Set(fam, item, key, args));
                    case 'P': return Reply(cmd, Perform(key, args));
                    default: return Reply(cmd, 1);
                }
            }
        }

        // '@' is the leading byte PortBuffer checks on TCP; the echo is the command from its 2nd character.
        static byte[] Reply(string cmd, int rc, string payload = null, byte[] binary = null)
        {
            string text = "@" + rc + cmd.Substring(1) + (payload != null || binary != null ? "," + payload : "");
            return Encoding.ASCII.GetBytes(text).Concat(binary ?? Array.Empty<byte>()).Concat(new byte[] { 13, 10 }).ToArray();
        }

        int P => int.Parse(global["COND.P"]);
        int[] MeasuredSets()
        {
            if (global["COND.SUBMEAS"] != "1") return new[] { P };
            int main = P % 10 <= 4 ? P : P - 5;
            return new[] { main, main + 5 };
        }
        Dictionary<string, string> Scope(string key, int set) => schema[key].PerSet ? sets[set < 0 ? P : set] : global;
        string Val(string key, int set = -1) => Scope(key, set)[key];
        int Store(string key, string value) { Scope(key, -1)[key] = value; return 0; }
        static double? Num(string s) => s == "0" ? null : double.Parse(s, Inv);

        static bool Valid(string rule, string v)
        {
            switch (rule)
            {
                case "s": return true;
                case "-": return false;
                case "w": return Regex.IsMatch(v, "^[A-Za-z0-9_]*$");
                case "d": return Regex.IsMatch(v, @"^-?\d+(\.\d+)?$");
                case "ip": return Regex.IsMatch(v, "^[0-9A-F]{8}$");
            }
            string[] r = rule.Split(':');
            if (r[0] == "x")
                return Regex.IsMatch(v, "^[0-9A-F]{1,8}$") && uint.Parse(v, NumberStyles.HexNumber) <= uint.Parse(r[1], NumberStyles.HexNumber);
            if (r[0] == "i")
                return Regex.IsMatch(v, @"^-?\d{1,6}$") && int.Parse(v) >= int.Parse(r[1]) && int.Parse(v) <= int.Parse(r[2]);
            return rule.Split('|').Contains(v);
        }

        byte[] Get(string cmd, string fam, string item, string key, string[] args)
        {
            if (key == "STS.B" && args.Length == 0) return StatusReply(cmd);
            if (key == "RING.B" && args.Length == 1 && Valid("i:1:9999", args[0])) return RingReply(cmd, int.Parse(args[0]));
            if (args.Length > 0) return Reply(cmd, 2);
            string v;
            if (key == "PST") v = Val("PST.D") + "," + Val("PST.T") + "," + Val("PST.V");
            else if (key == "OST.V") v = Val("OST.T") + "," + Val("OST.V");
            else if (key == "STAT.A") v = Statistics();
            else if (fam == "FUNC" && Regex.IsMatch(item, "^(-?([0-9]|1[01])|99)$")) v = Val("FUNC.n");
            else if (schema.ContainsKey(key) && fam != "FUNC") v = Val(key);
            else return Reply(cmd, 1);
            return Reply(cmd, 0, v);
        }

        int Set(string fam, string item, string key, string[] args)
        {
            string cleared = fam + "." + (item.StartsWith("C_") ? item.Substring(2) : "");
            if (args.Length == 0 && schema.TryGetValue(cleared, out var c) && (c.Rule == "s" || c.Rule == "w"))
                return Store(cleared, "");
            switch (key)
            {
                case "EDG.S":   // segment list, 1..7
                    return args.Length > 0 && args.All(a => Valid("i:1:7", a)) ? Store("EDG.P", string.Join(",", args)) : 2;
                case "EDG.E":   // start edge, end edge
                    return args.Length == 2 && args.All(a => Valid("i:1:99", a)) && int.Parse(args[0]) < int.Parse(args[1])
                        ? Store("EDG.P", string.Join(",", args)) : 2;
                case "PST.M":
                case "PST.P":   // direction and value
                    if (args.Length != 1 || !Valid("d", args[0])) return 2;
                    Store("PST.D", item);
                    return Store("PST.V", args[0]);
                case "JDG.nn":  // number of stages 3..7, then one limit fewer
                    return args.Length >= 3 && Valid("i:3:7", args[0]) && args.Length == int.Parse(args[0]) && args.Skip(1).All(a => Valid("d", a))
                        ? Store(key, string.Join(",", args)) : 2;
                case "DEBUG.LED":   // LED flags, half cycle in ms or -2 (off)
                    return args.Length == 2 && Valid("i:0:7", args[0]) && (args[1] == "-2" || Valid("i:1:10000", args[1]))
                        ? Store(key, args[0] + "," + args[1]) : 2;
            }
            if (!schema.TryGetValue(key, out var s)) return 1;
            string v = string.Join(",", args);
            if (args.Length == 0 || (args.Length > 1 && s.Rule != "s") || !Valid(s.Rule, v)) return 2;
            string old = Val(key);
            Store(key, v);
            if (!Pairs.Any(p => (p.Lo == key || p.Hi == key) && Num(Val(p.Lo)) >= Num(Val(p.Hi))))
                return 0;
            Store(key, old);
            return 2;
        }

        int Perform(string key, string[] args)
        {
            string a = args.Length == 1 ? args[0] : null;
            bool none = args.Length == 0;
            switch (key)
            {
                case "PST.T":
                case "OST.T":
                case "STAT.E": return a == "0" || a == "1" ? Store(key, a) : 2;
                case "CAL.H":
                case "CAL.L": return a != null && Valid("d", a) ? Store(key, a) : 2;
                case "CAL.C" when none: Store("CAL.H", "0"); return Store("CAL.L", "0");
                // The light amount is taken only with its memory off, as LSMModel turns it off first.
                case "LIGHT.P" when none: return global["LIGHT.E"] == "1" ? 2 : 0;
                case "STAT.C":
                    if (a != "0" && a != "1") return 2;
                    stats[P] = new Stat();
                    if (a == "1") stats[P % 10 <= 4 ? P + 5 : P - 5] = new Stat();
                    return 0;
                case "MEAS.R" when none: Push(); return 0;
                case "MEAS.CR" when none: measuring = true; return 0;
                case "MEAS.STOP" when none:
                case "MEAS.CL" when none: measuring = false; return 0;
                case "RING.C" when none: ring.Clear(); return 0;
                case "STS.C" when none: errors = 0; return 0;
                case "COND.STR" when none: return 0;
                case "SYS.RESET": return a != null && Valid("i:0:3", a) ? 0 : 2;
                case "SYS.INIEEP" when none:
                case "SYS.INIEEP_R" when none: Reset(); return 0;
                case "SYS.ERROR_LOG" when none: global["SYS.ERROR_LOG"] = "0"; return 0;
            }
            return 1;
        }

        // Base value from the set's edge/segment mode, with noise, unit and offset applied.
        float Measure(int set)
        {
            int[] p = Val("EDG.P", set).Split(',').Select(int.Parse).ToArray();
            double v = char.IsDigit(Val("EDG.T", set)[0])
                ? p.Sum(s => s == 2 ? Diameter : Gap)
                : Edge(p.Last()) - Edge(p.First());
            v += Noise * Math.Sqrt(-2 * Math.Log(1 - random.NextDouble())) * Math.Cos(2 * Math.PI * random.NextDouble());
            if (global["SYS.UNIT"] == "I") v /= 25.4;
            if (Val("OST.T", set) == "1") v += double.Parse(Val("OST.V", set), Inv);
            return (float)v;
        }
        static double Edge(int e) => e <= 1 ? Gap : Gap + Diameter;

        // Judge codes: 0 none, 1 -NG, 2 OK, 4 +NG; multi-limit: bit k-1 for range k.
        ushort Judge(int set, double v)
        {
            double? lo, hi;
            switch (Val("JDG.T", set))
            {
                case "1":
                    double?[] limits = Val("JDG.nn", set).Split(',').Skip(1).Select(Num).ToArray();
                    return limits.Any(x => x == null) ? (ushort)0 : (ushort)(1 << limits.Count(x => v >= x));
                case "2":
                    double? t = Num(Val("JDG.t", set));
                    lo = t + Num(Val("JDG.l", set));
                    hi = t + Num(Val("JDG.h", set));
                    break;
                default:
                    lo = Num(Val("JDG.L", set));
                    hi = Num(Val("JDG.H", set));
                    break;
            }
            if (lo == null && hi == null) return 0;
            return (ushort)(v < lo ? 1 : v > hi ? 4 : 2);
        }

        void Push()
        {
            if (ring.Count >= RingCapacity)
            {
                errors |= ERROR_RING_OVER;
                measuring = false;
                return;
            }
            ring.Enqueue(MeasuredSets().Select(set =>
            {
                float v = Measure(set);
                Stat s = stats[set];
                if (Val("STAT.E", set) == "1")
                {
                    s.Min = s.N == 0 ? v : Math.Min(s.Min, v);
                    s.Max = s.N == 0 ? v : Math.Max(s.Max, v);
                    s.N++;
                    s.Sum += v;
                    s.SumSq += (double)v * v;
                }
                return new Result(v, Judge(set, v));
            }).ToArray());
        }

        string Statistics()
        {
            Stat s = stats[P];
            double avg = s.N > 0 ? s.Sum / s.N : 0;
            double sd = s.N > 1 ? Math.Sqrt(Math.Max(0, (s.SumSq - s.Sum * avg) / (s.N - 1))) : 0;
            string F(double x) => x.ToString("0.000000", Inv);
            return $"P,{P},N,{s.N},A,{F(avg)},X,{F(s.Max)},N,{F(s.Min)},R,{F(s.Max - s.Min)},S,{F(sd)}";
        }

        uint Status(int set) => (measuring ? MEASURE : 0) | (Val("PST.T", set) == "1" ? PRESET_NOW : 0) | (Val("OST.T", set) == "1" ? OFFSET_NOW : 0);

        // GSTS,1000,B: per set 18 bytes, a 0x00 between two sets; CR LF ends it (Commander.GSTS_B).
        byte[] StatusReply(string cmd)
        {
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            int[] ids = MeasuredSets();
            for (int j = 0; j < ids.Length; j++)
            {
                if (j > 0) w.Write((byte)0);
                w.Write(ids[j]);
                w.Write(Measure(ids[j]));
                w.Write(Status(ids[j]));
                w.Write(errors);
                w.Write(short.Parse(Val("COND.AVEN", ids[j])));
            }
            return Reply(cmd, 0, null, data.ToArray());
        }

        // GRING,1000,B,k: int32 L, then per set a 20-byte head and n results, L = data + 1 (Commander.GRING_B_ReceiveBinary).
        byte[] RingReply(string cmd, int k)
        {
            Result[][] taken = Enumerable.Range(0, Math.Min(k, ring.Count)).Select(_ => ring.Dequeue()).ToArray();
            var data = new MemoryStream();
            var w = new BinaryWriter(data);
            int[] ids = MeasuredSets();
            for (int j = 0; j < ids.Length; j++)
            {
                w.Write(ids[j]);
                w.Write(Status(ids[j]));
                w.Write(errors);
                w.Write(RingCapacity - ring.Count);
                w.Write(taken.Length);
                foreach (Result[] r in taken)
                {
                    Result x = j < r.Length ? r[j] : default;
                    w.Write(x.Value);
                    w.Write(x.Judge);
                    w.Write((ushort)0);
                }
            }
            return Reply(cmd, 0, null, BitConverter.GetBytes((int)data.Length + 1).Concat(data.ToArray()).ToArray());
        }
    }
}
