using System;


namespace Velrovo.Platform.Toolbox
{
	/// <summary>
	/// Provides conversions based on <see cref="DateTime"/> type extensions.
	/// </summary>
	public static class DateTimeExtensions
	{
		/// <summary>
		/// Returns the whole day beginning at midnight (with the same month) of this DateTime object.
		/// </summary>
		public static DateTime Midnight(this DateTime t)
		{
			// The result has DateTimeKind Unspecified, whatever the Kind of the input.
			return new DateTime(t.Year, t.Month, t.Day, 0, 0, 0);
		}

		/// <summary>
		/// Returns the first day of the month (with the same year) of this DateTime object.
		/// </summary>
		public static DateTime FirstDayOfMonth(this DateTime t)
		{
			return new DateTime(t.Year, t.Month, 1, 0, 0, 0);
		}

		/// <summary>
		/// Returns the last day of the month (with the same year) of this DateTime object.
		/// </summary>
		public static DateTime LastDayOfMonth(this DateTime t)
		{
			var firstDayOfMonth = t.FirstDayOfMonth();
			firstDayOfMonth = firstDayOfMonth.AddMonths(1);
			// Time of day is midnight. For example, any moment in February 2024 gives Feb 29 at
			// 00:00.
			return firstDayOfMonth.AddDays(-1);
		}

		/// <summary>
		/// Returns the last Monday, at midnight (week start) of this DateTime object.
		/// </summary>
		///<remarks>Might return 'this' date if already Monday.</remarks>
		public static DateTime LastMonday(this DateTime t)
		{
			// DayOfWeek has Sunday as 0. It is mapped to 7 so that weeks start on Monday; Sunday
			// then goes back 6 days.
			var dow = Convert.ToInt32(t.DayOfWeek);
			if (dow == 0)
				dow = 7;
			return t.AddDays(-(dow - 1)).Midnight();
		}

		/// <summary>
		/// Returns the next Sunday, at midnight (week end) of this DateTime object.
		/// </summary>
		///<remarks>Might return 'this' date if already Sunday.</remarks>
		public static DateTime NextSunday(this DateTime t)
		{
			var dow = Convert.ToInt32(t.DayOfWeek);
			if (dow == 0)
				dow = 7;
			// Monday (1) moves ahead 6 days; Sunday (7) stays on the same day.
			return t.AddDays(7 - dow).Midnight();
		}

		/// <summary>
		/// Returns the first day of the year at first (midnight) moment of this DateTime object.
		/// </summary>
		public static DateTime FirstDayOfYear(this DateTime t)
		{
			return new DateTime(t.Year, 1, 1, 0, 0, 0);
		}

		/// <summary>
		/// Returns the last day of the year at midnight of this DateTime object.
		/// </summary>
		public static DateTime LastDayOfYear(this DateTime t)
		{
			var firstDayOfYear = t.FirstDayOfYear();
			firstDayOfYear = firstDayOfYear.AddYears(1);
			// One millisecond before next Jan 1 is Dec 31, which is then truncated to 00:00.
			return firstDayOfYear.AddMilliseconds(-1).Midnight();
		}
	}
}
