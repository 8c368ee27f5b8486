/*
 * Holiday pairs a date with a name and a flag for whether it recurs on the same month and day each
 * year. HolidayRepository keeps a lazily built, lock-guarded list of the current year's holidays
 * from AustrianHolidayCalculator and answers whether a given date is one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelvoLix.Infrastructure
{
    public class Holiday : IComparable<Holiday>
    {
        public Holiday(bool isFix, DateTime datum, String name)
        {
            this.IsFix = isFix;
            this.HolidayDate = datum;
            this.Name = name;
        }

        public String Name { get; private set; }

        public DateTime HolidayDate { get; private set; }

        public Boolean IsFix { get; private set; }

        /// <summary>
        /// Orders by calendar date only, so time of day and name never affect sorting.
        /// </summary>
        public int CompareTo(Holiday other)
        {
            return (this.HolidayDate.Date).CompareTo(other.HolidayDate.Date);
        }
    }

    public sealed class HolidayRepository
    {
		static readonly object SyncObj = new object();

		public static bool IsHolidayOnDate(DateTime value)
		{
			var holidays = Holidays;
			// When the cached list has no entry in the asked year, a list for that year is built
			// for this call only; the cache itself is left unchanged.
			if (holidays.Any() && holidays.All(k => k.HolidayDate.Year != value.Year))
				holidays = AustrianHolidayCalculator.GetInstance(value.Year).GetAllHolidays().ToList();
			// Fixed holidays match on month and day in any year, while movable ones must fall on
			// the same date.
			return holidays.Any(k => ((k.IsFix == false && (k.HolidayDate.Date - value.Date).Days == 0) || (k.IsFix && k.HolidayDate.Month == value.Month && k.HolidayDate.Day == value.Day)));
		}

		static List<Holiday> _Holidays;
		public static List<Holiday> Holidays
		{
			get
			{
				// Double-checked locking: the second null test inside the lock stops two threads
				// from both filling the list.
				if (_Holidays == null)
				{
					lock (SyncObj)
					{
						if (_Holidays == null)
						{
							_Holidays = new List<Holiday>();
							_Holidays.AddRange(AustrianHolidayCalculator.GetInstance(DateTime.Now.Year).GetAllHolidays());
						}
					}
				}
				return _Holidays;
			}
			set
			{
				lock (SyncObj)
				{
					_Holidays = value;
				}
			}
		}
    }
}
