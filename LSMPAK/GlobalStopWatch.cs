/*
 * A single Stopwatch, started when the type initializes, shared process-wide through Instance.
 */
using System.Diagnostics;

namespace LSMPAK
{
    class GlobalStopWatch
    {
        private static Stopwatch _Instance = Stopwatch.StartNew();
        public static Stopwatch Instance
        {
            get { return _Instance; }

        }
    }
}
