/*
 * Shared base for the volumes-received screen strategies: it keeps the navigation parameters,
 * exposes the text, notification, device and logged-user services, and offers two formatting
 * helpers. Subclasses implement the abstract members for scanning, deleting, listing, validating
 * and saving volumes, and use GetVolume and the protected GetGroupVolumeInfo to build list entries
 * and the per-service count text. Both helpers read localized labels through TextSource, so the
 * IoC container must be able to resolve the language binder whenever they run.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Models.VolumesReceived;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using MvvmCross.Localization;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution
{
    /// <summary>
    /// Strategy behind the volumes-received screen; services are resolved from the IoC container on
    /// first use and then cached.
    /// </summary>
    public abstract class VolumesReceivedExecutionBase
    {
        /// <summary>
        /// Each backing field stays null until its property is first read; if Resolve throws,
        /// nothing is stored and the next read tries again.
        /// </summary>
        private IMvxLanguageBinder _textSource;
        private INotificationService _notificationManager;
        private IDevice _device;
        private ILoggedUser _loggedUser;

        /// <summary>
        /// Assigned only in the constructor, so it is never null for a constructed instance.
        /// </summary>
        public VolumesReceivedParameters NavParameters { get; }

        public IMvxLanguageBinder TextSource
        {
            get
            {
                return _textSource ?? (_textSource = Mvx.IoCProvider.Resolve<IMvxLanguageBinder>());
            }
        }

        public INotificationService NotificationManager
        {
            get
            {
                return _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());
            }
        }

        public IDevice Device
        {
            get
            {
                return _device ?? (_device = Mvx.IoCProvider.Resolve<IDevice>());
            }
        }

        public ILoggedUser LoggedUser
        {
            get
            {
                return _loggedUser ?? (_loggedUser = Mvx.IoCProvider.Resolve<ILoggedUser>());
            }
        }

        protected VolumesReceivedExecutionBase(VolumesReceivedParameters navParameters)
        {
            // Every subclass reads these parameters, so a null is rejected at construction.
            this.NavParameters = navParameters ?? throw new ArgumentNullException(nameof(navParameters));
        }

        public VolumeReceived GetVolume(string serviceNumber, int volumeNumber, string volumeReference)
        {
            // The volume number is padded to three digits: volume 7 shows as "007" after the
            // localized label.
            return new VolumeReceived
            {
                Description = $"{TextSource.GetText("Label_Item_Volume")} {volumeNumber:000}",
                ServiceNumber = serviceNumber,
                Reference = volumeReference,
                IsSelected = false,
                Number = volumeNumber
            };
        }

        /// <summary>
        /// Builds the "read/total" text, e.g. 3 read of 5 gives "3/5" followed by the localized
        /// suffix.
        /// </summary>
        protected string GetGroupVolumeInfo(int volumesRead, int volumesTotal, bool isNonDocumented)
        {
            // When isNonDocumented is true the total is ignored, so 2 read with a total of 5 gives
            // "2/?".
            var volumes = isNonDocumented ? "?" : volumesTotal.ToString();

            return $"{volumesRead}/{volumes} {TextSource.GetText("Label_Item_Volumes_Valorization")}";
        }

        public abstract string GetPageTitle();

        public abstract string GetHint();

        public abstract Task SaveExecutionAsync();

        public abstract bool ValidateBarcode(string barcode);

        public abstract Task<(bool Success, string ServiceNumber, int VolumeNumber)> AddVolumeAsync(string barcode);

        public abstract Task DeleteVolumesAsync(System.Collections.Generic.IEnumerable<VolumeReceived> selectedVolumes);

        public abstract System.Collections.Generic.IEnumerable<VolumeReceived> GetVolumesReceived(string serviceNumber);

        /// <summary>
        /// Per-service entry point; an implementation finds its read and total counts and passes
        /// them to the protected overload for formatting.
        /// </summary>
        public abstract string GetGroupVolumeInfo(string serviceNumber);
    }
}
