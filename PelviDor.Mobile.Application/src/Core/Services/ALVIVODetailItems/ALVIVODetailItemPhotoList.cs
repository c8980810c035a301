/*
 * Holds the view state of a form entry that counts photos. Refresh takes the latest photo count
 * and stores it, then sets or clears the minimum-count error, picks the text to show and calls the
 * form's OnSetValue callback. The display texts and limits are bindable properties, and each one
 * raises a change notice only when the new value differs. GetOutput turns the stored count into
 * one submission value, and IsValid reads the error that Refresh left. Refresh must therefore run
 * after MinPhotos or the count changes, or the two can disagree.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    /// <summary>
    /// Entry that tracks how many photos were taken and flags an error while the count is below
    /// MinPhotos.
    /// </summary>
    public class ALVIVODetailItemPhotoList : ALVIVODetailItem
    {
        private string _currentText;
        private string _pendingText;
        private string _completedText;
        private int _minPhotos;
        private int _maxPhotos;
        private string _minPhotosErrorMessage;
        private ICommand _takePhotoCommand;

        /// <summary>
        /// This auto-property raises no change notice. Setting it directly changes the submitted
        /// count but leaves CurrentText and the error as the last Refresh set them.
        /// </summary>
        public int TotalPhotos { get; set; }

        /// <summary>
        /// Refresh computes this bound text from PendingText or CompletedText, so any value
        /// assigned here by hand is overwritten at the next Refresh.
        /// </summary>
        public string CurrentText
        {
            get => _currentText;
            set
            {
                if (_currentText != value)
                {
                    _currentText = value;
                    RaisePropertyChanged(() => CurrentText);
                }
            }
        }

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

        public int MinPhotos
        {
            get => _minPhotos;
            set
            {
                if (_minPhotos != value)
                {
                    _minPhotos = value;
                    RaisePropertyChanged(() => MinPhotos);
                }
            }
        }

        public int MaxPhotos
        {
            get => _maxPhotos;
            set
            {
                if (_maxPhotos != value)
                {
                    _maxPhotos = value;
                    RaisePropertyChanged(() => MaxPhotos);
                }
            }
        }

        public string MinPhotosErrorMessage
        {
            get => _minPhotosErrorMessage;
            set
            {
                if (_minPhotosErrorMessage != value)
                {
                    _minPhotosErrorMessage = value;
                    RaisePropertyChanged(() => MinPhotosErrorMessage);
                }
            }
        }

        public ICommand TakePhotoCommand
        {
            get => _takePhotoCommand;
            set
            {
                if (_takePhotoCommand != value)
                {
                    _takePhotoCommand = value;
                    RaisePropertyChanged(() => TakePhotoCommand);
                }
            }
        }

        /// <summary>
        /// The type and settings go to the base class, and the callback is stored so that each
        /// Refresh can tell the form a value changed.
        /// </summary>
        public ALVIVODetailItemPhotoList(string anomalyType, Dictionary<string, string> settings, Action onSetValue)
            : base(anomalyType, settings)
        {
            OnSetValue = onSetValue;
        }

        /// <summary>
        /// OnSetValue must be assigned before the first call, since it is invoked without a null
        /// check.
        /// </summary>
        public void Refresh(int totalPhotos)
        {
            TotalPhotos = totalPhotos;
            // With MinPhotos left at zero, no count of zero or more raises the error.
            if (totalPhotos < MinPhotos)
            {
                // With MinPhotos at 3, a count of 2 sets this error and IsValid returns false,
                // while a count of 3 clears it.
                MinPhotosErrorMessage = "Error";
            }
            else
            {
                MinPhotosErrorMessage = null;
            }
            // Only a count of exactly zero shows PendingText, so a negative count falls through to
            // the formatted text. For any nonzero count, CompletedText must not be null, since
            // string.Format throws on a null format.
            if (totalPhotos == 0)
            {
                CurrentText = PendingText;
            }
            else
            {
                // CompletedText is a format string, for example "{0} photos" with 2 photos gives
                // "2 photos".
                CurrentText = string.Format(CompletedText, TotalPhotos);
            }

            // This runs after the count, the error and the text are all set, so the callback sees
            // the finished state.
            OnSetValue();
        }

        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            // The entry yields a single value, the count as a decimal string under the base
            // Parameter name; for example, 5 becomes "5".
            return new List<AnomalyItemOutput>
            {
                new AnomalyItemOutput {Output = TotalPhotos.ToString(), ParameterName = Parameter, Type = AnomalyType}
            };
        }

        /// <summary>
        /// Validity rests only on the minimum check made in the last Refresh; MaxPhotos is not
        /// checked here.
        /// </summary>
        public override bool IsValid()
            => MinPhotosErrorMessage.IsNullOrEmpty();
    }
}
