/*
 * Recurrence rule kinds for repeating appointments, in daily, weekly, monthly and yearly variants.
 */
namespace Bravinex.Communicator.Common.SharedModel
{
    public enum RecurenceGeneratorType
    {
        DailyInterval,
        DailyWorkdays,
        Weekly,
        MonthlyInterval,
        MonthlyAtDay,
        YearlyAtDate,
        YearlyAtDay
    }
}
