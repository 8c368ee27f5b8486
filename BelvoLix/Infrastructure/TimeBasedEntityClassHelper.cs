/*
 * Decides whether a schedule is active at a moment, and lists the day's enabled time windows. A
 * schedule is an enabled flag, a ScheduleDates flag set and two hour strings: comma-separated
 * "HH:mm-HH:mm" ranges, one '|' segment per weekday starting Monday. A time must pass the day and
 * holiday checks, fall outside every disabled range and inside an enabled range. GetDays turns an
 * eight-character 0/1 string into the flag set these methods take.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace BelvoLix.Infrastructure
{
	public sealed class TimeBasedEntityClassHelper
	{
		public static bool IsActiveNow(bool IsEnabled, string Hours, string DisabledHours, ScheduleDates Days)
		{
			return IsActiveOn(DateTime.Now, IsEnabled, Hours, DisabledHours, Days);
		}

		public static bool IsActiveOn(DateTime time, bool IsEnabled, string Hours, string DisabledHours, ScheduleDates Days)
		{
			DateTime date = time;
			if (!IsEnabled)
				return false;
			if (Days == ScheduleDates.None)
				return false;
			// A holiday shuts the schedule unless the Holidays flag is set, whatever the weekday
			// flags say.
			if (HolidayRepository.IsHolidayOnDate(time) && !Days.HasFlag(ScheduleDates.Holidays))
				return false;

			ScheduleDates enumDays = ScheduleDates.None;
			// Relies on ScheduleDates having members named like the DayOfWeek values, such as
			// Monday.
			System.Enum.TryParse<ScheduleDates>(date.DayOfWeek.ToString(), out enumDays);
			if (!Days.HasFlag(enumDays))
				return false;

			// A whole-string value of "00:00-23:59" disables the entire day before any parsing.
			if (!string.IsNullOrWhiteSpace(DisabledHours) && DisabledHours == "00:00-23:59")
				return false;

			if (string.IsNullOrWhiteSpace(Hours))
				return false;

			var ranges = new List<string>();
			var rangesDisabled = new List<string>();

			// Maps DayOfWeek (Sunday = 0) to a Monday-first index: Monday gives 0, Wednesday gives
			// 2 and Sunday gives 6.
			var dayindex = (int)date.DayOfWeek;
			if (dayindex == 0) dayindex = 7;
			dayindex--;

			var parts = Hours.Split('|');
			// With fewer segments than the index needs, segment 0 is used, so
			// "08:00-12:00,13:00-17:00" without any '|' applies on every day. Trimmed entries that
			// do not contain the time-range pattern are dropped.
			if (parts.Count() > 0)
				ranges = parts[(parts.Count() > dayindex) ? dayindex : 0].Split(',').Where(k => Regex.IsMatch(k.Trim(), @"[0-9]{1,2}:[0-9]{1,2}-[0-9]{1,2}:[0-9]{1,2}")).Select(k => k.Trim()).ToList();

			if (!string.IsNullOrWhiteSpace(DisabledHours))
			{
				var partsDisabled = DisabledHours.Split('|').ToList();
				if (partsDisabled.Count() > 0)
					rangesDisabled = partsDisabled[(partsDisabled.Count() > dayindex) ? dayindex : 0].Split(',').Where(k => Regex.IsMatch(k.Trim(), @"[0-9]{1,2}:[0-9]{1,2}-[0-9]{1,2}:[0-9]{1,2}")).Select(k => k.Trim()).ToList();
			}

			if (ranges.Count == 0)
				return false;
			// A day whose only ranges are "00:00-00:00" counts as closed.
			if (ranges.All(x => x == "00:00-00:00"))
				return false;
			if (rangesDisabled.Any(x => x == "00:00-23:59"))
				return false;

			foreach (var range in rangesDisabled)
			{
				// Hours and minutes are read at fixed positions 0-4 and 6-10; a "24:" start is
				// read as midnight, and hours above 23 or minutes above 59 are clamped.
				string fromTime = range.Substring(0, 5).Replace("24:", "00:");
				string toTime = range.Substring(6, 5);

				DateTime FromDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(fromTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(fromTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
				DateTime ToDate = new DateTime();
				// An end of "24:59" becomes midnight at the start of the next day, while "24:30"
				// becomes 00:30 on the next day.
				if (toTime.StartsWith("24:"))
				{
					ToDate = new DateTime(date.Year, date.Month, date.Day, 0, Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
					if (toTime.Substring(3, 2) == "59")
						ToDate = ToDate.AddDays(1).Date;
					else
						ToDate = ToDate.AddDays(1);
				}
				else
					ToDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(toTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);

				// Both ends are inclusive, and the disabled ranges are checked before the enabled
				// ones, so a disabled range always overrides an enabled range that overlaps it.
				if (DateTime.Compare(FromDate, date) <= 0 && DateTime.Compare(ToDate, date) >= 0)
					return false;
			}

			foreach (var range in ranges)
			{
				string fromTime = range.Substring(0, 5).Replace("24:", "00:");
				string toTime = range.Substring(6, 5);

				DateTime FromDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(fromTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(fromTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
				DateTime ToDate = new DateTime();
				if (toTime.StartsWith("24:"))
				{
					ToDate = new DateTime(date.Year, date.Month, date.Day, 0, Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
					if (toTime.Substring(3, 2) == "59")
						ToDate = ToDate.AddDays(1).Date;
					else
						ToDate = ToDate.AddDays(1);
				}
				else
					ToDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(toTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);

				// The first enabled range containing the time makes the schedule active.
				if (DateTime.Compare(FromDate, date) <= 0 && DateTime.Compare(ToDate, date) >= 0)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Characters 0-6 stand for Monday to Sunday and character 7 for holidays, so "10100001"
		/// gives Monday, Wednesday and Holidays. A string that is blank or not eight characters
		/// long gives None.
		/// </summary>
		public static ScheduleDates GetDays(string dayString)
		{
			ScheduleDates result = ScheduleDates.None;
			try
			{
				if (!string.IsNullOrWhiteSpace(dayString) && dayString.Length == 8)
				{
					// The shortcut patterns map to combined flags, and character 7 decides whether
					// Holidays is added.
					if (dayString == "11111111")
						result = ScheduleDates.Everyday;
					else if (dayString == "00000000")
						result = ScheduleDates.None;
					else if (dayString == "11111001" || dayString == "11111000")
						result = ScheduleDates.WeekDays | (dayString[7] == '1' ? ScheduleDates.Holidays : ScheduleDates.None);
					else if (dayString == "00000111" || dayString == "00000110")
						result = ScheduleDates.WeekEnds | (dayString[7] == '1' ? ScheduleDates.Holidays : ScheduleDates.None);
					else
					{
						if (dayString[0] == '1')
							result |= ScheduleDates.Monday;
						if (dayString[1] == '1')
							result |= ScheduleDates.Tuesday;
						if (dayString[2] == '1')
							result |= ScheduleDates.Wednesday;
						if (dayString[3] == '1')
							result |= ScheduleDates.Thursday;
						if (dayString[4] == '1')
							result |= ScheduleDates.Friday;
						if (dayString[5] == '1')
							result |= ScheduleDates.Saturday;
						if (dayString[6] == '1')
							result |= ScheduleDates.Sunday;
						if (dayString[7] == '1')
							result |= ScheduleDates.Holidays;
					}
				}
			}
			catch { }
			return result;
		}

		/// <summary>
		/// Applies the same day, holiday and whole-day-disabled gates as IsActiveOn, then returns
		/// each enabled range for that day as a start and end on the date of the given time. Any
		/// failed gate gives an empty list.
		/// </summary>
		public static List<Tuple<DateTime, DateTime>> GetEnabledTimes(DateTime time, bool IsEnabled, string Hours, string DisabledHours, ScheduleDates Days)
		{
			List<Tuple<DateTime, DateTime>> result = new List<Tuple<DateTime, DateTime>>();

			DateTime date = time;
			if (!IsEnabled)
				return result;

			if (Days == ScheduleDates.None)
				return result;

			if (HolidayRepository.IsHolidayOnDate(time) && !Days.HasFlag(ScheduleDates.Holidays))
				return result;

			ScheduleDates enumDays = ScheduleDates.None;
			System.Enum.TryParse<ScheduleDates>(date.DayOfWeek.ToString(), out enumDays);
			if (!Days.HasFlag(enumDays))
				return result;

			if (!string.IsNullOrWhiteSpace(DisabledHours) && DisabledHours == "00:00-23:59")
				return result;

			if (string.IsNullOrWhiteSpace(Hours))
				return result;

			var ranges = new List<string>();
			var rangesDisabled = new List<string>();

			var dayindex = (int)date.DayOfWeek;
			if (dayindex == 0) dayindex = 7;
			dayindex--;

			var parts = Hours.Split('|');
			if (parts.Count() > 0)
				ranges = parts[(parts.Count() > dayindex) ? dayindex : 0].Split(',').Where(k => Regex.IsMatch(k.Trim(), @"[0-9]{1,2}:[0-9]{1,2}-[0-9]{1,2}:[0-9]{1,2}")).Select(k => k.Trim()).ToList();

			if (!string.IsNullOrWhiteSpace(DisabledHours))
			{
				var partsDisabled = DisabledHours.Split('|').ToList();
				if (partsDisabled.Count() > 0)
					rangesDisabled = partsDisabled[(partsDisabled.Count() > dayindex) ? dayindex : 0].Split(',').Where(k => Regex.IsMatch(k.Trim(), @"[0-9]{1,2}:[0-9]{1,2}-[0-9]{1,2}:[0-9]{1,2}")).Select(k => k.Trim()).ToList();
			}

			if (ranges.Count == 0)
				return result;

			if (ranges.All(x => x == "00:00-00:00"))
				return result;

			if (rangesDisabled.Any(x => x == "00:00-23:59"))
				return result;

			// Disabled ranges are not subtracted here; they only matter through the whole-day
			// checks above.
			foreach (var range in ranges)
			{
				string fromTime = range.Substring(0, 5).Replace("24:", "00:");
				string toTime = range.Substring(6, 5);

				DateTime FromDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(fromTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(fromTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
				DateTime ToDate = new DateTime();
				if (toTime.StartsWith("24:"))
				{
					ToDate = new DateTime(date.Year, date.Month, date.Day, 0, Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);
					if (toTime.Substring(3, 2) == "59")
						ToDate = ToDate.AddDays(1).Date;
					else
						ToDate = ToDate.AddDays(1);
				}
				else
					ToDate = new DateTime(date.Year, date.Month, date.Day, Math.Min(23, Convert.ToInt32(toTime.Substring(0, 2))), Math.Min(59, Convert.ToInt32(toTime.Substring(3, 2))), 0, 0, DateTimeKind.Local);

				// Windows keep the order of the Hours string and are neither merged nor sorted.
				result.Add(new Tuple<DateTime, DateTime>(FromDate, ToDate));
			}
			return result;
		}
	}
}
