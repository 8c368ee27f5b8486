/*
 * Bit flags for the days a schedule applies to: one bit per weekday plus Holidays, with the
 * combinations WeekDays (31), WeekEnds (96) and Everyday (255).
 */
using System;

namespace BelvoLix.Infrastructure
{
    [Flags]
    public enum ScheduleDates
    {
        None = 0,
        Monday = 1,
        Tuesday = 2,
        Wednesday = 4,
        Thursday = 8,
        Friday = 16,
        Saturday = 32,
        Sunday = 64,
        Holidays = 128,
        WeekDays = Monday | Tuesday | Wednesday | Thursday | Friday,
        WeekEnds = Saturday | Sunday,
        Everyday = WeekDays | WeekEnds | Holidays
    }
}
