/*
 * Backs a field where the user picks one point from a list of PointCorner entries. Choosing an
 * option through SelectedOption reruns the mandatory check, which sets ErrorMessage and HasError,
 * and then calls the OnSetValue callback. GetOutput reports the chosen point as two entries, its
 * type and its code, under fixed parameter names instead of the item's own Parameter. IsValid
 * combines Mandatory with the presence of a selection and the stored error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using MvvmCross;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Notification;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems.ALVIVODetailItemsTypes
{
    public class AlvivoDetailItemPointList : ALVIVODetailItem
    {
        private INotificationService _notificationManager;
        protected INotificationService NotificationManager =>
            _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

        private string _pointType;
        private bool _mandatory;

        private string _hint;
        private string _value;
        private ObservableCollection<PointCorner> _options;
        private PointCorner _selectedOption;

        private string _errorMessage;
        private bool _hasError;

        public string PointType
        {
            get => _pointType;
            set
            {
                if (_pointType != value)
                {
                    _pointType = value;
                    RaisePropertyChanged(() => PointType);
                }
            }
        }

        public bool Mandatory
        {
            get => _mandatory;
            set
            {
                if (_mandatory != value)
                {
                    _mandatory = value;
                    RaisePropertyChanged(() => Mandatory);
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

        public string Value
        {
            get => _value;
            set
            {
                if (_value != value)
                {
                    _value = value;
                    RaisePropertyChanged(() => Value);

                    // Unlike the SelectedOption setter, this fires the callback only when one is
                    // assigned and the text actually changes.
                    OnSetValue?.Invoke();
                }
            }
        }

        public ObservableCollection<PointCorner> Options
        {
            get => _options;
            set
            {
                if (_options != value)
                {
                    _options = value;
                    RaisePropertyChanged(() => Options);
                }
            }
        }

        public PointCorner SelectedOption
        {
            get => _selectedOption;
            set
            {
                // There is no equality check, so assigning the same option again still notifies,
                // rechecks and calls OnSetValue.
                _selectedOption = value;
                RaisePropertyChanged(() => SelectedOption);
                // The check runs before OnSetValue so the owner sees the updated HasError and
                // ErrorMessage.
                Refresh();
                OnSetValue();
            }
        }

        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                if (_errorMessage != value)
                {
                    _errorMessage = value;
                    RaisePropertyChanged(() => ErrorMessage);
                }
            }
        }

        public bool HasError
        {
            get => _hasError;
            set
            {
                if (_hasError != value)
                {
                    _hasError = value;
                    RaisePropertyChanged(() => HasError);
                }
            }
        }

        /// <summary>
        /// Fixed parameter names under which GetOutput reports the point's type and code.
        /// </summary>
        private const string PointTypeOperation = "PointTypeOperation";
        private const string PointCodeOperation = "PointCodeOperation";

        public AlvivoDetailItemPointList(string anomalyType, Dictionary<string, string> settings, Action onSetValue,
            IEnumerable<PointCorner> options)
            : base(anomalyType, settings)
        {
            OnSetValue = onSetValue;
            // The given points are copied into a new collection, so later changes to the caller's
            // sequence are not seen here; a null sequence fails in ToList with
            // ArgumentNullException.
            Options = new ObservableCollection<PointCorner>(options.ToList());
        }

        /// <summary>
        /// Only the mandatory check runs unless a list is passed, in which case Options is replaced
        /// first.
        /// </summary>
        private void Refresh(List<PointCorner> options = null)
        {
            if (options != null)
            {
                Options = new ObservableCollection<PointCorner>(options);
            }

            if (Mandatory)
            {
                // A selection whose name equals the Hint text counts as no choice. For example, if
                // the hint and an entry are both named "Select a point", choosing that entry puts
                // a mandatory field in error.
                if (string.IsNullOrEmpty(SelectedOption.Name) || SelectedOption.Name == Hint)
                {
                    ErrorMessage = "Error";
                    HasError = true;
                }
                else
                {
                    ErrorMessage = null;
                    HasError = false;
                }
            }
            else
            {
                // A field that is not mandatory never carries an error.
                ErrorMessage = null;
                HasError = false;
            }
        }

        /// <summary>
        /// With no point selected, both entries carry a null output.
        /// </summary>
        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            // Type goes under PointTypeOperation and Code under PointCodeOperation; the item's own
            // Parameter is not used here.
            return new List<AnomalyItemOutput>
            {
                new AnomalyItemOutput
                    {Output = SelectedOption?.Type, ParameterName = PointTypeOperation, Type = AnomalyType},
                new AnomalyItemOutput
                    {Output = SelectedOption?.Code, ParameterName = PointCodeOperation, Type = AnomalyType}
            };
        }

        /// <summary>
        /// ErrorMessage is updated only when SelectedOption is set, so the null check on
        /// SelectedOption is what rejects a mandatory field where no point was ever chosen.
        /// </summary>
        public override bool IsValid()
            => !Mandatory || (SelectedOption != null && ErrorMessage.IsNullOrEmpty());
    }
}
