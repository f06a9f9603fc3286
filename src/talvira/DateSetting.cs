/*
 * Stores a DateTime and mirrors it into the inherited Text as D: plus a yyyyMMddHHmmss stamp
 * formatted with the invariant culture.
 */
using System;

namespace talvira
{
	[Serializable()]
	internal class DateSetting : talvira.TextString
	{
		private DateTime date;

		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				// Assigning an equal date skips the reformat, so Text keeps its last value.
				if (value != date)
				{
					date = value;
					Text = FormatDate(value);
				}
			}
		}

		public DateSetting() {
		}

		public DateSetting(DateTime value) : this() {
			Date = value;
		}

		private static string FormatDate(DateTime value) {
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "D:{0:yyyyMMddHHmmss}", value);
		}
	}
}
