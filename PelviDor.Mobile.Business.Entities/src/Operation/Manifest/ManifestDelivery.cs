/*
 * Backs one delivery row in a manifest list. It holds a service number, a time and a manual-read
 * flag, and raises change notifications only when a value really changes. SetTimeCommand passes
 * the row itself to the callback given at construction, so the owner of the list handles picking
 * the time. The first row starts with no time, while later rows start at the given last date.
 */
using System;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Models;
using MvvmCross.Commands;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Entities.Operation.Manifest
{
	public class ManifestDelivery : Model
	{
		private readonly Func<ManifestDelivery, Task> _actionFunc;
		
		private readonly bool _first;

		private readonly DateTime _lastDate;

		private string _servicenumber;
		private DateTime _time;
		private bool _isManualRead;

        public string ImageId => "ic_list_delivery_check";

        public string ServiceNumber
		{
			get { return _servicenumber; }
			set
			{
				if (_servicenumber != value)
				{
					_servicenumber = value;
					RaisePropertyChanged(() => ServiceNumber);
				}
			}
		}

		public DateTime Time
		{
			get { return _time; }
			set
			{
				if (_time != value)
				{
					_time = value;
					RaisePropertyChanged(() => Time);
					// TimeString and TimeError are computed from Time, so bound views must be told
					// to refresh them too.
					RaisePropertyChanged(() => TimeString);
					RaisePropertyChanged(() => TimeError);
				}
			}
		}

		public string TimeString
		{
            get
            {
                // MinValue stands for no time set: the first row shows the "HH:mm" placeholder
                // until a time is picked, while 14:05 shows "14:05".
                if (Time == DateTime.MinValue)
                    return "HH:mm";

                return Time.ToString("HH:mm");
            }
		}

        public string TimeError
        {
            get
            {
                // Checks the placeholder text rather than Time, so only the unset case yields
                // "error"; any real time gives null.
                if (TimeString == "HH:mm")
                    return "error";

                return null;
            }
        }

		public bool IsManualRead
		{
			get { return _isManualRead; }
			set
			{
				if (_isManualRead != value)
				{
					_isManualRead = value;
					RaisePropertyChanged(() => IsManualRead);
				}
			}
		}

        public ICommand SetTimeCommand => _setTimeCommand;

        private readonly ICommand _setTimeCommand;

        public ManifestDelivery(Func<ManifestDelivery, Task> actionFunc, bool first, DateTime lastDate, bool manualRead)
        {
            if (actionFunc != null)
            {
                _actionFunc = actionFunc;
            }

            _setTimeCommand = new MvxCommand(OnItemAction);
            _lastDate = lastDate;

			_first = first;
			IsManualRead = manualRead;
			if (first)
				Time = DateTime.MinValue;
			else
				Time = lastDate;
		}

        private void OnItemAction()
        {
            _actionFunc.Invoke(this);
        }
    }
}
