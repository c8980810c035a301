/*
 * Tracks whether enough volumes have been read for an anomaly execution before the form may
 * proceed. Validity and the displayed error both come from the execution's HasMinVolumesRead check
 * against MinVolumes. Both checks are skipped when MinVolumes is zero or below or when no
 * execution was given. IsValid asks the execution afresh on each call, but ErrorMessage is
 * recomputed only when Refresh runs. The owner therefore has to call Refresh after volumes are
 * read or MinVolumes changes for the shown error to follow.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies.Execution;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    public class ALVIVODetailItemVolumesReceived : ALVIVODetailItem
    {
        /// <summary>
        /// May be null; then neither IsValid nor Refresh consults any volumes.
        /// </summary>
        private readonly AnomalyExecutionBase _anomalyExecution;
        private string _pendingText = "";
        private string _completedText = "";
        private string _infoText = "";
        private string _title = "";
        private string _userEntryHint = "";
        private string _userEntryIcon = "";
        private string _errorMessage;
        private string _userEntryRegex = "";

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

        public string InfoText
        {
            get => _infoText;
            set
            {
                if (_infoText != value)
                {
                    _infoText = value;
                    RaisePropertyChanged(() => InfoText);
                }
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged(() => Title);
                }
            }
        }

        public string UserEntryHint
        {
            get => _userEntryHint;
            set
            {
                if (_userEntryHint != value)
                {
                    _userEntryHint = value;
                    RaisePropertyChanged(() => UserEntryHint);
                }
            }
        }

        public string UserEntryIcon
        {
            get => _userEntryIcon;
            set
            {
                if (_userEntryIcon != value)
                {
                    _userEntryIcon = value;
                    RaisePropertyChanged(() => UserEntryIcon);
                }
            }
        }

        public string UserEntryRegex
        {
            get => _userEntryRegex;
            set
            {
                if (_userEntryRegex != value)
                {
                    _userEntryRegex = value;
                    RaisePropertyChanged(() => UserEntryRegex);
                }
            }
        }

        /// <summary>
        /// Always raises a notification, even when the same text is assigned again; Refresh sets it
        /// either to null or to "error".
        /// </summary>
        public string ErrorMessage
        {
            get => _errorMessage;
            set
            {
                _errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// A value of zero or below turns the volume requirement off entirely.
        /// </summary>
        public int MinVolumes { get; set; }

        private System.Windows.Input.ICommand _changeVolumesCommand;
        /// <summary>
        /// Handed on by the incident after its fields are shown, so the change is told to the
        /// field's view.
        /// </summary>
        public System.Windows.Input.ICommand ChangeVolumesCommand
        {
            get => _changeVolumesCommand;
            set
            {
                if (_changeVolumesCommand != value)
                {
                    _changeVolumesCommand = value;
                    RaisePropertyChanged(() => ChangeVolumesCommand);
                }
            }
        }

        public ALVIVODetailItemVolumesReceived(string anomalyType, Dictionary<string, string> settings, Action onSetValue,
            AnomalyExecutionBase anomalyExecution) : base(anomalyType, settings)
        {
            OnSetValue = onSetValue;
            _anomalyExecution = anomalyExecution;

            // The execution is stored first because Refresh reads it to set the initial error
            // state.
            Refresh();
        }

        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            // Returns null rather than an empty list, so this item adds no values to the anomaly's
            // output and callers receive null.
            return null;
        }

        public override bool IsValid()
        {
            if (MinVolumes <= 0 || _anomalyExecution == null)
            {
                return true;
            }

            // Delegates the count comparison to the execution on every call; the outcome is not
            // cached.
            return _anomalyExecution.HasMinVolumesRead(MinVolumes);
        }

        /// <summary>
        /// Follows the same rules as IsValid but stores the result as error text instead of
        /// returning it, and it does not call OnSetValue.
        /// </summary>
        public void Refresh()
        {
            if (MinVolumes <= 0 || _anomalyExecution == null)
            {
                ErrorMessage = null;
                return;
            }

            // With MinVolumes 2 and the execution reporting that fewer have been read,
            // ErrorMessage becomes "error"; once the execution reports enough, the next Refresh
            // clears it.
            ErrorMessage = _anomalyExecution.HasMinVolumesRead(MinVolumes) ? null : "error";
        }
    }
}
