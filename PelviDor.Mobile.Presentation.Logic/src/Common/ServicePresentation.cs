/*
 * Bindable view model for one service in a list. Most properties keep a backing field and raise
 * change notifications only on a real change, and some setters also refresh derived properties or
 * recompute values. Parent, the business entity behind the row, drives Order, CanBeDeleted, the
 * time limit, the additional-info lines and the call operation type. The Initialize overloads fill
 * fields directly without notifications. SetAditionalInfo then evaluates the configured field
 * expressions against Parent to build the additional-info list. The dialer, color manager,
 * notification service and dispatcher are resolved lazily from the MvvmCross container and cached
 * in fields.
 */
using PelviDor.Mobile.Busines.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.MobileOperations;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Operation.Services.Lists;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Plugins.PhoneCall;
using PelviDor.Mobile.Presentation.Logic.Notifications;
using PelviDor.Mobile.Presentation.Logic.Services;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace PelviDor.Mobile.Presentation.Logic.Common
{
    public class ServicePresentation : Model, IServicePresentation
    {
        private string _category;
        public string Category
        {
            get => this._category;
            set
            {
                if (this._category != value)
                {
                    this._category = value;

                    this.RaisePropertyChanged(nameof(this.Category));
                    // ColorConfiguration is computed from Category, so bindings on it are
                    // refreshed here as well.
                    this.RaisePropertyChanged(nameof(this.ColorConfiguration));
                }
            }
        }

        private string _info1;
        public string Info1
        {
            get => this._info1;
            set
            {
                if (this._info1 != value)
                {
                    this._info1 = value;
                    this.RaisePropertyChanged(nameof(this.Info1));
                }
            }
        }

        private string _info2;
        public virtual string Info2
        {
            get => this._info2;
            set
            {
                if (this._info2 != value)
                {
                    this._info2 = value;
                    this.RaisePropertyChanged(nameof(this.Info2));
                }
            }
        }

        private string _info3;
        public string Info3
        {
            get => this._info3;
            set
            {
                if (this._info3 != value)
                {
                    this._info3 = value;
                    this.RaisePropertyChanged(nameof(this.Info3));
                }
            }
        }

        private string _id;
        public string Id
        {
            get => this._id;
            set
            {
                if (this._id != value)
                {
                    this._id = value;
                    this.RaisePropertyChanged(nameof(this.Id));
                }
            }
        }

        private ServiceTypeEnum _type;
        public ServiceTypeEnum Type
        {
            get => this._type;
            set
            {
                if (this._type != value)
                {
                    this._type = value;
                    this.RaisePropertyChanged(nameof(this.Type));
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => this._isSelected;
            set
            {
                if (this._isSelected != value)
                {
                    this._isSelected = value;
                    this.RaisePropertyChanged(nameof(this.IsSelected));

                    // Each real change publishes a selection-changed message on the "DEFAULT"
                    // channel, with this item as both sender and payload. The returned task is not
                    // awaited, so the setter does not wait for delivery.
                    this.NotificationManager.PublishAsync(new NotificationServicePresentationSelectionChangedMessage(this, this), "DEFAULT");
                }
            }
        }

        private bool _isUnread;
        public bool IsUnread
        {
            get => this._isUnread;
            set
            {
                if (this._isUnread != value)
                {
                    this._isUnread = value;
                    this.RaisePropertyChanged(nameof(this.IsUnread));
                }
            }
        }

        private string _imageId;
        public string ImageId
        {
            get => this._imageId;
            set
            {
                if (this._imageId != value)
                {
                    this._imageId = value;
                    this.RaisePropertyChanged(nameof(this.ImageId));
                    // ServiceImageResourcePath is looked up by ImageId, so it is refreshed along
                    // with it.
                    this.RaisePropertyChanged(nameof(this.ServiceImageResourcePath));
                }
            }
        }

        private int _order;
        public int Order
        {
            // Once Parent is set, its Order is returned and the stored value is ignored. Setting
            // Order still updates the field and notifies, but the getter keeps returning
            // Parent.Order.
            get
            {
                if (this.Parent != null)
                {
                    return this.Parent.Order;
                }
                else
                {
                    return _order;
                }
            }
            set
            {
                if (this._order != value)
                {
                    this._order = value;
                    this.RaisePropertyChanged(nameof(this.Order));
                }
            }
        }

        private string _location;
        public string Location
        {
            get => this._location;
            set
            {
                if (this._location != value)
                {
                    this._location = value;
                    this.RaisePropertyChanged(nameof(this.Location));
                }
            }
        }

        private string _volumesInfo;
        public string VolumesInfo
        {
            get => this._volumesInfo;
            set
            {
                if (this._volumesInfo != value)
                {
                    this._volumesInfo = value;
                    this.RaisePropertyChanged(nameof(this.VolumesInfo));
                }
            }
        }

        private ServiceEntity _parent;
        public ServiceEntity Parent
        {
            get => this._parent;
            // No notification is raised here, even though Order, CanBeDeleted, the time limit and
            // the additional info all read Parent.
            set
            {
                this._parent = value;
            }
        }

        public bool CanBeDeleted
        {
            // True only for a non-documented parent whose last change did not come from
            // synchronization; without a parent the row is never deletable.
            get
            {
                if (this.Parent == null)
                {
                    return false;
                }
                else
                {
                    return (this.Parent.IsNonDocumented()) && (this.Parent.LastChangeSource != LastChangeSourceEnum.Synchronization);
                }
            }
        }
        private string _completionTriesInfo;
        public string CompletionTriesInfo
        {
            get => this._completionTriesInfo;
            set
            {
                if (this._completionTriesInfo != value)
                {
                    this._completionTriesInfo = value;
                    this.RaisePropertyChanged(nameof(this.CompletionTriesInfo));
                }
            }
        }

        private string _timeLimit;
        public string TimeLimit
        {
            get => this._timeLimit;
            set
            {
                if (this._timeLimit != value)
                {
                    this._timeLimit = value;
                    this.RaisePropertyChanged(nameof(this.TimeLimit));
                }
            }
        }

        private int _volumes;
        public int Volumes
        {
            get => this._volumes;
            set
            {
                if (this._volumes != value)
                {
                    this._volumes = value;
                    this.RaisePropertyChanged(nameof(this.Volumes));
                }
            }
        }

        private ServicesOrderEnum _orderType;
        public ServicesOrderEnum OrderType
        {
            get => this._orderType;
            set
            {
                if (this._orderType != value)
                {
                    this._orderType = value;
                    this.RaisePropertyChanged(nameof(this.OrderType));
                    // The time-limit text depends on the order type, so it is recomputed on each
                    // change.
                    this.SetTimeLimit();
                }
            }
        }

        private List<ServiceListFieldsConfigSetting> _selectedServicesFields;

        public List<ServiceListFieldsConfigSetting> SelectedServicesFields
        {
            get => this._selectedServicesFields;
            set
            {
                if (this._selectedServicesFields != value)
                {
                    this._selectedServicesFields = value;
                    this.RaisePropertyChanged(nameof(this.SelectedServicesFields));
                    // TimeLimit is recomputed whenever a different list instance is assigned;
                    // edits inside the same list do not reach this setter.
                    SetTimeLimit();
                }
            }
        }

        private bool _isLate;
        public bool IsLate
        {
            get => this._isLate;
            set
            {
                if (this._isLate != value)
                {
                    this._isLate = value;
                    this.RaisePropertyChanged(nameof(this.IsLate));
                }
            }
        }

        private double? _latitud;
        public double? Latitud
        {
            get => this._latitud; set
            {
                if (this._latitud != value)
                {
                    this._latitud = value;
                    this.RaisePropertyChanged(nameof(this.Latitud));
                    // HasGpsLocation is derived from the coordinates, so it is refreshed with
                    // them.
                    this.RaisePropertyChanged(nameof(this.HasGpsLocation));
                }
            }
        }

        private double? _longitud;
        public double? Longitud
        {
            get => this._longitud; set
            {
                if (this._longitud != value)
                {
                    this._longitud = value;
                    this.RaisePropertyChanged(nameof(this.Longitud));
                    this.RaisePropertyChanged(nameof(this.HasGpsLocation));
                }
            }
        }

        /// <summary>
        /// Only the latitude is checked, so a latitude with no longitude still counts as having a
        /// location.
        /// </summary>
        public bool HasGpsLocation { get => this.Latitud != null ? Latitud.HasValue : false; }

        private ObservableCollection<AditionalInfo> _aditionalInfoList;
        public ObservableCollection<AditionalInfo> AditionalInfoList
        {
            get => _aditionalInfoList;
            set
            {
                if (this._aditionalInfoList != value)
                {
                    this._aditionalInfoList = value;
                    this.RaisePropertyChanged(nameof(this.AditionalInfoList));
                }
            }
        }

        private string _barcode = string.Empty;

        public string Barcode
        {
            get
            {
                return _barcode;
            }
            set
            {
                if (this._barcode != value)
                {
                    this._barcode = value;
                }
            }
        }

        public bool AllowsMultipleServicesSelected { get; set; }

        public bool AllowMultipleServiceWithDocumentCapture { get; set; }

        public bool HasDocumentCapture { get; set; }

        /// <summary>
        /// On first access the service is resolved from the container and stored in the field, and
        /// later accesses reuse the stored instance.
        /// </summary>
        protected IPhoneCall PhoneCallManager => this._phoneCallManager ?? (this._phoneCallManager = Mvx.IoCProvider.Resolve<IPhoneCall>());

        public IColorManager ColorManager => this._colorManager ?? (this._colorManager = Mvx.IoCProvider.Resolve<IColorManager>());

        /// <summary>
        /// Recomputed on every read from the color manager for the current Category.
        /// </summary>
        public ColorConfiguration ColorConfiguration => this.ColorManager.GetColorConfiguration(this.Category);

        protected JalvaNex.Plugins.Notification.INotificationService NotificationManager =>
            this._notificationManager ?? (this._notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

        public ServicePresentation()
        {
            // The command is created once in the constructor, so views bind to one stable
            // instance.
            this._phoneCallCommand = new MvxCommand(this.OnPhoneCall);
        }

        private IPhoneCall _phoneCallManager;
        private IColorManager _colorManager;
        private INotificationService _notificationManager;
        private IMvxMainThreadAsyncDispatcher _mainThreadAsyncDispatcher;

        /// <summary>
        /// Maps ImageId to an image resource path through the shared mapping in Constants.
        /// </summary>
        public string ServiceImageResourcePath => Constants.ServicesImageMapping[this.ImageId];

        public string AditionalInfo { get; set; }

        /// <summary>
        /// Info3 is used as the phone number, so calling is offered only when it has text.
        /// </summary>
        public bool PhoneCallAvailable => !this.Info3.IsNullOrEmpty();

        protected IMvxMainThreadAsyncDispatcher MainThreadAsyncDispatcher =>
            this._mainThreadAsyncDispatcher ?? (this._mainThreadAsyncDispatcher = Mvx.IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>());

        private readonly ICommand _phoneCallCommand;
        public ICommand PhoneCallCommand
        {
            get => this._phoneCallCommand;
        }

        /// <summary>
        /// Runs as a command handler, so any failure is caught and logged here instead of escaping
        /// from an async void method.
        /// </summary>
        private async void OnPhoneCall()
        {
            try
            {
                if (this.PhoneCallAvailable)
                {
                    // The dialer's result is stored as the call duration and converted to a long
                    // for the operation model, together with the number and this service's Id.
                    var drationSeconds = await this.PhoneCallManager.MakePhoneCallAsync(this.Info3);

                    var operationType = this.GetCallOperationType();

                    var model = new MobileOperationCallMadeModel
                    {
                        CallDuration = Convert.ToInt64(drationSeconds),
                        PhoneNumber = this.Info3,
                        ServiceNumber = this.Id,
                    };
                    // Each call is recorded as a new mobile operation under a freshly generated
                    // Guid.
                    await MobileOperationsFactory.ProcessOperationAsync(operationType, model, Guid.NewGuid());
                }
            }
            catch (Exception ex)
            {
                await LoggingManager.Instance.ErrorAsync(ex);
            }
        }

        /// <summary>
        /// Builds the additional-info lines from the configured fields. For each field that
        /// applies, it evaluates the field's binding expressions against Parent, fills the values
        /// into the field's display format, and keeps the line with an optional icon if the text is
        /// not empty. A step trace is collected in logText and logged with any exception before
        /// rethrowing, so a failure report shows which field and parameter were being processed.
        /// </summary>
        public void SetAditionalInfo()
        {
            var aditionalInfoList = new List<AditionalInfo>();
            var logText = new StringBuilder();
            logText.AppendLine("SetAditionalInfo init.");

            try
            {
                if (this._selectedServicesFields == null)
                {
                    // With no configured fields the method returns early, and AditionalInfoList
                    // keeps whatever value it had before.
                    return;
                }

                foreach (var filter in this._selectedServicesFields)
                {
                    logText.AppendLine($"SetAditionalInfo Init filter ID: {filter.Id}.");

                    var additionalInfoParam = "";

                    // A field is skipped for a non-documented parent unless the field applies to
                    // non-documented services.
                    if (!this.Parent.IsNonDocumented() || filter.ApplyToNonDocumented)
                    {
                        logText.AppendLine($"SetAditionalInfo get parameters");

                        // If the Common bindings have entries they are used for any service type;
                        // otherwise the Delivery or Picking bindings are chosen by the parent's
                        // type.
                        var parameters = filter?.Bindings?.Common?.SafeCount() > 0 ? this.Parent.IsDeliveryType() ? filter?.Bindings?.Common : filter?.Bindings?.Common : this.Parent.IsDeliveryType() ? filter?.Bindings?.Delivery : filter?.Bindings?.Picking;
                        var fieldDisplayValueParams = new List<string>();

                        // A field with no bindings for this case adds no line.
                        if (parameters != null)
                        {
                            foreach (var value in parameters)
                            {
                                logText.AppendLine($"SetAditionalInfo parameter: {value}");

                                fieldDisplayValueParams.Add(this.GetFieldDisplayValue(value));

                                logText.AppendLine($"SetAditionalInfo parameter: {value} end GetFieldDisplayValue");
                            }

                            logText.AppendLine($"SetAditionalInfo DisplayFormat: {filter.DisplayFormat[0].Value}");

                            // Only the first display format entry is used, and the evaluated
                            // values fill its placeholders in order. For example, format "{0}
                            // ({1})" with values "Box" and "3" gives "Box (3)", which is then
                            // trimmed.
                            additionalInfoParam = string.Format(filter.DisplayFormat[0].Value, fieldDisplayValueParams.ToArray()).SafeTrim();

                            var iconName = "";

                            if (!string.IsNullOrEmpty(filter.IconName))
                            {
                                // The icon is evaluated only when the field names an icon
                                // expression; otherwise it stays empty.
                                iconName = this.GetIconName(filter.IconName);
                            }

                            // Lines that are empty after formatting and trimming are dropped, for
                            // example when the format is a single placeholder whose value
                            // evaluated to empty text.
                            if (!string.IsNullOrEmpty(additionalInfoParam))
                            {
                                aditionalInfoList.Add(new AditionalInfo { Info = additionalInfoParam, IconName = iconName });
                            }
                        }
                        logText.AppendLine($"SetAditionalInfo end filter ID: {filter.Id}.");
                    }
                }

                // The whole collection is replaced, so bindings see one property change instead of
                // per-item updates.
                this.AditionalInfoList = new ObservableCollection<AditionalInfo>(aditionalInfoList); ;
                logText.AppendLine("SetAditionalInfo end.");

            }
            catch (Exception ex)
            {
                // The logging task is discarded, not awaited, and the original exception is
                // rethrown with its stack trace kept.
                _ = LoggingManager.Instance.ErrorAsync(ex, logText.ToString());
                throw;
            }
        }

        /// <summary>
        /// Evaluates the icon expression against Parent through the expression evaluator; an
        /// unsuccessful evaluation yields an empty name rather than an error.
        /// </summary>
        private string GetIconName(string iconExpression)
        {
            StringBuilder logText = new StringBuilder();
            try
            {
                logText.AppendLine("GetIconName init.");

                var iconName = "";
                var iconResult = Mvx.IoCProvider.Resolve<IServiceExpressionEvaluator>().GetIconName(iconExpression, this.Parent);

                if (iconResult.Successful)
                {
                    iconName = iconResult.Result;
                }

                logText.AppendLine("GetIconName end.");

                return iconName;
            }
            catch (Exception ex)
            {
                _ = LoggingManager.Instance.ErrorAsync(ex, logText.ToString());
                throw;
            }
        }

        /// <summary>
        /// Evaluates one binding expression against Parent and the current OrderType. An
        /// unsuccessful evaluation gives an empty string, which then fills its format slot as empty
        /// text.
        /// </summary>
        private string GetFieldDisplayValue(string filterText)
        {
            StringBuilder logText = new StringBuilder();

            try
            {
                logText.AppendLine("GetFieldDisplayValue init.");

                string additionalInfoValue = "";
                var getValueResult = Mvx.IoCProvider.Resolve<IServiceExpressionEvaluator>().GetValue(filterText, this.Parent, this.OrderType);

                if (getValueResult.Successful)
                {
                    additionalInfoValue = getValueResult.Result;
                }

                logText.AppendLine("GetFieldDisplayValue end.");

                return additionalInfoValue;
            }
            catch (Exception ex)
            {
                _ = LoggingManager.Instance.ErrorAsync(ex, logText.ToString());
                throw;
            }
        }

        public void SetTimeLimit()
        {
            // Passes true to the parent's formatter for every order type except Unread, and
            // assigns through the TimeLimit setter so bindings are notified of a change.
            this.TimeLimit = this.Parent.GetTimeLimitFormatted(this.OrderType != ServicesOrderEnum.Unread);
        }

        /// <summary>
        /// Fields are written directly, so no property-change notifications or selection messages
        /// fire during setup. Only TimeLimit is computed at the end, through SetTimeLimit, from
        /// Parent and the given order type.
        /// </summary>
        public void Initialize(string category, string completionTriesInfo, string id, string imageId, string info1, string info2, string info3, bool isUnread, string location, ServiceTypeEnum serviceType, int volumes, List<ServiceListFieldsConfigSetting> selectedServicesFields, ServicesOrderEnum orderType, double? latitud, double? longitud)
        {
            this._category = category;
            this._completionTriesInfo = completionTriesInfo;
            this._id = id;
            this._imageId = imageId;
            this._info1 = info1;
            this._info2 = info2;
            this._info3 = info3;
            this._isUnread = isUnread;
            this._location = location;
            this._type = serviceType;
            this._volumes = volumes;
            this._selectedServicesFields = selectedServicesFields;
            this._orderType = orderType;
            this._latitud = latitud;
            this._longitud = longitud;
            this.SetTimeLimit();
        }

        /// <summary>
        /// Takes already formatted values, including the time-limit and volumes text, and stores
        /// them without notifying or computing anything. IsSelected is set without publishing the
        /// selection message.
        /// </summary>
        public void Initialize(string category, string completionTriesInfo, string id, string imageId,
            string info1, string info2, string info3, bool isLate, bool isSelected, string timeLimit, string volumeInfo, double? latitud, double? longitud)
        {
            this._category = category;
            this._completionTriesInfo = completionTriesInfo;
            this._id = id;
            this._imageId = imageId;
            this._info1 = info1;
            this._info2 = info2;
            this._info3 = info3;
            this._isLate = isLate;
            this._isSelected = isSelected;
            this._timeLimit = timeLimit;
            this._volumesInfo = volumeInfo;
            this._latitud = latitud;
            this._longitud = longitud;
        }

        /// <summary>
        /// When Category matches the parent's source detail category, the call is recorded with the
        /// operation type that matches the parent's own delivery or picking type.
        /// </summary>
        private OperationTypeEnum GetCallOperationType()
        {

            if (this.Category == PresentationExtensions.GetSourceDetailCategory(this.Parent))
            {
                return this.Parent.IsDeliveryType() ? OperationTypeEnum.DeliveryCallInitiatedFromSourceList : OperationTypeEnum.PickingCallInitiatedFromSourceList;
            }
            else
            {
                return this.Parent.IsDeliveryType() ? OperationTypeEnum.PickingCallInitiatedFromSourceList : OperationTypeEnum.DeliveryCallInitiatedFromSourceList;
            }
        }
    }
}
