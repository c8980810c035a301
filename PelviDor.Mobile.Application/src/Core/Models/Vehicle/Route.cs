/*
 * Route is a bindable model of one scheduled vehicle route. Its setters raise a change
 * notification only when the new value differs, and its computed properties format the route for
 * display. RouteExtensionMethods builds a Route from a Schedule: it derives ManagementType from
 * the nullable Active flag, looks up type descriptions by id, and fills the previous-hour text
 * from localized templates. The date helpers place EnterDate as yesterday, today or tomorrow
 * against the current time, and the 1901 placeholder year counts as today. IsLate and
 * DatesIntervalFormatted read the clock on every get, and no setter here raises a notification for
 * them.
 */
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Core.Models;
using System;
using System.Diagnostics;
using System.Linq;
using static PelviDor.Mobile.Application.Core.Models.Vehicle.RouteExtensionMethods;

namespace PelviDor.Mobile.Application.Core.Models.Vehicle
{
	[DebuggerDisplay("Id = {Id}, RouteCode  = {RouteCode}")]
	public class Route : Model
	{
		private int _id;
		private RouteTypeEnum _managementType;
		/// <summary>
		/// Three states that drive ManagementType through GetManagementType: null gives Preload,
		/// false gives Sincrono, true gives Unknown.
		/// </summary>
		private bool? _active;
		private string _routeCode;
		private string _previousLicensePlate;
		private string _routeDescription;
		private string _vehicleTypeDescription;
		private int _vehicleTypeId;
		private string _serviceTypeDescription;
		private int _serviceTypeId;
		/// <summary>
		/// Holds only a time of day as text ("HH:mm" when built by GetRouteFromSchedule). The full
		/// date is kept separately in _enterDate.
		/// </summary>
		private string _predictedEnterDate;
		private string _predictedExitTime;
		private bool _isUnread;
		private bool _isSelected;
        /// <summary>
        /// Full date and time used for the yesterday/today/tomorrow checks, including the
        /// 1901-01-01 placeholder case.
        /// </summary>
        private DateTime _enterDate;
        private string _lastRibbonCode;
        private string _previousRealHourInfo;
        private bool _vehicleDescriptionAndServiceTypeVisible;
        private bool _previousRealHourVisible;
        private string _userName;

        /// <summary>
        /// Like the other full properties in this class, the setter compares before assigning.
        /// Setting the current value again raises no PropertyChanged event.
        /// </summary>
        public int Id
		{
			get { return _id; }
			set
			{
				if (_id != value)
				{
					_id = value;

					RaisePropertyChanged(nameof(Id));
				}
			}
		}

        public RouteTypeEnum ManagementType
		{
			get { return _managementType; }
			set
			{
				if (_managementType != value)
				{
					_managementType = value;

					RaisePropertyChanged(nameof(ManagementType));
				}
			}
		}

        public bool? Active
		{
			get { return _active; }
			set
			{
				if (_active != value)
				{
					_active = value;

					RaisePropertyChanged(nameof(Active));
				}
			}
		}

        public string RouteCode
		{
			get { return _routeCode; }
			set
			{
				if (_routeCode != value)
				{
					_routeCode = value;

					RaisePropertyChanged(nameof(RouteCode));
				}
			}
		}

		public string PreviousLicensePlate
		{
			get { return _previousLicensePlate; }
			set
			{
				if (_previousLicensePlate != value)
				{
					_previousLicensePlate = string.IsNullOrEmpty(value) ? value : $"{value}";
					RaisePropertyChanged(nameof(PreviousLicensePlate));
				}
			}
		}

		/// <summary>
		/// Falls back to RouteCode alone when the plate is null or empty. For example, RouteCode
		/// "R12" with plate "P1" gives "R12 P1", and with no plate gives "R12".
		/// </summary>
		public string RouteCodeAndLicensePlate => string.IsNullOrEmpty(PreviousLicensePlate) ? RouteCode : $"{RouteCode} {PreviousLicensePlate}";

        public string RouteDescription
		{
			get { return _routeDescription; }
			set
			{
				if (_routeDescription != value)
				{
					_routeDescription = value;

					RaisePropertyChanged(nameof(RouteDescription));
				}
			}
		}

        public string VehicleTypeDescription
		{
			get { return _vehicleTypeDescription; }
			set
			{
				if (_vehicleTypeDescription != value)
				{
					_vehicleTypeDescription = value;

					RaisePropertyChanged(nameof(VehicleTypeDescription));
				}
			}
		}

