/*
 * String helpers for service lists: one turns a dd/MM/yyyy date into yyyyMMdd, so dates compare in
 * order as text; the other gives a time slot as HH:mm.
 */
using System;
using System.Globalization;

namespace PelviDor.Mobile.Business.Logic.Operation.Services.Lists
{
    public static class ServiceExpressionExtensions
    {
        public static string GetSearchCreatedOnValue(this string createdOn)
        {
            return DateTime.ParseExact(createdOn, "dd/MM/yyyy", CultureInfo.InvariantCulture).ToString("yyyyMMdd");
        }

        public static string GetTimeSlotTimeValue(this DateTime? timeSlot)
        {
            // A missing slot gives 00:00; a 14:30 slot gives 14:30 in 24-hour form.
            return timeSlot.HasValue ? timeSlot.Value.ToString("HH:mm") : "00:00";
        }
    }
}
