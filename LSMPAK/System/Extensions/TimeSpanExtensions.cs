/*
 * Gives a TimeSpan's length as fractional microseconds.
 */
namespace System.Extensions
{
    public static class TimeSpanExtensions
    {
        public static double TotalMicroseconds(this TimeSpan self)
        {
            // The divisor is 10 ticks per microsecond, so 25 ticks gives 2.5.
            return self.Ticks * 1.0 / (TimeSpan.TicksPerMillisecond / 1000.0);
        }
    }
}
