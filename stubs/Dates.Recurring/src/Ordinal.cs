// Stand-in for the Dates.Recurring library (not served): which occurrence of a weekday in a month.
namespace Dates.Recurring
{
    /// <summary>
    /// The first to fourth occurrence of a weekday in its month, or its last one (the fourth or
    /// the fifth). The cycle text stores the integer; First is 0 so that the default of a new
    /// recurrence rule is a valid choice.
    /// </summary>
    public enum Ordinal
    {
        First = 0,
        Second = 1,
        Third = 2,
        Fourth = 3,
        Last = 4
    }
}
