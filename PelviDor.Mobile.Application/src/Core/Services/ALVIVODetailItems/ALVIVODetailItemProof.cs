/*
 * Holds the view state of a form entry for a signature proof. Refresh takes whether a signature
 * exists and the service count, and stores both. It then sets or clears the error by the Mandatory
 * rule, rebuilds the service-count text and calls the form's OnSetValue callback. The other texts,
 * flags and commands are bindable properties that raise a change notice only when the value
 * differs. GetOutput submits the signature state as one value, and IsValid combines Mandatory with
 * the error left by the last Refresh, so Refresh should follow any change to Mandatory or to the
 * signature.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    /// <summary>
    /// Entry for a signature proof; when Mandatory, it is invalid until a signature is present.
    /// </summary>
    public class ALVIVODetailItemProof : ALVIVODetailItem
    {
        /// <summary>
        /// Only Refresh writes this field and reads it to build CurrentCompletedText. It has no
        /// property and is not submitted.
        /// </summary>
        private int _totalServices;
        private string _pendingText;
        private string _completedText;
        private bool _mandatory;
        /// <summary>
        /// Signature and StampPhoto are only stored and notified. The error rule in Refresh and
        /// IsValid looks at HasSignature and Mandatory alone.
        /// </summary>
        private bool _signature;
        private bool _stampPhoto;
        private string _errorMessage;
        /// <summary>
        /// Refresh builds this text from the service count and a fixed label rather than from
        /// CompletedText.
        /// </summary>
        private string _currentCompletedText;
        private bool _hasSignature;
        private ICommand _signatureCommand;
        private ICommand _deleteSignatureCommand;

        public string PendingText
        {
            get => _pendingText;
            set
            {
                if (_pendingText != value)
                {
                    _pendingText = value;
                    RaisePropertyChanged(() => PendingText);
                }
            }
        }

        public string CompletedText
        {
            get => _completedText;
            set
            {
                if (_completedText != value)
                {
                    _completedText = value;
                    RaisePropertyChanged(() => CompletedText);
                }
            }
        }

        /// <summary>
        /// Changing Mandatory does not rerun Refresh. If a Refresh with Mandatory false clears the
        /// error and Mandatory is then set to true, IsValid stays true until the next Refresh, even
        /// with no signature.
        /// </summary>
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

        public bool Signature
        {
            get => _signature;
            set
            {
                if (_signature != value)
                {
                    _signature = value;
                    RaisePropertyChanged(() => Signature);
                }
            }
        }

        public bool StampPhoto
        {
            get => _stampPhoto;
            set
            {
                if (_stampPhoto != value)
                {
                    _stampPhoto = value;
                    RaisePropertyChanged(() => StampPhoto);
                }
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

        public string CurrentCompletedText
        {
            get => _currentCompletedText;
            set
            {
                if (_currentCompletedText != value)
                {
                    _currentCompletedText = value;
                    RaisePropertyChanged(() => CurrentCompletedText);
                }
            }
        }

        public bool HasSignature
        {
            get => _hasSignature;
            set
            {
                if (_hasSignature != value)
                {
                    _hasSignature = value;
                    RaisePropertyChanged(() => HasSignature);
                }
            }
        }

        public ICommand SignatureCommand
        {
            get => _signatureCommand;
            set
            {
                if (_signatureCommand != value)
                {
                    _signatureCommand = value;
                    RaisePropertyChanged(() => SignatureCommand);
                }
            }
        }

        public ICommand DeleteSignatureCommand
        {
            get => _deleteSignatureCommand;
            set
            {
                if (_deleteSignatureCommand != value)
                {
                    _deleteSignatureCommand = value;
                    RaisePropertyChanged(() => DeleteSignatureCommand);
                }
            }
        }

        /// <summary>
        /// The callback is stored for Refresh. The constructor sets no error, so a new entry stays
        /// valid until the first Refresh.
        /// </summary>
        public ALVIVODetailItemProof(string anomalyType, Dictionary<string, string> settings, Action onSetValue)
            : base(anomalyType, settings)
        {
            OnSetValue = onSetValue;
        }

        /// <summary>
        /// The error is set only when Mandatory is true and there is no signature; otherwise it is
        /// always cleared.
        /// </summary>
        public void Refresh(bool hasSignature, int totalServices)
        {
            // HasSignature is assigned first because the check below reads its backing field,
            // which must already hold the new value.
            HasSignature = hasSignature;
            _totalServices = totalServices;

            if (Mandatory)
            {
                if (!_hasSignature)
                {
                    // When Mandatory is set and there is no signature, ErrorMessage becomes
                    // "Error" and IsValid returns false until a Refresh with a signature.
                    ErrorMessage = "Error";
                }
                else
                {
                    ErrorMessage = null;
                }
            }
            else
            {
                ErrorMessage = null;
            }

            // The count is shown followed by a fixed label, for example 4 gives "4 serviços".
            CurrentCompletedText = $"{_totalServices} {"serviços"}";

            // OnSetValue is called without a null check, so it must be set before Refresh runs. It
            // is called after the error and the text are updated.
            OnSetValue();
        }

        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            // The flag is sent as the bool's ToString text, "True" or "False", under the base
            // Parameter name.
            return new List<AnomalyItemOutput>
            {
                new AnomalyItemOutput {Output = HasSignature.ToString(), ParameterName = Parameter, Type = AnomalyType}
            };
        }

        /// <summary>
        /// A non-mandatory proof is always valid, whatever ErrorMessage holds.
        /// </summary>
        public override bool IsValid()
            => !Mandatory || ErrorMessage.IsNullOrEmpty();
    }
}
