/*
 * Converts a Stopwatch's raw tick count to whole microseconds.
 */
using System.Runtime.CompilerServices;

namespace System.Diagnostics.Extensions
{
    public static class StopwatchExtensions
    {
        public static long ElapsedMicroseconds(this Stopwatch self)
        {
            // Multiplying before dividing avoids truncating early; 3000 ticks at 10,000,000 Hz
            // gives 300.
            return self.ElapsedTicks * 1000000L / Stopwatch.Frequency;
        }
    }
}
