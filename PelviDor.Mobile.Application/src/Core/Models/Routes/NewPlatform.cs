/*
 * Models one platform entry being added to a route, with a time, an index, a list of platforms to
 * choose from and an optional franchise code. Two callbacks drive it. The action callback runs
 * from SetPlatformTimeCommand. The selection callback runs when a platform is picked, or when the
 * franchise code reaches exactly five characters. Time is shown as HH:mm, with a day offset
 * appended when it falls after the origin platform date. The constructor sets the franchise code
 * to empty, which puts FranchiseCodeError into its error state from the start.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Windows.Input;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using MvvmCross.Commands;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.Core.Models.Routes
{
    public class NewPlatform : Model
    {
        #region Fields
        readonly Func<NewPlatform, Task> _actionFunc;
        readonly Func<NewPlatform, Task> _newPlatformSelectedAction;
        private int _index;
        private DateTime _time;
        private ObservableCollection<Platform> _platforms;
        /// <summary>
        /// Replaced by the constructor; TimeString counts days from its date.
        /// </summary>
        readonly DateTime _originPlatformDate = DateTime.MinValue;
        private string _platformsEmptyInfo;
        private Business.Entities.Operation.Routes.Platform _selectedPlatform;
        private string _franchiseCode;
        private string _franchiseCodeError;
        private bool _franchiseContext;
        private readonly ICommand _setPlatformTimeCommand;
        #endregion

        #region Properties

        public int Index
        {
            get => _index;
            set
            {
                if (_index == value)
                {
                    return;
                }
                _index = value;
                RaisePropertyChanged(() => Index);
            }
        }

        [DependsOn(nameof(SelectedPlatform))]
        public string EmptyInfo 
        {
            get 
            {
                // Returns the text error only for index 1, when the selected platform's
                // description equals the localized empty-platform label formatted with the index;
                // otherwise it returns null.
                if (Index == 1 && _selectedPlatform != null && SelectedPlatform.Description == string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), Index))
                {
                    return "error";

                }
                return null;
            }
        }

        public DateTime Time
        {
            get => _time;
            set
            {
                if (_time == value)
                {
                    return;
                }
                _time = value;
                RaisePropertyChanged(() => Time);
                // TimeString is computed from Time, so it is notified together with Time.
                RaisePropertyChanged(() => TimeString);
            }
        }

        #region DependsOn
        [DependsOn(nameof(Time))]
        public string TimeString 
        {
            get 
            {
                string horaFormat = Time.ToString("HH:mm");
                // Example: with the origin on day D and Time at 01:15 on day D+1, diff is 1 and
                // the string is 01:15+1. On the same day or an earlier one, the plain time is
                // returned.
                var diff = (Time.Date - _originPlatformDate.Date).TotalDays;
                if (diff > 0)
                {
                    return $"{horaFormat}+{diff}";
                }
                return horaFormat;
            }
        }

        #endregion

        public ObservableCollection<Platform> Platforms
        {
            get => _platforms;
            set
            {
                if (_platforms == value)
                {
                    return;
                }
                _platforms = value;
                RaisePropertyChanged(() => Platforms);
            }
        }

        public string PlatformsEmptyInfo
        {
            get => _platformsEmptyInfo;
            set
            {
                if (_platformsEmptyInfo == value)
                {
                    return;
                }
                _platformsEmptyInfo = value;
                RaisePropertyChanged(() => PlatformsEmptyInfo);
            }
        }

        public Platform SelectedPlatform
        {
            get => _selectedPlatform;
            set
            {
                // Uses a reference comparison, so a different platform object with equal contents
                // still counts as a new selection.
                if (ReferenceEquals(_selectedPlatform, value))
                {
                    return;
                }

                _selectedPlatform = value;
                RaisePropertyChanged(() => SelectedPlatform);
                RaisePropertyChanged(() => EmptyInfo);

                // EmptyInfo is either null or the text error, so a selected platform fires the
                // selection callback unless its description equals that value.
                if (_selectedPlatform != null && _selectedPlatform.Description != EmptyInfo)
                {
                    OnPlatformSelected();
                }
            }
        }

        public string FranchiseCode
        {
            get => _franchiseCode;
            set
            {
                if (_franchiseCode == value)
                {
                    return;
                }
                _franchiseCode = value;
                RaisePropertyChanged(() => FranchiseCode);

                // Exactly five characters start the selection callback, without awaiting it, and
                // clear the error. Any other length, including empty, sets the error text.
                if (value.Length == 5)
                {
                    _newPlatformSelectedAction?.Invoke(this);
                    FranchiseCodeError = null;
                }
                else
                    FranchiseCodeError = "Error";
            }
        }

        public string FranchiseCodeError
        {
            get => _franchiseCodeError;
            set
            {
                if (_franchiseCodeError == value) 
                {
                    return;
                }
                _franchiseCodeError = value;
                RaisePropertyChanged(() => FranchiseCodeError);
            }
        }

        public bool FranchiseContext
        {
            get => _franchiseContext;
            set 
            {
                if (_franchiseContext == value) 
                {
                    return;
                }
                _franchiseContext = value;
                RaisePropertyChanged(() => FranchiseContext);
            }
        }

        public string FranchiseCodeHint 
        {
            get 
            {
                // Built from the same localized label that EmptyInfo compares against, so it
                // varies with Index, yet no change event is raised for it.
                return string.Format(TextSource.GetText("Label_Item_PlatformEmpty"), Index);
            }
        }

        public ICommand SetPlatformTimeCommand => _setPlatformTimeCommand;

        #endregion

        #region Constructor
        /// <summary>
        /// Either callback may be null.
        /// </summary>
        public NewPlatform(Func<NewPlatform, Task> actionFunc, Func<NewPlatform, Task> newPlatformSelectedAction, DateTime originPlatformDate)
        {
            _originPlatformDate = originPlatformDate;
            _setPlatformTimeCommand = new MvxCommand(OnItemAction);
            // Null callbacks stay unset, and each invocation uses ?. so a missing callback is
            // skipped.
            if (actionFunc != null)
                _actionFunc = actionFunc;
            if (newPlatformSelectedAction != null)
                _newPlatformSelectedAction = newPlatformSelectedAction;
            
            // Goes through the setter: empty differs from the null field, so the change is raised,
            // and with length zero FranchiseCodeError becomes Error.
            FranchiseCode = "";
        }

        #endregion

        #region Action
        void OnItemAction()
        {
            // The returned task is discarded, so the command finishes without waiting for the
            // callback.
            _actionFunc?.Invoke(this);
        }

        void OnPlatformSelected()
        {
            _newPlatformSelectedAction?.Invoke(this);
        }
        #endregion
    }
}
