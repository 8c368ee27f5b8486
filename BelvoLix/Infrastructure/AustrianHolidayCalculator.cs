/*
 * Works out the Austrian public holidays for a single year. Fixed-date holidays are built from the
 * year, and the movable ones are offsets from a Gregorian Easter Sunday computed in integer
 * arithmetic. GetInstance makes a new calculator on every call, and GetAllHolidays returns all 13
 * holidays sorted by Holiday's own comparison.
 */
using System;
using System.Collections.Generic;

namespace BelvoLix.Infrastructure
{
    public class AustrianHolidayCalculator
    {
        private readonly int year;

        private AustrianHolidayCalculator(int year)
        {
            this.year = year;
        }

        /// <summary>
        /// Each call returns a new instance, and nothing is cached between calls.
        /// </summary>
        public static AustrianHolidayCalculator GetInstance(int year)
        {
            return new AustrianHolidayCalculator(year);
        }

        // Gregorian Easter Sunday (Meeus/Jones/Butcher)
        private DateTime GetEasterSunday()
        {
            int a = year % 19, b = year / 100, c = year % 100, d = b / 4, e = b % 4;
            int f = (b + 8) / 25, g = (b - f + 1) / 3, h = (19 * a + b - d - g + 15) % 30;
            int i = c / 4, k = c % 4, l = (32 + 2 * e + 2 * i - h - k) % 7, m = (a + 11 * h + 22 * l) / 451;
            // For 2024: a=10, h=4, l=5, m=0, so h+l-7m+114 = 123. That gives month 123/31 = 3 and
            // day 123%31+1 = 31, which is 31 March.
            int month = (h + l - 7 * m + 114) / 31, day = (h + l - 7 * m + 114) % 31 + 1;
            return new DateTime(year, month, day);
        }

        public IEnumerable<Holiday> GetAllHolidays()
        {
            var easter = GetEasterSunday();
            // In this list, true goes with each fixed date and false with each Easter-based one.
            // The offsets from Easter Sunday are +1 for Easter Monday, +39 for Ascension, +50 for
            // Whit Monday and +60 for Corpus Christi.
            var list = new List<Holiday>
            {
                new Holiday(true, new DateTime(year, 1, 1), "Neujahr"),
                new Holiday(true, new DateTime(year, 1, 6), "Heilige Drei Könige"),
                new Holiday(false, easter.AddDays(1), "Ostermontag"),
                new Holiday(true, new DateTime(year, 5, 1), "Staatsfeiertag"),
                new Holiday(false, easter.AddDays(39), "Christi Himmelfahrt"),
                new Holiday(false, easter.AddDays(50), "Pfingstmontag"),
                new Holiday(false, easter.AddDays(60), "Fronleichnam"),
                new Holiday(true, new DateTime(year, 8, 15), "Mariä Himmelfahrt"),
                new Holiday(true, new DateTime(year, 10, 26), "Nationalfeiertag"),
                new Holiday(true, new DateTime(year, 11, 1), "Allerheiligen"),
                new Holiday(true, new DateTime(year, 12, 8), "Mariä Empfängnis"),
                new Holiday(true, new DateTime(year, 12, 25), "Christtag"),
                new Holiday(true, new DateTime(year, 12, 26), "Stefanitag")
            };
            // Sorting is required: when Easter falls on 22 March, Ascension lands on 30 April,
            // which is before the 1 May entry listed ahead of it.
            list.Sort();
            return list;
        }
    }
}
