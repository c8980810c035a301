/*
 * Same leading fields as the provider holder, but carries the service type as text and has no
 * merchandise, delivery date, reason or type ids.
 */
using System;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ExtraRouteServiceParameters
    {
        public string RouteCode { get; set; }

        public string RouteDescription { get; set; }

        public string Code { get; set; }

        public DateTime Time { get; set; }

        public string PlatformsSerialized { get; set; }

        public int StopType { get; set; }

        public string ServiceType { get; set; }
    }
}
