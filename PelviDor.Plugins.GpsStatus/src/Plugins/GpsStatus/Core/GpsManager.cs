/*
 * Tracks the latest position received through notification messages and returns it as a formatted
 * string, blanking it once it has gone stale. The constructor subscribes a handler that writes
 * each new fix into CurrentInfo in place, adding speed, satellite count and signal quality from
 * the provider. GetCurrentGpsInfo compares CurrentInfo with PreviousInfo, a snapshot taken on the
 * last read, to decide whether the position has changed. An unchanged fix, or any fix while GPS is
 * unavailable, is reported only until PositionObsoletePeriod seconds have passed since the
 * snapshot's date. Dispose disposes the provider and drops the subscription.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Plugins.Gps.Core;
using JalvaNex.Plugins.Gps.Core.Messages;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Plugins.GpsExtended;

namespace PelviDor.Plugins.GpsStatus.Core
{
    public class GpsManager : IGpsManager, IDisposable
    {
        #region Variables
        /// <summary>
        /// Kept so Dispose can unsubscribe the handler registered in the constructor.
        /// </summary>
        private readonly SubscriptionToken _positionReceivedToken;
        private readonly int _positionReceivedInterval;
        private bool _disposed = false;
        #endregion Variables

        #region Properties
        protected IGpsProvider GpsProvider { get; }
        protected IGpsProviderStatus GpsProviderStatus { get; }
        protected INotificationService NotificationService { get; }

        public GpsInformation CurrentInfo { get; private set; }

        public GpsInformation PreviousInfo { get; private set; }

        public  bool GpsAvailable
        {
            get
            {
                return GpsProvider.IsAvailable && GpsProvider.IsEnabled;
            }
        }

        public bool IsGpsStateValid
        {
            get
            {
                // If the GPS provider exists, the state is valid only when it is enabled; without
                // it, the state is valid unless a network provider exists and is disabled.
                return GpsProviderStatus.IsProviderAvailable(GpsProvidersEnum.Gps) ?
                    GpsProviderStatus.IsProviderEnabled(GpsProvidersEnum.Gps)
                    : 
                    !GpsProviderStatus.IsProviderAvailable(GpsProvidersEnum.Network) || 
                    GpsProviderStatus.IsProviderEnabled(GpsProvidersEnum.Network);
            }
        }

        /// <summary>
        /// In seconds, compared with the age of PreviousInfo's PositionDate in GetCurrentGpsInfo.
        /// </summary>
        public int PositionObsoletePeriod { get; set; }

        #endregion Properties

        #region Constructors
        public GpsManager(IGpsProvider gpsProvider, IGpsProviderStatus gpsProviderStatus, 
            INotificationService notificationService)
        {
            GpsProvider = gpsProvider ?? throw new ArgumentNullException(nameof(gpsProvider));
            GpsProviderStatus = gpsProviderStatus ?? throw new ArgumentNullException(nameof(gpsProviderStatus));
            NotificationService = notificationService ?? throw new ArgumentNullException(nameof(notificationService));

            CurrentInfo = new GpsInformation();
            PreviousInfo = new GpsInformation();

            PositionObsoletePeriod = 60;

            // With zero, any message whose time is strictly later than the stored position date
            // replaces the position.
            _positionReceivedInterval = 0;
            _positionReceivedToken = NotificationService.Subscribe<NotificationPositionReceivedMessage>(provider_PositionReceived);
        }
        ~GpsManager()
        {
            Dispose(false);
        }

        #endregion Constructors

        #region Methods

        public string GetCurrentGpsInfo()
        {
            var info = GetCurrentGpsInfo(out var isObsolete);

            // Returns an empty string both for a stale position and for a default position that
            // was never filled.
            if (isObsolete || info.HasDefaultValue)
            {
                return string.Empty;
            }

            return info.ToGpsInformationString();
        }

        private GpsInformation GetCurrentGpsInfo(out bool isObsolete)
        {
            isObsolete = false;

            GpsInformation gpsInformation = CurrentInfo;
            GpsInformation oldGpsInformation = PreviousInfo;

            // Equal string forms mean there has been no new fix since the last read, so the cached
            // snapshot is used until it ages out.
            if (gpsInformation.ToGpsInformationString() == oldGpsInformation.ToGpsInformationString() || !GpsAvailable)
            {
                var dt = DateTime.UtcNow;
                // Example: with the default of 60 and a snapshot dated 70 seconds ago, this is
                // true and an empty GpsInformation is returned.
                isObsolete = dt.Subtract(oldGpsInformation.PositionDate).TotalSeconds >= PositionObsoletePeriod;

                if (!isObsolete)
                {
                    return oldGpsInformation;
                }

                //An empty position shows that the position is obsolete.
                return new GpsInformation();
            }

            // The handler changes CurrentInfo in place, so the snapshot must be a separate copy,
            // or the comparison above would always match.
            PreviousInfo = gpsInformation.Clone();
            return gpsInformation;
        }

        private async Task provider_PositionReceived(NotificationPositionReceivedMessage msg)
        {
            DateTime currentTime = msg.CurrentTime.UtcDateTime;

            // Messages that are not newer than the stored date are ignored, so out-of-order fixes
            // do not move the position backwards.
            if (currentTime.Subtract(CurrentInfo.PositionDate).TotalSeconds > _positionReceivedInterval)
            {
                CurrentInfo.Latitude.DecimalDegrees = msg.Latitude;
                CurrentInfo.Longitude.DecimalDegrees = msg.Longitude;
                CurrentInfo.PositionDate = currentTime;

                GpsInfo gpsInfo = await GpsProvider.GetInstantGpsInfoAsync();
                // A null result keeps the previous speed.
                if (gpsInfo != null)
                {
                    CurrentInfo.Speed = gpsInfo.Speed;
                }

                CurrentInfo.NumberOfSatellites = GpsProvider.NumberOfSatellites;
                CurrentInfo.SignalQuality = (GpsSignalQualityEnum)GpsProvider.SignalQuality;
            }
        }

        public Task StartAsync()
        {
            return GpsProvider.StartAsync(60000, 10);
        }

        public Task StopAsync()
        {
            return GpsProvider.StopAsync();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Managed members are touched only when called from Dispose, not from the finalizer.
            if (disposing)
            {
                ((IDisposable)GpsProvider)?.Dispose();

                NotificationService.Unsubscribe(_positionReceivedToken);
            }

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion Methods
    }
}