        public int VehicleTypeId
		{
			get { return _vehicleTypeId; }
			set
			{
				if (_vehicleTypeId != value)
				{
					_vehicleTypeId = value;

					RaisePropertyChanged(nameof(VehicleTypeId));
				}
			}
		}

        public string ServiceTypeDescription
		{
			get { return _serviceTypeDescription; }
			set
			{
				if (_serviceTypeDescription != value)
				{
					_serviceTypeDescription = value;

					RaisePropertyChanged(nameof(ServiceTypeDescription));
				}
			}
		}

        public int ServiceTypeId
		{
			get { return _serviceTypeId; }
			set
			{
				if (_serviceTypeId != value)
				{
					_serviceTypeId = value;

					RaisePropertyChanged(nameof(ServiceTypeId));
				}
			}
		}

		/// <summary>
		/// Always joins the two descriptions with a space, so a missing description still leaves
		/// the separator. For example, null and "Express" give " Express".
		/// </summary>
		public string VehicleDEscriptionAndServiceType => $"{VehicleTypeDescription} {ServiceTypeDescription}";

        public string PredictedEnterDate
		{
			get { return _predictedEnterDate; }
			set
			{
				if (_predictedEnterDate != value)
				{
					_predictedEnterDate = value;

					RaisePropertyChanged(nameof(PredictedEnterDate));
				}
			}
		}

        public string PredictedExitTime
		{
			get { return _predictedExitTime; }
			set
			{
				if (_predictedExitTime != value)
				{
					_predictedExitTime = value;

					RaisePropertyChanged(nameof(PredictedExitTime));
				}
			}
		}

        /// <summary>
        /// Recomputed on every read from the current clock through GetIsLateValue, so the value can
        /// change without any setter being called.
        /// </summary>
        public bool IsLate => this.GetIsLateValue();

        /// <summary>
        /// Preload routes show the predicted enter time. Every other management type, including
        /// Sincrono and Unknown, shows the predicted exit time.
        /// </summary>
        public string ExecutionDateFormatted => (ManagementType == RouteTypeEnum.Preload) ? PredictedEnterDate : PredictedExitTime;

        public bool IsUnread
		{
			get { return _isUnread; }
			set
			{
				if (_isUnread != value)
				{
					_isUnread = value;

					RaisePropertyChanged(nameof(IsUnread));
				}
			}
		}

