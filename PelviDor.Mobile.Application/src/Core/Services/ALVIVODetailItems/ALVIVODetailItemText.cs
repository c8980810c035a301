/*
 * Backs a free-text field whose every change to Value reruns validation against a minimum length
 * and an optional regular expression. The outcome is stored as an error code in ErrorMessage, and
 * then the OnSetValue callback runs. When VisibleCondition is set, the field starts hidden and
 * listens for list-selection notifications. A matching selection shows the field, while any other
 * selection in the same list hides it and clears its text. IsValid reads the stored error code
 * rather than rechecking, and Dispose drops the notification subscription.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using MvvmCross;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    public class ALVIVODetailItemText : ALVIVODetailItem
    {
        #region Properties

        private const string ERROR_REGEX = "ErrorRegex";
        private const string ERROR_MINLENGTH = "ErrorMinLength";

        private string _value = "";
        private string _hint = "";
        /// <summary>
        /// Defaults to Int32.MinValue, so no text length fails the minimum check until a real
        /// minimum is set; MaxLength is exposed for binding but not checked in OntextChanged.
        /// </summary>
        private int _minLength = Int32.MinValue;
        private int _maxLength = Int32.MaxValue;
        private string _barcodes = "";
        private string _regex = "";
        private string _visibleCondition = "";

        private INotificationService _notificationManager;

        /// <summary>
        /// Resolved from the MvvmCross IoC container on first use and cached for later calls,
        /// including the unsubscribe in Dispose.
        /// </summary>
        protected INotificationService NotificationManager =>
            _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

        /// <summary>
        /// Compiled once in the constructor from the pattern held at that moment; assigning Regex
        /// afterwards does not rebuild it.
        /// </summary>
        private Regex _regularExpression;

        #endregion

        #region Public Properties

        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);
                    // Validation runs after the change notification, so ErrorMessage and the
                    // OnSetValue callback follow every edit that actually changes the text.
                    OntextChanged();
                }
            }
        }

        public string Hint
        {
            get => _hint;
            set
            {
                if (_hint != value)
                {
                    _hint = value;
                    RaisePropertyChanged(() => Hint);
                }
            }
        }

        public int MinLength
        {
            get => _minLength;
            set
            {
                if (_minLength != value)
                {
                    _minLength = value;
                    RaisePropertyChanged(() => MinLength);
                }
            }
        }

        public int MaxLength
        {
            get => _maxLength;
            set
            {
                if (_maxLength != value)
                {
                    _maxLength = value;
                    RaisePropertyChanged(() => MaxLength);
                }
            }
        }

        public string Barcodes
        {
            get => _barcodes;
            set
            {
                if (_barcodes != value)
                {
                    _barcodes = value;
                    RaisePropertyChanged(() => Barcodes);
                }
            }
        }

        public string Regex
        {
            get => _regex;
            set
            {
                if (_regex != value)
                {
                    _regex = value;
                    RaisePropertyChanged(() => Regex);
                }
            }
        }

        public string VisibleCondition
        {
            get => _visibleCondition;
            set
            {
                if (_visibleCondition != value)
                {
                    _visibleCondition = value;
                    RaisePropertyChanged(() => VisibleCondition);
                }
            }
        }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                // Always raises a notification, even when the same code is assigned again.
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public IEnumerable<StateParameterValues> AllStateParameterValues { get; }

        #endregion

        public ALVIVODetailItemText(string anomalyType, Dictionary<string, string> settings, Action onSetValue, IEnumerable<StateParameterValues> allStateParameterValues) :
            base(anomalyType, settings)
        {
            OnSetValue = onSetValue;

            if (!string.IsNullOrEmpty(_regex))
            {
                _regularExpression = new Regex(_regex);
            }

            // Sets the initial error state for the empty starting text and calls OnSetValue, which
            // was assigned just above.
            OntextChanged();

            if (!string.IsNullOrEmpty(VisibleCondition))
            {
                // The token is kept so Dispose can unsubscribe; the field stays hidden until a
                // matching selection arrives.
                _submitToken = NotificationManager.Subscribe<NotificationDetailItemListSelectedMessage>(OnDetailItemListSelected);
                Visible = false;
            }

            // A null collection throws ArgumentNullException; OnDetailItemListSelected needs it to
            // look up the selected option's code.
            AllStateParameterValues = allStateParameterValues ?? throw new ArgumentNullException(nameof(allStateParameterValues));
        }

        private SubscriptionToken _submitToken;

        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            return new List<AnomalyItemOutput>
            {
                new AnomalyItemOutput {Output = Value, ParameterName = Parameter, Type = AnomalyType}
            };
        }

        public override bool IsValid()
        {
            // A hidden field never blocks validation, whatever its text.
            if (!Visible)
            {
                return true;
            }
            // Only the minimum-length code makes the field invalid. A regex mismatch leaves
            // ERROR_REGEX in ErrorMessage for display but still passes.
            return ErrorMessage.IsNullOrEmpty() || ErrorMessage == ERROR_REGEX;
        }

        void OntextChanged()
        {
            // With MinLength 3, "ab" sets ERROR_MINLENGTH and "abc" clears the error.
            if (_value.Length < MinLength)
            {
                ErrorMessage = ERROR_MINLENGTH;
            }
            else
            {
                ErrorMessage = null;
            }

            // When a pattern exists, its result replaces the length outcome: a match clears
            // ErrorMessage and a mismatch sets ERROR_REGEX, so the stored code then reflects the
            // pattern check alone.
            if (_regularExpression != null)
            {
                if (_regularExpression.IsMatch(_value))
                {
                    ErrorMessage = null;
                }
                else
                {
                    ErrorMessage = ERROR_REGEX;
                }
            }

            OnSetValue();
        }

        private Task OnDetailItemListSelected(NotificationDetailItemListSelectedMessage msg)
        {
            var id = GetVisibleConditionId();
            // Only selections from the list whose id appears before the dot in VisibleCondition
            // affect this field.
            if (msg.Id == id)
            {
                // First throws InvalidOperationException when no entry's Name equals the selected
                // OptionID.
                var value = AllStateParameterValues
                    .Where(a => a.Name == msg.OptionID)
                    .First().ValueCode.ToString();

                // With VisibleCondition "Status.2", a message for "Status" whose option has
                // ValueCode 2 shows the field; ValueCode 3 hides it.
                Visible = this.VisibleCondition == msg.Id + "." + value;
                // Hiding clears the text through the Value setter, which reruns validation and
                // OnSetValue if the text was not already empty.
                Value = Visible ? Value : "";
            }

            return Task.FromResult(true);
        }

        private string GetVisibleConditionId()
        {
            if (string.IsNullOrWhiteSpace(VisibleCondition))
                return "";
            // A condition with no dot yields the whole string as the id.
            return VisibleCondition.Split('.').FirstOrDefault();
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (!disposing)
            {
                return;
            }

            // The token is set to null after unsubscribing, so a second Dispose call does nothing
            // more.
            if (_submitToken != null)
            {
                NotificationManager.Unsubscribe(_submitToken);
                _submitToken = null;
            }
        }
    }
}
