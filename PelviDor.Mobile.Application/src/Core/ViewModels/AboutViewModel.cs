/*
 * Fills the about screen with release details. Initialize starts a notify task that asks the
 * AppCenterManager service for release details, copies them into bindable text properties and then
 * shows the view. Each property setter raises PropertyChanged only when the value actually
 * changes. A command asks the same service to check for an update, and ToSize turns a byte count
 * into a chosen power-of-1024 unit.
 */
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Application.Core.Services;
using PelviDor.Mobile.Application.ViewModels.Base;
using MvvmCross.Commands;
using MvvmCross.ViewModels;
using Nito.AsyncEx;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.ViewModels
{
    public class AboutViewModel :PelviDorViewModel,
        IMvxViewModel<AboutParameters>
    {
        #region Enums

        /// <summary>
        /// The order of these members matters: each integer value is the power of 1024 that ToSize
        /// divides by (Byte = 0, KB = 1, MB = 2, and so on).
        /// </summary>
        public enum SizeUnits { Byte, KB, MB, GB, TB, PB, EB, ZB, YB };

        #endregion

        #region Attributes

        /// <summary>
        /// Holds the fetch started in Initialize, so the view can bind to its running, completed or
        /// faulted state.
        /// </summary>
        private MvxNotifyTask _getRelaseDetailsTaskNotifier;
        private string _iconUrl;
        private string _displayName;
        private string _shortVersion;
        private string _publicationInfo;
        private string _versionInfo;
        private string _releaseNotes;
        /// <summary>
        /// Stays false until the release fetch has returned, so the view can stay hidden while the
        /// fields are still empty.
        /// </summary>
        private bool _viewVisible;

        private readonly IMvxCommand _checkUpdateCommand;


        #endregion

        #region Properties

        public MvxNotifyTask GetRelaseDetailsTaskNotifier
        {
            get => _getRelaseDetailsTaskNotifier;
            private set => this.SetProperty(ref _getRelaseDetailsTaskNotifier, value);
        }

        public string IconUrl
        {
            get => this._iconUrl;
            set
            {
                if (_iconUrl != value)
                {
                    _iconUrl = value;
                    RaisePropertyChanged(() => IconUrl);
                }
            }
        }

        public string DisplayName
        {
            get => this._displayName;
            set
            {
                if (_displayName != value)
                {
                    _displayName = value;
                    RaisePropertyChanged(() => DisplayName);
                }
            }
        }

        public string ShortVersion
        {
            get => this._shortVersion;
            set
            {
                if (_shortVersion != value)
                {
                    _shortVersion = value;
                    RaisePropertyChanged(() => ShortVersion);
                }
            }
        }

        public string PublicationInfo
        {
            get => this._publicationInfo;
            set
            {
                if (_publicationInfo != value)
                {
                    _publicationInfo = value;
                    RaisePropertyChanged(() => PublicationInfo);
                }
            }
        }

        public string VersionInfo
        {
            get => this._versionInfo;
            set
            {
                if (_versionInfo != value)
                {
                    _versionInfo = value;
                    RaisePropertyChanged(() => VersionInfo);
                }
            }
        }

        public string ReleaseNotes
        {
            get => this._releaseNotes;
            set
            {
                if (_releaseNotes != value)
                {
                    _releaseNotes = value;
                    RaisePropertyChanged(() => ReleaseNotes);
                }
            }
        }

        public bool ViewVisible
        {
            get => _viewVisible;
            set
            {
                if (_viewVisible != value)
                {
                    _viewVisible = value;
                    RaisePropertyChanged(() => ViewVisible);
                }
            }
        }

        public IMvxCommand CheckUpdateCommand
        {
            get => _checkUpdateCommand;
        }
        #endregion
        #region Constructor

        public AboutViewModel(
            IServicesFacade servicesFacade) : base(servicesFacade)
        {
            _checkUpdateCommand = new MvxAsyncCommand(OnCheckCommandAsync);
        }

        #endregion

        #region Methods

        #region Public Methods

        /// <summary>
        /// The navigation parameter carries nothing this view model uses.
        /// </summary>
        public void Prepare(AboutParameters parameter)
        {
        }

        public override async Task Initialize()
        {
            await base.Initialize();

            Action<Exception> onCatchException = new Action<Exception>((exception) =>
            {
                this.OnGetReleaseDetailsException(exception);
            });

            // The fetch is started but not awaited, so Initialize returns at once; exceptions from
            // the task are passed to OnGetReleaseDetailsException instead of being rethrown.
            GetRelaseDetailsTaskNotifier =
                MvxNotifyTask.Create(() => this.GetReleaseDetailsAsync(), onCatchException);
        }


        private async Task GetReleaseDetailsAsync()
        {
            await this.DoWorkAsync(async () =>
            {
                var releaseDetails = await ServicesFacade.AppCenterManager.GetReleaseDetailsAsync();

                // For a null or unsuccessful result, every field keeps its previous value, but the
                // view is still made visible afterwards.
                if (releaseDetails != null && releaseDetails.Successful)
                {
                    // Fills UI fields
                    this.IconUrl = releaseDetails.Result.AppIconUrl;
                    this.DisplayName = releaseDetails.Result.AppDisplayName;
                    this.ShortVersion = string.Format(TextSource.GetText("Label_item_Version"), releaseDetails.Result.ShortVersion);
                    // DateTime.Parse uses the current culture and throws FormatException on text
                    // it cannot read; the parsed value is then rewritten as day/month/year with
                    // 24-hour time.
                    DateTime uploadedTime = DateTime.Parse(releaseDetails.Result.UploadedAt);
                    string strUploadedTime = uploadedTime.ToString("dd/MM/yyyy HH:mm");
                    // Example: a Size of 18550000 bytes divided by 1024^2 (1048576) gives 17.69,
                    // so the text reads "dd/MM/yyyy HH:mm |17.69 MB", with no space after the bar.
                    this.PublicationInfo = string.Format("{0} |{1} MB", strUploadedTime, ToSize(releaseDetails.Result.Size, SizeUnits.MB));//"16/11/2018 03:54 | 17.69 MB"
                    this.VersionInfo = string.Format(TextSource.GetText("Label_item_AboutVesionInfo"), releaseDetails.Result.MinOs);
                    this.ReleaseNotes = releaseDetails.Result.ReleaseNotes;
                }
                return;

            }, TextSource.GetText("Label_Message_RequestInformation"), false);
            // Reached whenever DoWorkAsync returns normally, whether or not the result was
            // successful.
            ViewVisible = true;
        }

        private void OnGetReleaseDetailsException(Exception exception)
        {
        }

        // Returns the human readable file size for an arbitrary, 64-bit file size 
       public static string ToSize(Int64 value, SizeUnits unit)
        {
            // The division is done in double and "0.00" rounds to two decimals using the current
            // culture's separator; for example, 1536 bytes in KB is 1536 / 1024^1 = 1.50.
            return (value / Math.Pow(1024, (Int64)unit)).ToString("0.00");

        }
        private async Task OnCheckCommandAsync()
        {
            await ServicesFacade.AppCenterManager.CheckForUpdateAsync();
        }

        #endregion

        #endregion
    }
}
