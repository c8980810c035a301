/*
 * Supplies route-planning view models with the data behind a route's stop list, map markers and
 * route points, and starts the request that plans a new route. GetStopsAsync fills Stops from
 * CurrentPlannedRoute when one is set, or from the route planner service otherwise. GetStopPoints
 * must run after it, because it reads Stops to build the map markers; ReorderStopPointsAsync and
 * CountServices read Stops too. ReorderStopPointsAsync plans the route on a background task and
 * opens ConfirmRouteViewModel with the serialized result, and CancelPlanRouteExecution cancels
 * that request through the token source they share. GetStopsToSelectServicesAsync separately
 * groups the user's GPS-located services for multi-selection and watches SelectedServices to
 * refresh the context commands.
 */
using GeoJSON.Net.Geometry;
using PelviDor.Mobile.Application.Core.Extensions;
using PelviDor.Mobile.Application.Core.Models.Maps;
using PelviDor.Mobile.Application.Core.Models.PlanRoute;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.ViewModels.PlanRoute;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Routing;
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Presentation.Logic.Views.Main;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Application.Core.Services;
using JalvaNex.Libraries.Core.Attributes;
using MvvmCross;
using MvvmCross.Plugin.Json;
using MvvmCross.ViewModels;
using MvvmCross.WeakSubscription;
using Newtonsoft.Json;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Application.Core.ViewModels.PlanRoute
{
	public class PlannedRouteBaseViewModel : PelviDor.Mobile.Application.ViewModels.Base.PelviDorViewModel
	{
		#region Constants
		/// <summary>
		/// Latitude and longitude joined by a semicolon; GetStopPoints assigns it to
		/// MapEmptyPosition when no stop yields a marker, so the map still has a position to show.
		/// </summary>
		public const string MADRID_POSITION = "40.420177;-3.703928";
		#endregion

		#region Attributes and properties
		/// <summary>
		/// Static, so every instance of this class and of its subclasses shares one resolved
		/// service; it is resolved from the MvvmCross container on first access.
		/// </summary>
		private static IRoutePlannerService _routePlannerService;

		#region Services

		protected IRoutePlannerService RoutePlannerService
		{
			get { return _routePlannerService ?? (_routePlannerService = Mvx.IoCProvider.Resolve<IRoutePlannerService>()); }
		}

		#endregion

		/// <summary>
		/// Copied from _cancellationTokenSource in ReorderStopPointsAsync and passed to
		/// PlanRouteAsync, so CancelPlanRouteExecution can stop the planning request in progress.
		/// </summary>
		private CancellationToken _cancellationToken;
		private CancellationTokenSource _cancellationTokenSource;

		/// <summary>
		/// The selected services changed token
		/// </summary>
		private MvxNotifyCollectionChangedEventSubscription _selectedServicesChangedToken;

		/// <summary>
		/// The _current planned route
		/// </summary>
		private PlannedRoute _currentPlannedRoute;

		public PlannedRoute CurrentPlannedRoute
		{
			get => _currentPlannedRoute;
			set
			{
				_currentPlannedRoute = value;
				RaisePropertyChanged(() => CurrentPlannedRoute);
			}
		}

		/// <summary>
		/// The stop points
		/// </summary>
		private ObservableCollection<StopPoint> _stopPoints = new ObservableCollection<StopPoint>();

		/// <summary>
		/// The _stops
		/// </summary>
		private ObservableCollection<ConfirmationRouteStop> _stops;

		public ObservableCollection<ConfirmationRouteStop> Stops
		{
			get => _stops;
			set
			{
				_stops = value;
				RaisePropertyChanged(() => Stops);
			}
		}

		/// <summary>
		/// The stop points
		/// </summary>
		public ObservableCollection<StopPoint> StopPoints
		{
			get => _stopPoints;

			set
			{
				if (_stopPoints == value) return;
				_stopPoints = value;
				RaisePropertyChanged(() => StopPoints);
			}
		}

		/// <summary>
		/// The selected map point
		/// </summary>
		private StopPoint _selectedMapPoint;

		/// <summary>
		/// Gets or sets the selected map point.
		/// </summary>
		/// <value>
		/// The selected map point.
		/// </value>  
		public StopPoint SelectedMapPoint
		{
			get => _selectedMapPoint;

			set
			{
				if (_selectedMapPoint == value) return;
				_selectedMapPoint = value;
				RaisePropertyChanged(() => SelectedMapPoint);
			}
		}

		/// <summary>
		/// The selected map point index
		/// </summary>
		private int _selectedMapPointIndex;

		/// <summary>
		/// Gets or sets the selected map point index.
		/// </summary>
		/// <value>
		/// The selected map point index.
		/// </value>
		public int SelectedMapPointIndex
		{
			get => _selectedMapPointIndex;
			set
			{
				_selectedMapPointIndex = value;
				RaisePropertyChanged(() => SelectedMapPointIndex);
			}
		}

		/// <summary>
		/// The map empty position
		/// </summary>
		private string _mapEmptyPosition;

		/// <summary>
		/// Gets or sets the map empty position.
		/// </summary>
		/// <value>
		/// The map empty position.
		/// </value>
		public string MapEmptyPosition
		{
			get => _mapEmptyPosition;
			set
			{
				_mapEmptyPosition = value;
				RaisePropertyChanged(() => MapEmptyPosition);
			}
		}

		/// <summary>
		/// The _wayPoints
		/// </summary>
		private ObservableCollection<WayPoint> _wayPoints = new ObservableCollection<WayPoint>();

		/// <summary>
		/// Gets the way points.
		/// </summary>
		/// <value>
		/// The way points.
		/// </value>
		public ObservableCollection<WayPoint> WayPoints
		{
			get => _wayPoints;
			set
			{
				if (_wayPoints == value) return;
				_wayPoints = value;
				RaisePropertyChanged(() => WayPoints);
			}
		}

		/// <summary>
		/// The busy count
		/// </summary>
		private int _busyCount;

		/// <summary>
		/// Gets or sets the busy message.
		/// </summary>
		/// <value>
		/// The busy message.
		/// </value>
		private string _planRouteBusyMessage;

		/// <summary>
		/// The grouped services
		/// </summary>
		private ObservableCollection<GroupItem<IServicePresentation>> _groupedServices = new ObservableCollection<GroupItem<IServicePresentation>>();

		/// <summary>
		/// The selected services
		/// </summary>
		private ObservableCollection<IServicePresentation> _selectedServices;

		#endregion

		#region Constructors and destructors
		/// <summary>
		/// The services facade is only passed on to the base view model; the route planner service
		/// is resolved lazily through RoutePlannerService instead.
		/// </summary>
		public PlannedRouteBaseViewModel(IServicesFacade servicesFacade) : base(servicesFacade)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the plan route busy message.
		/// </summary>
		/// <value>
		/// The plan route busy message.
		/// </value>
		public string PlanRouteBusyMessage
		{
			get { return _planRouteBusyMessage; }
			set
			{
				if (_planRouteBusyMessage != value)
				{
					_planRouteBusyMessage = value;
					RaisePropertyChanged(() => PlanRouteBusyMessage);
				}
			}
		}

		/// <summary>
		/// Gets a value indicating whether this instance is busy.
		/// </summary>
		/// <value>
		///   <c>true</c> if this instance is busy; otherwise, <c>false</c>.
		/// </value>
		public bool IsPlanRoutBusy => _busyCount > 0;

		/// <summary>
		/// Gets or sets the grouped services.
		/// </summary>
		public ObservableCollection<GroupItem<IServicePresentation>> GroupedServices
		{
			get => _groupedServices;
			set
			{
				if (_groupedServices == value) return;
				_groupedServices = value;
				RaisePropertyChanged(() => GroupedServices);
			}
		}

		/// <summary>
		/// Gets or sets the selected services.
		/// </summary>
		public ObservableCollection<IServicePresentation> SelectedServices
		{
			get => _selectedServices;
			set
			{
				if (_selectedServices != value)
				{
					// The old subscription is disposed before the new collection is subscribed, so
					// only changes to the current collection call OnSelectedServicesChanged and a
					// replaced collection no longer triggers command updates.
					_selectedServices = value;

					//  On collection changes notify CanExecute of Buttons
					if (_selectedServicesChangedToken != null)
					{
						_selectedServicesChangedToken.Dispose();
						_selectedServicesChangedToken = null;
					}

					_selectedServicesChangedToken = _selectedServices.WeakSubscribe(OnSelectedServicesChanged);

					RaisePropertyChanged(() => SelectedServices);
				}
			}
		}

		#endregion

		protected async Task GetStopsAsync(ICommand showPointCommand, bool isConfirmationRouteViewModel = false)
		{
			// An existing CurrentPlannedRoute is read synchronously by the service; without one,
			// the stops come from the service's asynchronous source.
			var stops = CurrentPlannedRoute != null ? RoutePlannerService.GetStops(CurrentPlannedRoute) : await RoutePlannerService.GetStopsAsync();

			var routeStops = new List<ConfirmationRouteStop>();

			// Stops are converted one at a time and awaited in order, so Stops keeps the order the
			// service returned; each one gets an empty field configuration list.
			foreach (var stop in stops)
			{
				routeStops.Add(await this.GetConfirmationRouteStopAsync(stop, showPointCommand, new List<ServiceListFieldsConfigSetting>()));
			}

			Stops = new ObservableCollection<ConfirmationRouteStop>(routeStops);

			// Only the confirmation screen shows services that were left out of the route. They
			// are added as one extra stop at the end, and only when at least one service was
			// excluded.
			if (isConfirmationRouteViewModel)
			{
				var excludedServices = RoutePlannerService.GetExcludedServices(CurrentPlannedRoute);

				if (excludedServices.ServicesCount > 0)
				{
					// The null command means this extra stop has no show-point action. Its title
					// is the localized unplanned-deliveries label, which GetStopPoints compares
					// against to leave this stop off the map.
					var stop = await this.GetConfirmationRouteStopAsync(excludedServices, null, new List<ServiceListFieldsConfigSetting>());

					stop.Title = TextSource.GetText("Label_Item_UnplannedDeliveries");
					stop.IsPlannedRouteStop = false;
					stop.IsPlannedRoutesContext = true;
					stop.TimeLimitInfo = string.Empty;

					Stops.Add(stop);
				}
			}
		}

		/// <summary>
		/// Builds one marker for each planned stop in Stops, so GetStopsAsync must have filled
		/// Stops first. The first marker becomes the selected one, and MapEmptyPosition is used
		/// when there are no markers.
		/// </summary>
		protected void GetStopPoints(ICommand streetViewCommand, ICommand showGoogleMapsCommand = null)
		{
			var stopPoints = new List<StopPoint>();

			foreach(var stop in Stops)
			{
				try
				{
					if (stop.Title != TextSource.GetText("Label_Item_UnplannedDeliveries"))
					{
						StopPoint point = new StopPoint(this, streetViewCommand, showGoogleMapsCommand)
						{
							ArrivalTime = string.Format("{0:HH:mm}", stop.PlannedRouteStop.ArrivalTime),
							Title = stop.Title,
							Longitud = stop.PlannedRouteStop.Location.Longitude.DecimalDegrees,
							Latitud = stop.PlannedRouteStop.Location.Latitude.DecimalDegrees,
							Type = stop.ChildrenAsObservable.Any(a => a.Parent.IsDeliveryType()) ? PointTypeEnum.Delivery : PointTypeEnum.Picking,
							Id = stop.Id,
							ConfirmationRouteStop = stop
						};

						var countDeliveries = stop.ChildrenAsObservable.Count(a => a.Parent.IsDeliveryType());
						var countPickings = stop.ChildrenAsObservable.Count(a => !a.Parent.IsDeliveryType());

						var deliveryPickings = "";

						// Builds the count line. For example, 2 deliveries and 1 picking give "2
						// <deliveries title>, 1 <pickings title>", and a stop with only pickings
						// gives just the pickings part. With no children the line stays empty.
						if (countDeliveries > 0 && countPickings > 0)
						{
							deliveryPickings = string.Format("{0} {1}, {2} {3}", countDeliveries, TextSource.GetText("MainCategory_Deliveries_Title"), countPickings, TextSource.GetText("MainCategory_Pickings_Title"));
						}
						else if (countDeliveries > 0)
						{
							deliveryPickings = string.Format("{0} {1}", countDeliveries, TextSource.GetText("MainCategory_Deliveries_Title"));
						}
						else if (countPickings > 0)
						{
							deliveryPickings = string.Format("{0} {1}", countPickings, TextSource.GetText("MainCategory_Pickings_Title"));
						}

						// The marker text has two lines: the count line, then the first child's
						// additional info, or an empty line when there is no child or no info.
						var aditionalInfo = new StringBuilder();
						aditionalInfo.AppendLine(deliveryPickings);
						aditionalInfo.AppendLine(stop.ChildrenAsObservable.FirstOrDefault()?.AditionalInfo ?? "");

						point.AditionalInfo = aditionalInfo.ToString();
						stopPoints.Add(point);
					}
				}
				catch (Exception ex)
				{
					// The log message records the screen, the stop title and the child and service
					// counts. The exception is then rethrown, so one bad stop stops the whole
					// marker build and the caller sees the error.
					StringBuilder message = new StringBuilder();
					message.AppendLine("Error creating the route stops.");
					message.AppendLine("  Screen: " + GetType().Name);
					message.AppendLine("  Title: " + (stop.Title ?? "empty"));
					message.AppendLine($"  Children items count: {stop.ChildrenAsObservable?.Count ?? 0}");
					message.AppendLine($"  Services count: {stop.PlannedRouteStop.ServicesNumbers?.Count() ?? 0}");

					LoggingManager.Instance.ErrorAsync(ex, message.ToString());

					throw;
                }
            }

			// The first marker is switched to the selected variant of its type (DeliverySelected
			// or PickingSelected) so that the map draws it as highlighted.
			if(stopPoints.Count > 0)
			{
				stopPoints[0].IsSelected = true;
				if (stopPoints[0].Type == PointTypeEnum.Delivery)
				{
					stopPoints[0].Type = PointTypeEnum.DeliverySelected;
				}
				else
				{
					stopPoints[0].Type = PointTypeEnum.PickingSelected;
				}
				SelectedMapPointIndex = 0;

				// Limpiamos las marcas
				StopPoints.Clear();
			}

			// The collection is replaced, not filled in place, so RaisePropertyChanged tells
			// bindings that a new set of markers exists.
			StopPoints = new ObservableCollection<StopPoint>(stopPoints);

			if (stopPoints.Count > 0)
			{
				// SelectedMapPoint and the index are set again on the new collection so that they
				// point at an item the view actually holds.
				SelectedMapPoint = StopPoints.FirstOrDefault();
				StopPoints.FirstOrDefault().IsSelected = true;
				SelectedMapPointIndex = 0;
			}
			else
			{
				MapEmptyPosition = MADRID_POSITION;
			}
		}

		/// <summary>
		/// Loads the route points from the same source GetStopsAsync uses, either
		/// CurrentPlannedRoute or the service's current points, and turns each IPosition into a
		/// WayPoint.
		/// </summary>
		protected async Task GetWayPointsAsync()
		{
			var waypoints = new List<WayPoint>();
			var points = CurrentPlannedRoute != null ? RoutePlannerService.GetPoints(CurrentPlannedRoute) : await RoutePlannerService.GetPointsAsync();

			foreach (IPosition point in points)
			{
				waypoints.Add(new WayPoint()
				{
					Latitud = point.Latitude,
					Longitud = point.Longitude
				});
			}

			// Replacing the whole collection raises a single WayPoints change instead of one
			// change for each point added.
			WayPoints = new ObservableCollection<WayPoint>(waypoints);
		}

		[DependsOn(nameof(SelectedMapPoint))]
		public void OnSelectMapPoint()
		{
			// Marks as selected only the markers whose Id equals the selected point's Id and
			// clears the flag on all others, so markers that share an Id are selected together.
			StopPoints?.ForEach(p => p.IsSelected = p.Id == SelectedMapPoint.Id);
		}

		/// <summary>
		/// Sends the current stops to be planned. First, if the max-locations-per-request parameter
		/// exists and Stops.Count goes over it, an info notification is shown and no request is
		/// made. The finally block clears the busy message on every path, including an early return
		/// or an exception.
		/// </summary>
		protected async Task ReorderStopPointsAsync()
		{
			try
			{
				PlanRouteBusyMessage = "teste";
				_cancellationTokenSource = new CancellationTokenSource();
				_cancellationToken = _cancellationTokenSource.Token;

				bool exceedLocationsPerRequest = await ParameterExistsAsync(ParametersEnum.ProMaxNumberLocationPerRequestId);

				if (exceedLocationsPerRequest)
				{
					// This check only runs when the parameter is defined; without the parameter
					// there is no limit on the number of stops.
					exceedLocationsPerRequest = await RoutePlannerService.RequestExceedsMaxLocations(Stops.Count);
				}

				if (exceedLocationsPerRequest)
				{
					// The limit is read again here only to put it into the message; 0 is the
					// default when the value cannot be read.
					int maxLocationsPerRequest = await this.GetParameterAsync(ParametersEnum.ProMaxNumberLocationPerRequestId, 0);

					await this.NotificationManager.PublishInfoNotificationAsync(String.Format(this.TextSource.GetText("Message_Error_MaxLocationPerRequest"), maxLocationsPerRequest), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Modal);
					return;
				}

				// Don't remove Task.Run
				await Task.Run(async () =>
				{
					(bool isSuccess, bool sortByOptimalRoute, PlannedRoute route) = await RoutePlannerService.PlanRouteAsync(Stops.Select(p => p.PlannedRouteStop).ToList(), _cancellationToken);

					// Start and finish times both come from the route's creation date. For
					// example, a route created at 09:15 with Minutes = 90 gives StartTime "09:15"
					// and FinishTime "10:45".
					if (isSuccess)
					{
						var confirmRouteParameters = new ConfirmRouteParameters
						{
							PlannedRouteSerialized = JsonConverter.SerializeObject(route),
							StartingPlace = route.StartingPlace,
							StartTime = route.CreationDate.ToString("HH:mm"),
							FinishTime = route.CreationDate.AddMinutes(route.Minutes).ToString("HH:mm"),
						};

						PlanRouteBusyMessage = string.Empty;

						await this.NavigateAsync<ConfirmRouteViewModel, ConfirmRouteParameters>(confirmRouteParameters);
					}
					else
					{
						// When planning fails, the busy message is cleared before the modal error
						// is shown, and the user is then sent back to the main screen.
						PlanRouteBusyMessage = string.Empty;

						await this.NotificationManager.PublishErrorNotificationAsync(this.TextSource.GetText("Message_Error_RouteNotPlanned"), JalvaNex.Plugins.Notification.Messages.NotificationModeEnum.Modal);

						OnGoToMain();
					}
				});
			}
			finally
			{
				PlanRouteBusyMessage = string.Empty;
			}
		}
		
		/// <summary>
		/// Cancels the plan route execution.
		/// </summary>
		public void CancelPlanRouteExecution()
		{
			// The token source is created only inside ReorderStopPointsAsync, so this must be
			// called after a planning request has started.
			_cancellationTokenSource.Cancel();
		}

		/// <summary>
		/// Clears Stops, then groups and orders the current user's services that have a GPS
		/// location by planned-route order. Each service is wrapped in a
		/// PlannerServicesPresentation so it can be listed and selected.
		/// </summary>
		public async Task GetStopsToSelectServicesAsync()
		{
			Stops = new ObservableCollection<ConfirmationRouteStop>();

			var ordermanager = new Business.Logic.Operation.Services.Order.ServicesOrderByPlannedRoute();
			var services = (await AllServices.Instance).GetCurrentUserServices(false);
			var orderedServices = await ordermanager.GroupAndOrderServicesAsync(services.Where(s => s.HasGpsLocation), async s =>
			{
				var fieldsConfig = new List<ServiceListFieldsConfigSetting>();
				// Return types are loaded inside the factory, so they are requested once for each
				// service that is wrapped.
				var returnTypes = await ServiceReturnTypesFactory.LoadAndGetInstanceAsync();

				return new PlannerServicesPresentation(await s.GetServicePresentation(fieldsConfig, ServicesOrderEnum.PlannedRoute, returnTypes, false))
				{
					OrderType = ServicesOrderEnum.PlannedRoute,
					SelectedServicesFields = new List<ServiceListFieldsConfigSetting>(),
					Parent = s,
					HasGpsLocation = s.HasGpsLocation
				};
			}, new AssignIncidentGroupInfo { Id = AssignIncidentGroupTypeEnum.PlannedRoute });

			var list = new List<GroupItem<IServicePresentation>>();
			list.AddRange(orderedServices);

			GroupedServices = new ObservableCollection<GroupItem<IServicePresentation>>(list);

			// To use the MultiSelection std object.
			SelectedServices = new ObservableCollection<IServicePresentation>();
		}

		[DependsOn(nameof(SelectedServices))]
		private async Task UpdateOptionsAsync()
		{
			await UpdateAvailableContextCommandsAsync();
		}

		/// <summary>
		/// Called when [selected services changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
		private void OnSelectedServicesChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// The returned task is not awaited, so this handler returns before the available
			// commands have been updated.
			UpdateOptionsAsync();
		}

		/// <summary>
		/// Adds up ServicesCount over every stop in Stops, including the unplanned stop that
		/// GetStopsAsync may append. Returns 0 when Stops is null or empty.
		/// </summary>
		public int CountServices()
		{
			var count = 0;

			if (Stops != null)
			{
				foreach (var stop in Stops)
				{
					count = count + stop.PlannedRouteStop.ServicesCount;
				}
			}

			return count;
		}

		/// <summary>
		/// A copy of a service's presentation used in the planner's selection list. It adds a GPS
		/// icon worked out from the parent service. Order, CanBeDeleted, AditionalInfoList and
		/// Barcode are not copied and keep their default values.
		/// </summary>
		private class PlannerServicesPresentation : IServicePresentation
		{
			private Presentation.Logic.Services.IColorManager _colorManager;

			public string Category { get; set; }
			public string Id { get; set; }
			public string ImageId { get; set; }
			public string Info1 { get; set; }
			public string Info2 { get; set; }
			public string Info3 { get; set; }
			public int Volumes { get; set; }
			public bool IsSelected { get; set; }
			public bool IsUnread { get; set; }
			public bool IsLate { get; set; }
			public string Location { get; set; }
			public string CompletionTriesInfo { get; set; }
			public string TimeLimit { get; set; }
			public string AditionalInfo { get; set; }
			public string VolumesInfo { get; set; }
			public int Order { get; set; }
			public ServiceEntity Parent { get; set; }
			public ServiceTypeEnum Type { get; set; }
			public ServicesOrderEnum OrderType { get; set; }
			public List<ServiceListFieldsConfigSetting> SelectedServicesFields { get; set; }
			public ObservableCollection<AditionalInfo> AditionalInfoList { get; set; }
			public bool CanBeDeleted { get; set; }
			public double? Latitud { get; set; }
			public double? Longitud { get; set; }
			public bool HasGpsLocation { get; set; }
			public string GpsIconName { get; set; }
			public string Barcode { get; set; }
			public bool AllowsMultipleServicesSelected { get; set; }
			public bool AllowMultipleServiceWithDocumentCapture { get; set; }
			public bool HasDocumentCapture { get; set; }

			/// <summary>
			/// The image path is looked up in the shared mapping using ImageId each time the
			/// property is read.
			/// </summary>
			public string ServiceImageResourcePath => Mobile.Presentation.Logic.Common.Constants.ServicesImageMapping[ImageId];

			public Presentation.Logic.Common.ColorConfiguration ColorConfiguration => ColorManager.GetColorConfiguration(Category);

			/// <summary>
			/// Resolved from the container on first access and then cached for each instance,
			/// unlike the static route planner service.
			/// </summary>
			public Presentation.Logic.Services.IColorManager ColorManager => _colorManager ?? (_colorManager = Mvx.IoCProvider.Resolve<Presentation.Logic.Services.IColorManager>());

			public void Initialize(string category, string completionTriesInfo, string id, string imageId, string info1, string info2, string info3, bool isUnread, string location, ServiceTypeEnum serviceType, int volumes, List<ServiceListFieldsConfigSetting> selectedServicesFields, ServicesOrderEnum orderType, double? latitud, double? longitud)
			{ }

			public void Initialize(string category, string completionTriesInfo, string id, string imageId, string info1, string info2, string info3, bool isLate, bool isSelected, string timeLimit, string volumeInfo, double? latitud, double? longitud)
			{ }

			public PlannerServicesPresentation(IServicePresentation presentation)
			{
				Category = presentation.Category;
				Id = presentation.Id;
				CompletionTriesInfo = presentation.CompletionTriesInfo;
				ImageId = presentation.ImageId;
				IsLate = presentation.IsLate;
				IsSelected = presentation.IsSelected;
				TimeLimit = presentation.TimeLimit;
				Info1 = presentation.Info1;
				Info2 = presentation.Info2;
				Info3 = presentation.Info3;
				VolumesInfo = presentation.VolumesInfo;
				Latitud = presentation.Latitud;
				Longitud = presentation.Longitud;
				Parent = presentation.Parent;
				Type = presentation.Type;
				IsUnread = presentation.IsUnread;
				AditionalInfo = presentation.AditionalInfo;
				Location = presentation.Location;
				Volumes = presentation.Volumes;
				HasGpsLocation = presentation.HasGpsLocation;
				// The icon comes from the parent service, not from the source presentation, so
				// Parent must be set on the presentation passed in.
				GpsIconName = GetGpsLocationIcon(presentation.Parent);
				AllowsMultipleServicesSelected = presentation.AllowsMultipleServicesSelected;
				AllowMultipleServiceWithDocumentCapture = presentation.AllowMultipleServiceWithDocumentCapture;
				HasDocumentCapture = presentation.HasDocumentCapture;
			}

			/// <summary>
			/// Returns an empty name when the service has no GPS location. A service with a point
			/// corner gets the green icon if it is a delivery and the blue icon otherwise. Any
			/// other located service gets the plain location icon.
			/// </summary>
			public string GetGpsLocationIcon(ServiceEntity service)
			{
				if (!service.HasGpsLocation)
				{
					return "";
				}

				if (service.HasPointCorner())
				{
					return service.IsDeliveryType() ? "ic_notif_location_green" : "ic_notif_location_blue";
				}

				return "ic_notif_location";
			}
		}
	}
}
