/*
 * Implements a pick-list form entry whose chosen option is validated, reported as output and
 * broadcast to other entries through the notification service. ShowOptionsCommand publishes a
 * request to show Options. OptionClickCommand sets SelectedOption, which revalidates, calls
 * OnSetValue, publishes a selected message carrying Id and the option key, and updates
 * DisplayValue. An entry built with a VisibleCondition starts hidden and listens for those
 * messages, turning visible only when the named entry picks the matching state value. Refresh also
 * asks ParentViewModel to refresh its context options, and Dispose drops the subscription.
 */
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Core;
using PelviDor.Mobile.Application.Core.Messages;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using MvvmCross;
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemList : ALVIVODetailItem
	{
		private string _id;
		private INotificationService _notificationManager;
		private SubscriptionToken _submitToken;
		private AnomalyViewModel _parentViewModel;

		/// <summary>
		/// Resolved once on first use and then cached in the field.
		/// </summary>
		protected INotificationService NotificationManager => _notificationManager ?? (_notificationManager = Mvx.IoCProvider.Resolve<INotificationService>());

		public AnomalyViewModel ParentViewModel
		{
			get { return _parentViewModel; }
			set { if (_parentViewModel != value) { _parentViewModel = value; RaisePropertyChanged(() => ParentViewModel); } }
		}

		public string Id
		{
			get { return _id; }
			set { if (_id != value) { _id = value; RaisePropertyChanged(() => Id); } }
		}
		/// <summary>
		/// Lookup table used when another entry's selection decides this entry's visibility; the
		/// constructor rejects null.
		/// </summary>
		public IEnumerable<StateParameterValues> AllStateParameterValues { get; }
		private string _hint;
		public string Hint
		{
			get { return _hint; }
			// The hint doubles as the shown text until an option is chosen, so DisplayValue
			// follows it.
			set { if (_hint != value) { _hint = value; DisplayValue = value; RaisePropertyChanged(() => Hint); } }
		}

		private string _context;
		public string Context
		{
			get { return _context; }
			set { if (_context != value) { _context = value; RaisePropertyChanged(() => Context); } }
		}

		private bool _mandatory;
		public bool Mandatory
		{
			get { return _mandatory; }
			set { if (_mandatory != value) { _mandatory = value; RaisePropertyChanged(() => Mandatory); } }
		}

		private bool _saveAsName;
		public bool SaveAsName
		{
			get { return _saveAsName; }
			set { if (_saveAsName != value) { _saveAsName = value; RaisePropertyChanged(() => SaveAsName); } }
		}

		private string _value;
		public string Value
		{
			get { return _value; }
			set
			{
				if (_value != value)
				{
					_value = value;
					RaisePropertyChanged(() => Value);
					if (OnSetValue != null)
					{
						OnSetValue();
					}
				}
			}
		}
		private ObservableCollection<ALVIVODetailItemListOption> _options;
		public ObservableCollection<ALVIVODetailItemListOption> Options
		{
			get { return _options; }
			set { if (_options != value) { _options = value; RaisePropertyChanged(() => Options); } }
		}
		private ALVIVODetailItemListOption _selectedOption;

		/// <summary>
		/// The setter has no equality check, so assigning the same option or null still
		/// revalidates, calls OnSetValue without a null check and publishes a new selected message.
		/// Refresh runs before the publish so listeners see the current error state.
		/// </summary>
		public ALVIVODetailItemListOption SelectedOption
		{
			get { return _selectedOption; }
			set
			{
				_selectedOption = value;
				RaisePropertyChanged(() => SelectedOption);
				Refresh();
				OnSetValue();
				NotificationManager.PublishAsync(new NotificationDetailItemListSelectedMessage(this, Id, SelectedOption?.Key));
				DisplayValue = value?.Key;
			}
		}

		private string _displayValue;

		public string DisplayValue
		{
			get { return _displayValue; }
			set { if (_displayValue != value) { _displayValue = value; RaisePropertyChanged(() => DisplayValue); } }
		}
		private string _errorMessage;
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { if (_errorMessage != value) { _errorMessage = value; RaisePropertyChanged(() => ErrorMessage); } }
		}

		private bool _hasError;
		public bool HasError
		{
			get { return _hasError; }
			set { if (_hasError != value) { _hasError = value; RaisePropertyChanged(() => HasError); } }
		}

		private string _visibleCondition = "";
		public string VisibleCondition
		{
			get { return _visibleCondition; }
			set { if (_visibleCondition != value) { _visibleCondition = value; RaisePropertyChanged(() => VisibleCondition); } }
		}

		public ICommand ShowOptionsCommand { get; }
		public ICommand OptionClickCommand { get; }

		public ALVIVODetailItemList(string anomalyType, Dictionary<string, string> settings, Action onSetValue, string parameterID, IEnumerable<StateParameterValues> allStateParameterValues) : base(anomalyType, settings)
		{
			Id = parameterID;
			AllStateParameterValues = allStateParameterValues ?? throw new ArgumentNullException(nameof(allStateParameterValues));
			OnSetValue = onSetValue;
			ShowOptionsCommand = new MvxCommand(OnShowOptions);
			OptionClickCommand = new MvxCommand<ALVIVODetailItemListOption>(OnOptionClick);
			// SaveAsName is taken from Value at this point: true only when it reads "name"
			// ignoring case. It then decides whether Key or Value is validated and output.
			SaveAsName = Value.ToLower() == "name";
			// Only entries that have a VisibleCondition at construction subscribe to selection
			// messages, and they stay hidden until a matching selection arrives.
			if (!string.IsNullOrEmpty(VisibleCondition))
			{
				_submitToken = NotificationManager.Subscribe<NotificationDetailItemListSelectedMessage>(OnDetailItemListSelected);
				Visible = false;
			}
		}

		/// <summary>
		/// Passing options replaces the whole collection, while null keeps the current one. For a
		/// mandatory entry the checked field of SelectedOption (Key when SaveAsName, else Value)
		/// counts as missing when empty or equal to Hint, so with Hint "Select" an option whose
		/// checked field is "Select" is an error.
		/// </summary>
		public void Refresh(List<ALVIVODetailItemListOption> options = null)
		{
			if (options != null)
				Options = new ObservableCollection<ALVIVODetailItemListOption>(options);

			if (Mandatory)
			{
				if (SaveAsName)
				{
					if (string.IsNullOrEmpty(SelectedOption?.Key) || SelectedOption?.Key == Hint)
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
					if (string.IsNullOrEmpty(SelectedOption?.Value) || SelectedOption?.Value == Hint)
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
			}
			else
			{
				ErrorMessage = null;
				HasError = false;
			}

			ParentViewModel?.RefreshContextOptions();
		}

		public override IEnumerable<AnomalyItemOutput> GetOutput()
		{
			return new List<AnomalyItemOutput>
					{
						new AnomalyItemOutput
						{
							Output = SaveAsName ? SelectedOption?.Key : SelectedOption?.Value,
							ParameterName = Parameter,
							Type = AnomalyType
						}
					};
		}

		/// <summary>
		/// Hidden and optional entries always pass; otherwise the HasError left by the last Refresh
		/// decides.
		/// </summary>
		public override bool IsValid()
		{
			if (!Visible)
				return true;
			if (!Mandatory)
				return true;
			return !HasError;
		}

		private void OnShowOptions()
		{
			// Publishes a NotificationShowDetailItemListOptions that carries this entry in both
			// constructor arguments.
			Mvx.IoCProvider.Resolve<INotificationService>().PublishAsync(new NotificationShowDetailItemListOptions(this, this));
		}

		public void OnOptionClick(ALVIVODetailItemListOption option)
		{
			// The setter has already run Refresh; this call revalidates once more after the
			// selection message has been published.
			SelectedOption = option;
			Refresh();
		}

		private Task OnDetailItemListSelected(NotificationDetailItemListSelectedMessage msg)
		{
			// Messages without an option key are ignored, including those published when an
			// entry's SelectedOption is cleared to null.
			if (string.IsNullOrWhiteSpace(msg.OptionID))
				return Task.FromResult(true);

			string conditionId = GetVisibleConditionId();
			if (msg.Id == conditionId)
			{
				// Finds the state value named by the chosen key within the sender's Context; the
				// cast requires the sender to be an ALVIVODetailItemList, and First throws if no
				// entry matches.
				var selectedStateValue = AllStateParameterValues.Where(a => a.Name == msg.OptionID && a.Code == ((ALVIVODetailItemList)msg.Sender).Context).First();
				// With VisibleCondition "7.A", a message from entry "7" whose matching state value
				// has ValueCode "A" shows this entry; any other code hides it.
				Visible = VisibleCondition == msg.Id + "." + selectedStateValue.ValueCode;
				// A hidden entry loses its selection; a visible one reassigns its own option,
				// which reruns the setter and so revalidates and republishes it.
				SelectedOption = Visible ? SelectedOption : null;
			}

			return Task.FromResult(true);
		}

		private string GetVisibleConditionId()
		{
			if (string.IsNullOrWhiteSpace(VisibleCondition))
				return "";
			// Returns the text before the first '.', so "7.A" gives "7"; a condition without a dot
			// is returned whole.
			return VisibleCondition.Split('.').FirstOrDefault();
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				// A token exists only for entries that subscribed in the constructor.
				if (_submitToken != null)
				{
					NotificationManager.Unsubscribe(_submitToken);
					_submitToken = null;
				}
			}
		}
	}

	/// <summary>
	/// One choice in the list: Key becomes DisplayValue once selected and is output when SaveAsName
	/// is set, otherwise Value is output.
	/// </summary>
	public class ALVIVODetailItemListOption : JalvaNex.Libraries.Core.Models.Model
	{
		private string _key;
		public string Key
		{
			get { return _key; }
			set { if (_key != value) { _key = value; RaisePropertyChanged(() => Key); } }
		}

		private string _value;
		public string Value
		{
			get { return _value; }
			set { if (_value != value) { _value = value; RaisePropertyChanged(() => Value); } }
		}
	}
}
