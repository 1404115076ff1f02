/*
 * Holds one process-wide debug log and stopwatch. Open restarts the stopwatch, creates a log file
 * in the application's base directory named after the start time, writes an opening banner, then
 * turns the log off so writes are dropped until IsActive is set again. Close turns it back on for
 * the closing banner, then disposes it.
 */
using System;
using System.Diagnostics;

namespace DebugUtility
{
    using System.Extensions;
    using System.Diagnostics.Extensions;
    public static class GlobalObjects
    {
        public static TimeSpan TS_Memory;
        public static ClassDebugLog Log = null;
        public static Stopwatch GSW = new Stopwatch();

        public static void Open()
        {
            GSW = Stopwatch.StartNew();
            Log = new ClassDebugLog();

            DateTime t = DateTime.Now;
            string LogFilePath = AppDomain.CurrentDomain.BaseDirectory +
                String.Format("DebugLog_{0:yyMMdd_HHmmss}.txt", t);
            Log.Open(LogFilePath);
            Log.WriteLine(FormattableString.Invariant($"######## Open  {t:yyyy.MM.dd(ddd)HH:mm:ss} ########"));
            Log.IsActive = false;
        }

        public static void Close()
        {
            // Forcing the flag on makes the closing banner land even if logging was left off.
            Log.IsActive = true;
            DateTime t = DateTime.Now;
            Log.WriteLine(FormattableString.Invariant($"\r\n######## Close {t:yyyy.MM.dd(ddd)HH:mm:ss} ########"));
            Log.Dispose();
            Log = null;
            GSW = null;
        }
    }
}
