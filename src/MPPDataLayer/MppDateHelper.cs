/*
 * Turns a day count and a time in tenths of a minute into a DateTime, with -1 days meaning no
 * date.
 */
using System;

namespace MPPDataLayer
{
	public class MppDateHelper
	{
		private MppDateHelper()
		{
		}

		public static DateTime ToDateTime(long time, long days)
		{
			DateTime result;
			if (days == -1)
			{
				result = DateTime.MinValue;
			}
			else
			{
				result = new DateTime(1983, 12, 31);
				result = result.AddDays(days);
				// Integer division drops the remainder, so a time of 605 adds 60 minutes.
				result = result.AddMinutes(time / 10);
			}
			return result;
		}
	}
}
