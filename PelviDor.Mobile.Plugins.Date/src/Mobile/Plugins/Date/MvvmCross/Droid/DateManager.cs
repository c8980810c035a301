/*
 * Tracks current time from a server-supplied date, advancing it by Android's elapsed-realtime
 * clock, so device clock changes don't affect it. Static state under one lock is shared by all
 * instances; before SetCurrentDateTime runs, GetCurrentDateTime returns its argument.
 */
using PelviDor.Mobile.Plugins.Date.MvvmCross;
using System;

namespace PelviDor.Mobile.Plugins.Date.MvvmCross.Droid
{
    public class DateManager : IDateManager
    {
        static long _elapsedTimeOnServerDateUpdate = 0;
        static DateTime _serverDate = DateTime.MinValue;
        readonly static object _lock = new object();

        public void SetCurrentDateTime(DateTime serverDate)
        {
            lock (_lock)
            {
                _elapsedTimeOnServerDateUpdate = Android.OS.SystemClock.ElapsedRealtime();
                _serverDate = serverDate;
            }
        }

        public DateTime GetCurrentDateTime(DateTime date)
        {
            lock (_lock)
            {
                if (_serverDate != DateTime.MinValue)
                {
                    // Example: a server date of 12:00:00 stored when the clock read 5000 ms, read
                    // again at 8500 ms, gives 12:00:03.5.
                    return _serverDate.AddMilliseconds(Android.OS.SystemClock.ElapsedRealtime() - _elapsedTimeOnServerDateUpdate);
                }
                else
                {
                    return date;
                }
            }
        }
    }
}
