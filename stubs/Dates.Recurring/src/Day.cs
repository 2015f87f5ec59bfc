// Stand-in for the Dates.Recurring library (not served): the days of the week as flags.
using System;

namespace Dates.Recurring
{
    /// <summary>
    /// Days of the week, one bit each from Monday (1) to Sunday (64), so that several days combine
    /// with | into one value and travel in the cycle text as that value's integer.
    /// </summary>
    [Flags]
    public enum Day
    {
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64
    }
}
