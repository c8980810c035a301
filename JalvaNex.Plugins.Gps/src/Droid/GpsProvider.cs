/*
 * Wraps the cross-platform geolocator on Android. StartAsync attaches position and error handlers
 * and starts listening. Each update is stored under a one-slot semaphore and republished through
 * the notification service, and each error zeroes the stored position and publishes follow-up
 * messages. GetLastGpsInfoAsync reads that stored snapshot under the same semaphore, while
 * GetInstantGpsInfoAsync queries the geolocator directly. StopAsync, which Dispose also calls,
 * stops listening and detaches the handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using JalvaNex.Plugins.Gps.Core;
using JalvaNex.Plugins.Gps.Core.Messages;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using Plugin.Geolocator;
using Plugin.Geolocator.Abstractions;
namespace JalvaNex.Plugins.Gps.Droid
{
	public class GpsProvider : IGpsProvider, IDisposable
	{
		#region Attributes

		protected readonly IGeolocator _geoLocator;
		private INotificationService _notificationService;

		#endregion

		#region Properties

		protected IGeolocator GeoLocator => _geoLocator;

		/// <summary>
		/// Resolved from the MvvmCross container on first use and then cached, so the service need
		/// not be registered when the provider is built.
		/// </summary>
		protected INotificationService NotificationService => (_notificationService ?? (_notificationService = Mvx.IoCProvider.Resolve<INotificationService>()));

		protected bool GeoLocatorSubscribed { get; set; }

		/// <summary>
		/// A one-slot semaphore used as a lock: reads and writes of the Current values go through
		/// it, so a snapshot never mixes fields from two updates.
		/// </summary>
		private readonly SemaphoreSlim _positionReceivedSemaphore = new SemaphoreSlim(1, 1);

		#region Variables as Properties with built-in data consistency thanks to _positionReceivedSemaphore

		protected double CurrentLatitude { get; set; } = 0;

		protected double CurrentLongitude { get; set; } = 0;

		protected double CurrentSpeed { get; set; } = 0;

		protected DateTimeOffset CurrentLocationDate { get; set; } = DateTimeOffset.MinValue;

		#endregion

		public int NumberOfSatellites { get; private set; }

		public int SignalQuality { get; private set; }

		public bool IsAvailable => _geoLocator?.IsGeolocationAvailable ?? false;

		public bool IsEnabled => _geoLocator?.IsGeolocationEnabled ?? false;

		#endregion

		public GpsProvider()
		{
			// Only touches the stored values, so it can run before _geoLocator is assigned.
			ResetGpsValues();
			_geoLocator = CrossGeolocator.Current;
			_geoLocator.DesiredAccuracy = 50;
		}

		/// <summary>
		/// minimumTime is in milliseconds and becomes a TimeSpan, so 60000 gives one minute. A
		/// missing, unavailable or disabled geolocator starts nothing and publishes an unauthorized
		/// message, and one that is already listening is left as it is.
		/// </summary>
		public async Task StartAsync(int minimumTime = 60000, int minimumDistance = 10)
		{
			if (GeoLocator != null)
			{
				if (!GeoLocator.IsGeolocationAvailable || !GeoLocator.IsGeolocationEnabled)
				{
					await NotificationService.PublishAsync(new NotificationUnauthorizedMessage(this));
				}
				else if (!GeoLocator.IsListening)
				{
					// Handlers are attached before listening starts, so the first update has a
					// handler to reach.
					SubscribeGeolocator();
					await GeoLocator.StartListeningAsync(new TimeSpan(0, 0, 0, 0, minimumTime), minimumDistance);
				}
			}
			else
			{
				await NotificationService.PublishAsync(new NotificationUnauthorizedMessage(this));
			}
		}

		public async Task StopAsync()
		{
			if (GeoLocator != null)
			{
				if (GeoLocator.IsListening)
					await GeoLocator.StopListeningAsync();

				// Handlers are detached even when the geolocator was not listening.
				UnsubscribeGeolocator();
			}
			else
			{
				await NotificationService.PublishAsync(new NotificationUnauthorizedMessage(this));
			}
		}

		/// <summary>
		/// A fix stored at 10:00:00 and read at 10:00:30 gives an ElapsedTime of 30 seconds. A
		/// MinValue date means no fix has arrived, which gives zero.
		/// </summary>
		public async Task<GpsInfo> GetLastGpsInfoAsync()
		{
			try
			{
				await _positionReceivedSemaphore.WaitAsync();
				return new GpsInfo
				{
					Date = CurrentLocationDate,
					ElapsedTime = CurrentLocationDate == DateTimeOffset.MinValue ? TimeSpan.Zero : DateTimeOffset.Now - CurrentLocationDate,
					Latitude = CurrentLatitude,
					Longitude = CurrentLongitude,
					Speed = CurrentSpeed,
					GpsStatus = GetGpsStatus()
				};
			}
			finally
			{
				_positionReceivedSemaphore.Release();
			}
		}

		/// <summary>
		/// Bypasses the stored values and the semaphore, asking the geolocator for a fresh
		/// position. A null position or any exception yields null instead of throwing.
		/// </summary>
		public async Task<GpsInfo> GetInstantGpsInfoAsync()
		{
			try
			{
				var position = await GeoLocator.GetPositionAsync();
				if (position != null)
				{
					DateTimeOffset currentDate = DateTimeOffset.Now;
					return new GpsInfo
					{
						Date = currentDate,
						ElapsedTime = currentDate == DateTimeOffset.MinValue ? TimeSpan.Zero : DateTimeOffset.Now - currentDate,
						Latitude = position.Latitude,
						Longitude = position.Longitude,
						Speed = position.Speed,
						GpsStatus = GetGpsStatus()
					};
				}

				return null;
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// CurrentLocationDate is left unchanged, so after an error the last fix time survives with
		/// zeroed coordinates.
		/// </summary>
		private void ResetGpsValues()
		{
			SafeUpdateGpsInfo(() =>
			{
				CurrentLatitude = 0;
				CurrentLongitude = 0;
				CurrentSpeed = 0;

				NumberOfSatellites = 0;
				SignalQuality = 0;
			});
		}

		private void SubscribeGeolocator()
		{
			if (GeoLocator != null)
			{
				GeoLocatorSubscribed = true;
				// Removing before adding keeps each handler attached at most once, even across
				// repeated StartAsync calls.
				GeoLocator.PositionChanged -= GeoLocator_PositionChanged;
				GeoLocator.PositionError -= GeoLocator_PositionError;
				GeoLocator.PositionChanged += GeoLocator_PositionChanged;
				GeoLocator.PositionError += GeoLocator_PositionError;
			}
		}

		private void UnsubscribeGeolocator()
		{
			GeoLocatorSubscribed = false;
			if (GeoLocator != null)
			{
				GeoLocator.PositionChanged -= GeoLocator_PositionChanged;
				GeoLocator.PositionError -= GeoLocator_PositionError;
			}
		}

		/// <summary>
		/// Stores the local receive time as CurrentLocationDate, but the published message carries
		/// the position's own timestamp.
		/// </summary>
		private async void GeoLocator_PositionChanged(object sender, PositionEventArgs e)
		{
			if (e != null && e.Position != null)
			{
				SafeUpdateGpsInfo(() =>
				{
					CurrentLatitude = e.Position.Latitude;
					CurrentLongitude = e.Position.Longitude;
					CurrentSpeed = e.Position.Speed;
					CurrentLocationDate = DateTimeOffset.Now;
				});

				await NotificationService.PublishAsync(
					new NotificationPositionReceivedMessage(
						this, e.Position.Latitude, e.Position.Longitude, e.Position.Timestamp));
			}
		}

		private async void GeoLocator_PositionError(object sender, PositionErrorEventArgs e)
		{
			// The zeroed coordinates are published first, with the last fix date. Only
			// PositionUnavailable and Unauthorized add a second message; other errors publish just
			// the position message.
			ResetGpsValues();
			await NotificationService.PublishAsync(
				new NotificationPositionReceivedMessage(
					this, CurrentLatitude, CurrentLongitude, CurrentLocationDate));

			switch (e.Error)
			{
				case GeolocationError.PositionUnavailable:
					await NotificationService.PublishAsync(
						new NotificationFixLostMessage(this));
					break;
				case GeolocationError.Unauthorized:
					await NotificationService.PublishAsync(
						new NotificationUnauthorizedMessage(this));
					break;
			}
		}

		/// <summary>
		/// Waits synchronously, blocking the caller. The semaphore is not reentrant, so the action
		/// must not take it again or it will wait forever.
		/// </summary>
		private void SafeUpdateGpsInfo(Action updateGpsInfoAction)
		{
			try
			{
				_positionReceivedSemaphore.Wait();
				updateGpsInfoAction.Invoke();
			}
			finally
			{
				_positionReceivedSemaphore.Release();
			}
		}

		private GpsStatusEnum GetGpsStatus()
		{
			// Availability is checked before enablement, so a geolocator that is both unavailable
			// and disabled reports Unavailable.
			if (!IsAvailable) return GpsStatusEnum.Unavailable;
			if (!IsEnabled) return GpsStatusEnum.Disabled;

			return GpsStatusEnum.Online;
		}

		#region IDispose Implementation

		public void Dispose()
		{
			// Delegates to StopAsync to stop listening and detach the handlers.
			StopAsync();
		}

		#endregion
	}
}
