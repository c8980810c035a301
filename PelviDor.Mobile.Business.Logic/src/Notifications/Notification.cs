/*
 * Defines the message types the business layer posts through the notification plugin to signal
 * configuration, download, upload, execution, schedule, task and user events. Most are one-way
 * messages that only announce an event; some carry data set in the constructor and kept read-only
 * by private setters. NotificationUpdateMessage is the only two-way message, and
 * NotificationUpdateResultMessage is a result type whose flags the receiver sets. Several
 * constructors pass a null sender to the base class.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Configuration;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Messaging;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Configuration;
using JalvaNex.Plugins.Notification.Messages.Base;
using PelviDor.Mobile.Business.Logic.Operation;

namespace PelviDor.Mobile.Business.Logic.Notifications
{
    /// <summary>
    /// Carries two flags, one for lists and one for assignments, telling whether each barcode type
    /// is continuous; both are fixed at construction.
    /// </summary>
    public class NotificationConfigurationBarcodeTypeChangedMessage : NotificationOneWayMessage
    {
        public bool IsListsBarcodeTypeContinous { get; private set; }

        public bool IsAssignmentsBarcodeTypeContinous { get; private set; }

        public NotificationConfigurationBarcodeTypeChangedMessage(object sender, bool isListsBarcodeTypeContinous, bool isAssignmentsBarcodeTypeContinous) : base(sender)
        {
            IsListsBarcodeTypeContinous = isListsBarcodeTypeContinous;
            IsAssignmentsBarcodeTypeContinous = isAssignmentsBarcodeTypeContinous;
        }
    }

    public class NotificationConfigurationsChangedMessage : NotificationOneWayMessage
    {
        public NotificationConfigurationsChangedMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationDownloadCompletedMessage : NotificationOneWayMessage
    {
        public bool HasChanges { get; private set; }

        public bool HasErrors { get; private set; }

        public IGeneralConfiguration GeneralConfiguration { get; }

        /// <summary>
        /// Posted without a sender; the flags and the configuration are fixed once the message is
        /// built.
        /// </summary>
        public NotificationDownloadCompletedMessage(bool hasChanges, bool hasErrors, IGeneralConfiguration generalConfiguration) : base(null)
        {
            this.HasChanges = hasChanges;
            this.HasErrors = hasErrors;
            // A null configuration throws ArgumentNullException, so receivers can read
            // GeneralConfiguration without a null check.
            this.GeneralConfiguration = generalConfiguration ?? throw new ArgumentNullException(nameof(generalConfiguration));
        }
    }

    /// <summary>
    /// Carries no data and no sender; receivers learn only that a download began.
    /// </summary>
    public class NotificationDownloadStartedMessage : NotificationOneWayMessage
    {
        public NotificationDownloadStartedMessage() : base(null)
        {
        }
    }

    public class NotificationExecutionChangedMessage : NotificationOneWayMessage
    {
        public ExecutionChangedActionEnum Action { get; private set; }
        public bool PaymentCanceled { get; private set; }

        public ServicePickTypeEnum PickType { get; private set; }

        public Dictionary<string, string> ChangedServicesIds { get; private set; }

        public Dictionary<string, string> RemainingServicesIds { get; private set; }

        /// <summary>
        /// Internal, so only this assembly can create it; the id lists are turned into dictionaries
        /// keyed by id with empty values.
        /// </summary>
        internal NotificationExecutionChangedMessage(object sender, ExecutionChangedActionEnum action, bool paymentCanceled, ServicePickTypeEnum pickType, List<string> changedServiceIds, List<string> remainingServiceIds) : base(sender)
        {
            // PaymentCanceled, Action and PickType are stored as they are passed; only the id
            // lists are converted.
            this.PaymentCanceled = paymentCanceled;
            this.Action = action;
            this.PickType = pickType;
            // ToDictionary throws ArgumentNullException for a null list and ArgumentException on a
            // duplicate id, so each list must hold distinct ids; for example ["a", "b"] becomes
            // a→"" and b→"".
            this.ChangedServicesIds = changedServiceIds.ToDictionary(k => k, v => "");
            this.RemainingServicesIds = remainingServiceIds.ToDictionary(k => k, v => "");
        }
    }

    public class NotificationExecutionUpdatedMessage : NotificationOneWayMessage
    {
        public NotificationExecutionUpdatedMessage() : base(null)
        {
        }
    }

    public class NotificationFilesUploadCompleteMessage : NotificationOneWayMessage
    {
        public NotificationFilesUploadCompleteMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationFilesUploadErrorMessage : NotificationOneWayMessage
    {
        public List<string> Files { get; private set; }

        /// <summary>
        /// The logs parameter is exposed as Files and the list reference itself is kept, so later
        /// changes to that list by the sender show through.
        /// </summary>
        public NotificationFilesUploadErrorMessage(object sender, List<string> logs) : base(sender)
        {
            Files = logs;
        }
    }

    public class NotificationGeneralConfigurationLoadedMessage : NotificationOneWayMessage
    {
        public NotificationGeneralConfigurationLoadedMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationGroupItemExpandChangedMessage : NotificationOneWayMessage
    {
        public NotificationGroupItemExpandChangedMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationInvalidTerminalMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Value has a public setter, so it can still be changed after the message is built.
        /// </summary>
        public TerminalValidationEnum Value { get; set; }

        public NotificationInvalidTerminalMessage(TerminalValidationEnum value) : base(null)
        {
            Value = value;
        }
    }
    public class NotificationMenuOptionsUpdatedMessage : NotificationOneWayMessage
    {
        public NotificationMenuOptionsUpdatedMessage(object sender) : base(sender)
        {
        }
    }

    /// <summary>
    /// No sender and no payload; it only marks that messages were downloaded.
    /// </summary>
    public class NotificationMessagesDownloadedMessage : NotificationOneWayMessage
    {
        public NotificationMessagesDownloadedMessage() : base(null)
        {
        }
    }

    public class NotificationRefreshServiceGpsLocationMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// A public field rather than a property; it holds the caller's list reference as given,
        /// including null.
        /// </summary>
        public List<ServiceGpsLocation> ServiceGpsLocationList;

        public NotificationRefreshServiceGpsLocationMessage(object sender, List<ServiceGpsLocation> serviceGpsLocationList) : base(sender)
        {
            ServiceGpsLocationList = serviceGpsLocationList;
        }
    }

    public class NotificationSchedulesChangedMessage : NotificationOneWayMessage
    {
        public NotificationSchedulesChangedMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationServerChannelChangedMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// Publicly settable, and a null channel info passes through unchecked.
        /// </summary>
        public ServerChannelInfo SelectedServerChannelInfo { get; set; }

        public NotificationServerChannelChangedMessage(ServerChannelInfo serverChannelInfo) : base(null)
        {
            this.SelectedServerChannelInfo = serverChannelInfo;
        }
    }

    public class NotificationServiceListDefintionsChangedMessage : NotificationOneWayMessage
    {
        public NotificationServiceListDefintionsChangedMessage(object sender) : base(sender)
        {
        }
    }

    public class NotificationServicesAreOverdueMessage : NotificationOneWayMessage
    {
        public IEnumerable<ServiceEntity> OverdueServices { get; private set; }

        public NotificationServicesAreOverdueMessage(object sender, IEnumerable<ServiceEntity> overdueServices) : base(sender)
        {
            // A null collection becomes an empty sequence, so receivers can enumerate
            // OverdueServices without a null check.
            this.OverdueServices = overdueServices ?? Enumerable.Empty<ServiceEntity>();
        }
    }

    public class NotificationServicesChangedMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// The sender defaults to null, so the message can be created with no arguments.
        /// </summary>
        public NotificationServicesChangedMessage(object sender = null) : base(sender)
        {
        }
    }

    public class NotificationTasksAreOverdueMessage : NotificationOneWayMessage
    {
        public IEnumerable<Message> OverdueTasks { get; private set; }

        public NotificationTasksAreOverdueMessage(object sender, IEnumerable<Message> overdueTasks) : base(sender)
        {
            // Unlike OverdueServices above, a null here is kept, so OverdueTasks can be null.
            this.OverdueTasks = overdueTasks;
        }
    }

    public class NotificationTasksChangedMessage : NotificationOneWayMessage
    {
        /// <summary>
        /// As with the services-changed message, the sender is optional.
        /// </summary>
        public NotificationTasksChangedMessage(object sender = null) : base(sender)
        {
        }
    }

    public class NotificationUnauthorizedUserMessage : NotificationOneWayMessage
    {
        public string Message { get; set; }

        /// <summary>
        /// Message defaults to an empty string and can be replaced later through its public setter.
        /// </summary>
        public NotificationUnauthorizedUserMessage(string message = "") : base(null)
        {
            Message = message;
        }
    }

    public class NotificationUpdateMessage : NotificationTwoWayMessage
    {
        public bool IsOptional { get; private set; }
        public string ShortVersion { get; set; }
        public string VersionInfoURL { get; set; }

        /// <summary>
        /// Only IsOptional is set here; ShortVersion and VersionInfoURL stay null until the poster
        /// assigns them.
        /// </summary>
        public NotificationUpdateMessage(object sender, bool isOptional) : base(sender)
        {
            this.IsOptional = isOptional;
        }
    }

    /// <summary>
    /// A plain result object with two settable flags that are false until set; it derives from
    /// neither message base class.
    /// </summary>
    public class NotificationUpdateResultMessage : INotificationResult
    {
        public bool ShowNotes { get; set; }

        public bool ExecuteUpdate { get; set; }
    }

    public class NotificationUploadCompletedMessage : NotificationOneWayMessage
    {
        public bool HasError { get; private set; }

        /// <summary>
        /// Posted without a sender; its single flag reports whether the upload ended with an error.
        /// </summary>
        public NotificationUploadCompletedMessage(bool hasError) : base(null)
        {
            HasError = hasError;
        }
    }

    public class NotificationUploadStartedMessage : NotificationOneWayMessage
    {
        public NotificationUploadStartedMessage() : base(null)
        {
        }
    }

    public class NotificationUserLoggedInMessage : NotificationOneWayMessage
    {
        public bool UserChanged { get; private set; }

        public NotificationUserLoggedInMessage(object sender, bool userChanged) : base(sender)
        {
            this.UserChanged = userChanged;
        }
    }
}
