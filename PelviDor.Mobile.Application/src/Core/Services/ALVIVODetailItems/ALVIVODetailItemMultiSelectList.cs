/*
 * Holds the state of a field where the user picks several entries from a list. Each piece of state
 * is a bindable property that raises a change notification only when its value actually changes.
 * The constructor wires the click command and runs Refresh once, so the summary text starts as
 * PendingText. Later, Refresh(options) replaces the selection, recounts it, reformats the summary
 * and then calls the OnSetValue callback so the owner can react. GetOutput turns the selection
 * into one output entry, taking either the second or the third tuple item as chosen by SaveAsName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using MvvmCross.Commands;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
    public class ALVIVODetailItemMultiSelectList : ALVIVODetailItem
    {
        /// <summary>
        /// Count shown in the summary text. It changes only when Refresh receives a non-null list,
        /// so assigning SelectedOptions directly leaves it as it was; it starts at zero, which
        /// makes the first summary PendingText.
        /// </summary>
        private int _totalItems;
        private string _id;
        private string _pendingText;
        private string _completedText;
        private string _currentCompletedText;
        private string _context;
        private bool _saveAsName;
        private string _value;
        private string _title;
        private string _subTitle;
        private string _searchBarHint;
        private List<Tuple<int, string, string, bool>> _options;
        /// <summary>
        /// Starts empty rather than null, so GetOutput before any selection yields an entry with an
        /// empty list instead of failing on Select.
        /// </summary>
        private List<Tuple<int, string, string, bool>> _selectedOptions = new List<Tuple<int, string, string, bool>>();
        private readonly ICommand _clickCommand;

        public string Id
        {
            get => _id;
            set
            {
                if (_id != value)
                {
                    _id = value;
                    RaisePropertyChanged(() => Id);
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

        public string Context
        {
            get => _context;
            set
            {
                if (_context != value)
                {
                    _context = value;
                    RaisePropertyChanged(() => Context);
                }
            }
        }

        public bool SaveAsName
        {
            get => _saveAsName;
            set
            {
                if (_saveAsName != value)
                {
                    _saveAsName = value;
                    RaisePropertyChanged(() => SaveAsName);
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

        public string Subtitle
        {
            get => _subTitle;
            set
            {
                if (_subTitle != value)
                {
                    _subTitle = value;
                    RaisePropertyChanged(() => Subtitle);
                }
            }
        }

        public string SearchBarHint
        {
            get => _searchBarHint;
            set
            {
                if (_searchBarHint != value)
                {
                    _searchBarHint = value;
                    RaisePropertyChanged(() => SearchBarHint);
                }
            }
        }

        public List<Tuple<int, string, string, bool>> Options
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

        public List<Tuple<int, string, string, bool>> SelectedOptions
        {
            get => _selectedOptions;
            set
            {
                if (_selectedOptions != value)
                {
                    _selectedOptions = value;
                    RaisePropertyChanged(() => SelectedOptions);
                }
            }
        }

        public ICommand ClickCommand => _clickCommand;
        public ICommand DetailItemClickCommand { get; set; }

        public ALVIVODetailItemMultiSelectList(string anomalyType, Dictionary<string, string> settings, Action onSetValue,
            string parameterID) : base(anomalyType, settings)
        {
            Id = parameterID;
            OnSetValue = onSetValue;
            // The item's own click command forwards to DetailItemClickCommand, which the owner may
            // assign later; while none is assigned, a click does nothing.
            _clickCommand = new MvxCommand(OnClick);

            // OnSetValue is assigned above before this call because Refresh ends by invoking it.
            Refresh();
            // SaveAsName is true when Value reads "name" in any letter case, such as "Name" or
            // "NAME"; it decides which tuple item GetOutput emits.
            SaveAsName = Value.ToLower() == "name";
        }

        /// <summary>
        /// Passing null keeps the current selection and count and only rebuilds the summary text
        /// before calling OnSetValue.
        /// </summary>
        public void Refresh(List<Tuple<int, string, string, bool>> options = null)
        {
            if (options != null)
            {
                SelectedOptions = options;
                _totalItems = options.Count();
            }

            // With CompletedText "{0} selected" and three options, the summary becomes "3
            // selected"; with zero options it falls back to PendingText.
            CurrentCompletedText = _totalItems == 0 ? PendingText : string.Format(CompletedText, _totalItems);

            OnSetValue();
        }

        public override IEnumerable<AnomalyItemOutput> GetOutput()
        {
            return new List<AnomalyItemOutput>
            {
                new AnomalyItemOutput
                {
                    // Item1 and Item4 of each tuple are never emitted. For (1, "Red", "R", true),
                    // the output holds "Red" when SaveAsName is set and "R" otherwise.
                    Output = SelectedOptions.Select(item => SaveAsName ? item.Item2 : item.Item3).ToList(),
                    ParameterName = Parameter,
                    Type = AnomalyType
                }
            };
        }

        private void OnClick()
        {
            // Passes this item as the command parameter so the handler knows which field was
            // tapped.
            DetailItemClickCommand?.Execute(this);
        }
    }
}