        public bool IsSelected
		{
			get { return _isSelected; }
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;

					RaisePropertyChanged(nameof(IsSelected));
				}
			}
		}

        public DateTime EnterDate
		{
			get { return _enterDate; }
			set
			{
				if (_enterDate != value)
				{
					_enterDate = value;

					RaisePropertyChanged(nameof(EnterDate));
				}
			}
		}

        /// <summary>
        /// The day label is chosen in the order yesterday, today, tomorrow. An EnterDate in year
        /// 1901 gets the today label through IsToday. A date outside these three days leaves the
        /// label empty, so the result starts with a space: " 08:30-10:00" instead of "&lt;today
        /// label&gt; 08:30-10:00".
        /// </summary>
        public string DatesIntervalFormatted
        {
            get
            {
                var currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

                string dateFormatted = "";
                if (this.IsYesterday(currentDate))
                {
                    dateFormatted = TextSource.GetText("Label_Item_Group_Date_Yesterday");
                }
                else if (this.IsToday(currentDate))
                {
                    dateFormatted = TextSource.GetText("Label_Item_Group_Date_Today");
                }
                else if (this.IsTomorrow(currentDate))
                {
                    dateFormatted = TextSource.GetText("Label_Item_Group_Date_Tomorrow");
                }

                return string.Format("{0} {1}-{2}", dateFormatted, PredictedEnterDate, PredictedExitTime);
            }
        }

        public string LastRibbonCode
        {
            get { return _lastRibbonCode; }
            set
            {
                if (_lastRibbonCode != value)
                {
                    _lastRibbonCode = value;

                    RaisePropertyChanged(nameof(LastRibbonCode));
                }
            }
        }

        /// <summary>
        /// Auto property with no change notification. GetRouteFromSchedule fills it from the
        /// schedule's record id as text.
        /// </summary>
        public string RecordUid { get; set; }

        public string PreviousRealHourInfo
        {
            get { return _previousRealHourInfo; }
            set
            {
                if (_previousRealHourInfo != value)
                {
                    _previousRealHourInfo = value;

                    RaisePropertyChanged(nameof(PreviousRealHourInfo));
                }
            }
        }

        public bool VehicleDescriptionAndServiceTypeVisible
        {
            get { return _vehicleDescriptionAndServiceTypeVisible; }
            set
            {
                if (_vehicleDescriptionAndServiceTypeVisible != value)
                {
                    _vehicleDescriptionAndServiceTypeVisible = value;

                    RaisePropertyChanged(nameof(VehicleDescriptionAndServiceTypeVisible));
                }
            }
        }

        public bool PreviousRealHourVisible
        {
            get { return _previousRealHourVisible; }
            set
            {
                if (_previousRealHourVisible != value)
                {
                    _previousRealHourVisible = value;

                    RaisePropertyChanged(nameof(PreviousRealHourVisible));
                }
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (_userName != value)
                {
                    _userName = value;

                    RaisePropertyChanged(nameof(UserName));
                }
            }
        }
    }

    public static class RouteExtensionMethods
    {
        /// <summary>
        /// Placeholder date that marks an entry with no real day. IsToday compares only its Year
        /// against EnterDate, so changing this field affects IsToday, while GetEnterDate checks the
        /// literal 1901-01-01 and is not affected.
        /// </summary>
        public static DateTime DefaultTimeLimit = new DateTime(1901, 1, 1, 0, 0, 0);

        /// <summary>
        /// Compares calendar dates only. An EnterDate at 23:50 on the day before currentDate counts
        /// as yesterday whatever the hour. GetEnterDate is called without conversion, so the
        /// placeholder date is never yesterday.
        /// </summary>
        public static bool IsYesterday(this Route vehicle, DateTime currentDate)
        {
            var vehicleEnterDate = vehicle.GetEnterDate();

            return (vehicleEnterDate.Date == currentDate.Date.AddDays(-1));
        }

        public static bool IsToday(this Route vehicle, DateTime currentDate)
        {
            var vehicleEnterDate = vehicle.GetEnterDate();

            // The second condition is needed because GetEnterDate leaves the placeholder
            // unconverted here. Without it, a route with no real date would fall outside all three
            // day checks.
            return (vehicleEnterDate.Date == currentDate.Date || vehicleEnterDate.Year == DefaultTimeLimit.Year);
        }

        public static bool IsTomorrow(this Route vehicle, DateTime currentDate)
        {
            var vehicleEnterDate = vehicle.GetEnterDate();

            return (vehicleEnterDate.Date == currentDate.Date.AddDays(1));
        }

        /// <summary>
        /// With the flag set and EnterDate on 1901-01-01, the time of day is kept and moved onto
        /// the current date, so a placeholder at 07:15 becomes today at 07:15. In every other case
        /// EnterDate is returned unchanged.
        /// </summary>
        public static DateTime GetEnterDate(this Route vehicle, bool convertMinDatesToToday = false)
        {
            DateTime date = vehicle.EnterDate;

            if (convertMinDatesToToday && date.Year == 1901 && date.Month == 1 && date.Day == 1)
            {
                DateTime currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);
                date = new DateTime(currentDate.Year, currentDate.Month, currentDate.Day, date.Hour, date.Minute, date.Second);
            }

            return date;
        }

        /// <summary>
        /// The checks run in this order: yesterday returns true and tomorrow returns false. Today
        /// compares the parsed predicted time, either enter or exit depending on ManagementType,
        /// against the current time. Any other day returns EnterDate &lt;= now, so older days are
        /// late and later days are not. For example, a Preload route today with PredictedEnterDate
        /// "08:30", checked at 09:00, is late.
        /// </summary>
        public static bool GetIsLateValue(this Route vehicle)
        {
            DateTime currentDate = DateTimeExtensions.GetCurrentDateTime(DateTime.Now);

            if (vehicle.IsYesterday(currentDate))
            {
                return true;
            }
            else if (vehicle.IsTomorrow(currentDate))
            {
                return false;
            }
            else if (vehicle.IsToday(currentDate))
            {
                switch (vehicle.ManagementType)
                {
                    case RouteTypeEnum.Preload:
                        // Convert.ToDateTime turns null text into DateTime.MinValue, which is
                        // earlier than any current time, so it reads as late. Text that cannot be
                        // parsed throws FormatException.
                        return Convert.ToDateTime(vehicle.PredictedEnterDate) < currentDate;

                    case RouteTypeEnum.Sincrono:
                        return Convert.ToDateTime(vehicle.PredictedExitTime) < currentDate;
                }
            }
            else
            {
                return vehicle.EnterDate <= currentDate;
            }

            // Reached when a route is today but its ManagementType is neither Preload nor
            // Sincrono, for example Unknown.
            return vehicle.EnterDate <= currentDate;
        }

        /// <summary>
        /// Maps Active to a type: no value gives Preload, false gives Sincrono, true gives Unknown.
        /// </summary>
        public static Mobile.Business.Entities.Operation.Routes.RouteTypeEnum GetManagementType(this Route route)
        {
            if (!route.Active.HasValue)
            {
                return Mobile.Business.Entities.Operation.Routes.RouteTypeEnum.Preload;
            }
            else if (route.Active == false)
            {
                return Mobile.Business.Entities.Operation.Routes.RouteTypeEnum.Sincrono;
            }

            return Mobile.Business.Entities.Operation.Routes.RouteTypeEnum.Unknown;
        }

        /// <summary>
        /// Copies the schedule into a new Route, resolves type descriptions against the given
        /// lookup lists, and picks the previous-hour template and visibility by management type.
        /// The two visibility arguments default to false.
        /// </summary>
        public static Route GetRouteFromSchedule(this Schedule schedule, System.Collections.Generic.IEnumerable<ServiceType> serviceTypes, System.Collections.Generic.IEnumerable<VehicleType> vehicleTypes, MvvmCross.Localization.IMvxLanguageBinder textSource, bool vehicleDescriptionAndServiceTypeVisible = false, bool previousRealHourVisible = false)
        {
            var route = new Route();
            route.Active = schedule.Active;
            // Must follow the Active assignment because GetManagementType reads route.Active.
            // Moving it earlier would always yield Preload.
            route.ManagementType = route.GetManagementType();
            route.EnterDate = schedule.PredictedEnterDate;
            route.Id = schedule.Id;
            route.IsUnread = schedule.IsUnread;
            // Only the time survives as text. The date part of the same value goes to EnterDate on
            // the line above for the day checks.
            route.PredictedEnterDate = schedule.PredictedEnterDate.ToString("HH:mm");
            route.PredictedExitTime = schedule.PredictedExitTime;
            route.PreviousLicensePlate = schedule.PreviousLicensePlate;
            route.LastRibbonCode = schedule.PreviousSecurityRibbon;
            route.RouteCode = schedule.RouteCode;
            route.RouteDescription = schedule.RouteDescription;
            route.ServiceTypeId = schedule.ServiceTypeId;
            // A service type id with no match in the list leaves the description null instead of
            // failing. A null list throws from FirstOrDefault.
            route.ServiceTypeDescription = serviceTypes.FirstOrDefault(s => s.Id == route.ServiceTypeId)?.Description;
            route.VehicleTypeId = schedule.VehicleTypeId;
            route.VehicleTypeDescription = vehicleTypes.FirstOrDefault(v => v.Id == route.VehicleTypeId)?.Description;
            route.RecordUid = schedule.RecordUID.ToString();
            route.VehicleDescriptionAndServiceTypeVisible = vehicleDescriptionAndServiceTypeVisible;
            route.UserName = schedule.UserName;

            // Preload uses the last stop time and hides it when PreviousExitTime is
            // DateTime.MinValue, even if the caller asked to show it. Every other type uses
            // EntryTime and takes the caller's flag as given.
            switch (route.ManagementType)
            {
                case RouteTypeEnum.Preload:
                    route.PreviousRealHourInfo = string.Format(textSource.GetText("Label_item_LastStopTimeInfo"),
                                                                    schedule.PreviousExitTime.ToString("HH:mm"));
                    route.PreviousRealHourVisible = schedule.PreviousExitTime == DateTime.MinValue ? false : previousRealHourVisible;

                    break;

                default:
                    route.PreviousRealHourInfo = string.Format(textSource.GetText("Label_item_RouteEntryTimeInfo"),
                                                                    schedule.EntryTime.ToString("HH:mm"));
                    route.PreviousRealHourVisible = previousRealHourVisible;
                    break;
            }

            return route;
        }
    }
}
