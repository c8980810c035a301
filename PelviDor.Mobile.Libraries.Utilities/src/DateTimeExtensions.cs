/*
 * Both extensions resolve IDateManager from the MvvmCross IoC container on each call and hand it
 * the date, to read or set the current time.
 */
using PelviDor.Mobile.Plugins.Date.MvvmCross;
using MvvmCross;
using System;

namespace PelviDor.Mobile.Libraries.Utilities
{
	public static class DateTimeExtensions
	{
		public static DateTime GetCurrentDateTime(this DateTime date)
		{
			return Mvx.IoCProvider.Resolve<IDateManager>().GetCurrentDateTime(date);
		}

		public static void SetCurrentDateTime(this DateTime serverDate)
		{
			Mvx.IoCProvider.Resolve<IDateManager>().SetCurrentDateTime(serverDate);
		}
	}
}
