/*
 * Records a server date and reads the current time derived from it.
 */
using System;
namespace PelviDor.Mobile.Plugins.Date.MvvmCross
{
    public interface IDateManager
    {
        DateTime GetCurrentDateTime(DateTime date);
        void SetCurrentDateTime(DateTime serverDate);
    }
}
