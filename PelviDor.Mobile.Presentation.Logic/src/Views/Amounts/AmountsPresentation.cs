/*
 * Bindable view model for one service row on the amounts screen. It holds the service number, the
 * read and total volume counts, the reimbursement and shipping-cost values and the selection
 * state. Each setter raises change events for the derived display properties that read it:
 * formatted volumes, warning and error icons, and add/remove buttons. The formatted amount strings
 * and the image index come from the ServiceAmountsExtensions methods, which receive the model's
 * TextSource as an ITextLanguageBinder. Selection toggles and volume increments are not applied
 * here: IsSelected and the Minus/Plus commands pass this instance to
 * PresentationContainer.ServiceAmounts.
 */
using System.Windows.Input;
using MvvmCross;
using MvvmCross.Commands;
using JalvaNex.Libraries.Core.Models;
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification;
using JalvaNex.Plugins.Notification.Messages;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Common.Notifications;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    public class AmountsPresentation : Model, IAmountsPresentation
    {
        #region Fields
        private string _serviceNumber;
        private bool _shippingCostSelectable;

        private int _volumes;
        private int _volumesToDeliver;
        private VolumesManagementEnum _volumeManagement;

        private decimal _reembursementAbs;
        private decimal _reembursement;
        private ServiceReimbursementTypeEnum _reembursementType;

        private decimal _shippingCost;
        private bool _selected;
        #endregion


        /// <summary>
        /// Resolved from the MvvmCross IoC container on every access rather than cached, so the
        /// notification service must be registered before any command handler runs.
        /// </summary>
        public INotificationService NotificationManager
        {
            get { return Mvx.IoCProvider.Resolve<INotificationService>(); }
        }

        /// <summary>
        /// Número de servicio
        /// </summary>
        public string ServiceNumber
        {
            get { return _serviceNumber; }
            set
            {
                // The equality guard keeps change events from firing on a repeated assignment. A
                // new number also re-notifies ShowError and ShowWarning so that bindings read them
                // again.
                if (_serviceNumber != value)
                {
                    _serviceNumber = value;
                    RaisePropertyChanged(() => ServiceNumber);
                    RaisePropertyChanged(() => ShowError);
                    RaisePropertyChanged(() => ShowWarning);
                }
            }
        }

        /// <summary>
        /// Volúmenes leídos / validados para un servicio concreto
        /// </summary>
        public string FormattedVolumes
        {
            // Traced cases: with AllVolumesMustBeRead, 2 of 5 gives "2/5" and 5 of 5 gives "5/5".
            // Otherwise 3 of 3 gives "3", 2 of 5 gives "2/5" and 6 of 4 gives "6/4".
            get
            {
                //si todos los bultos deben estar leidos, siempre se muestran los leídos sobre el total.
                if (VolumeManagement == VolumesManagementEnum.AllVolumesMustBeRead)
                    return string.Format("{0}/{1}", VolumesToDeliver, Volumes);

                if (VolumesToDeliver == Volumes)
                    return string.Format("{0}", VolumesToDeliver);
                else if (VolumesToDeliver < Volumes)
                    return string.Format("{0}/{1}", VolumesToDeliver, Volumes);
                else
                {
                    // This is reached only when more volumes are read than the total. For both
                    // reexpedition types the total is shown as "?", so 6 read gives "6/?".
                    string sVolumes = ServiceType == Business.Entities.Operation.ServiceTypeEnum.Reexpedition || ServiceType == Business.Entities.Operation.ServiceTypeEnum.ReexpeditionDevolution ? "?" : Volumes.ToString();
                    return string.Format("{0}/{1}", VolumesToDeliver, sVolumes);
                }
            }
        }

        /// <summary>
        /// -1 when shipping cost is not selectable, 0 when it is selectable but the row is not
        /// selected, and 1 when it is selected.
        /// </summary>
        public int SelectedImageIndex
        {
            get { return this.GetSelectedImageIndex(); }
        }

        public string FormattedServiceAmount
        {
			// Empty when ShippingCostSelectable is false. Otherwise it is the localized
			// shipping-cost template filled with ShippingCost.
			get { return this.GetFormattedServiceAmount(TextSource as ITextLanguageBinder); }
        }

        /// <summary>
        /// Reembolso
        /// </summary>
        public string FormattedReembursement
        {
			// Only the Advances and Cash types produce text, using ReembursementAbs. Cash on an
			// Archive service, Unknown and any other type give an empty string.
			get { return this.GetFormattedReembursement(TextSource as ITextLanguageBinder); }
        }

        /// <summary>
        /// Portes
        /// </summary>
        public bool ShippingCostSelectable
        {
            get { return _shippingCostSelectable; }
            set
            {
                // Toggling selectability changes the service amount text from empty to formatted
                // or back, so that string is re-notified along with the icon flags.
                if (_shippingCostSelectable != value)
                {
                    _shippingCostSelectable = value;
                    RaisePropertyChanged(() => ShippingCostSelectable);
                    RaisePropertyChanged(() => FormattedServiceAmount);
                    RaisePropertyChanged(() => ShowWarning);
                    RaisePropertyChanged(() => ShowError);
                }
            }
        }

        /// <summary>
        /// Cuando los bultos a recoger son ilimitados, marca el máximo que se permite recoger.
        /// </summary>
        public int MaxVolumesAllowed
        {
            // A Delevery service is capped at its own Volumes count; every other service type
            // returns 999.
            get { return this.GetMaxVolumesAllowed(); }
        }

        #region IBasicServiceModel implementation
        /// <summary>
        /// Volúmenes
        /// </summary>
        public int Volumes
        {
            get { return _volumes; }
            set
            {
                if (_volumes != value)
                {
                    _volumes = value;
                    RaisePropertyChanged(() => Volumes);
                    RaisePropertyChanged(() => FormattedVolumes);
                }
            }
        }

        /// <summary>
        /// Volúmenes que se deben entregar.
        /// </summary>
        public int VolumesToDeliver
        {
            get { return _volumesToDeliver; }
            set
            {
                // ShowWarning and ShowError both compare VolumesToDeliver with Volumes, so they
                // are refreshed whenever the read count changes.
                if (_volumesToDeliver != value)
                {
                    _volumesToDeliver = value;
                    RaisePropertyChanged(() => VolumesToDeliver);
                    RaisePropertyChanged(() => FormattedVolumes);
                    RaisePropertyChanged(() => ShowWarning);
                    RaisePropertyChanged(() => ShowError);
                }
            }
        }

        /// <summary>
        /// Previous VolumesToDeliver value
        /// </summary>
        public int PreviousVolumesToDeliver { get; set; }

        /// <summary>
        /// Only FormattedVolumes depends on this mode, so it is the only derived property
        /// re-notified.
        /// </summary>
        public VolumesManagementEnum VolumeManagement
        {
            get { return _volumeManagement; }
            set
            {
                if (_volumeManagement != value)
                {
                    _volumeManagement = value;
                    RaisePropertyChanged(() => VolumeManagement);
                    RaisePropertyChanged(() => FormattedVolumes);
                }
            }
        }

        /// <summary>
        /// Cobros del servicio
        /// </summary>
        public decimal ReembursementAbs
        {
            get { return _reembursementAbs; }
            set
            {
                // FormattedReembursement reads this absolute value, not the signed Reembursement,
                // when it fills its template.
                if (_reembursementAbs != value)
                {
                    _reembursementAbs = value;
                    RaisePropertyChanged(() => ReembursementAbs);
                    RaisePropertyChanged(() => FormattedReembursement);
                }
            }
        }

        /// <summary>
        /// Cobro del servicio
        /// </summary>
        public decimal Reembursement
        {
            get { return _reembursement; }
            set
            {
                // The signed value is not used in the formatted text, but changing it still
                // re-notifies FormattedReembursement.
                if (_reembursement != value)
                {
                    _reembursement = value;
                    RaisePropertyChanged(() => Reembursement);
                    RaisePropertyChanged(() => FormattedReembursement);
                }
            }
        }

        public ServiceReimbursementTypeEnum ReembursementType
        {
            get { return _reembursementType; }
            set
            {
                if (_reembursementType != value)
                {
                    _reembursementType = value;
                    RaisePropertyChanged(() => ReembursementType);
                    RaisePropertyChanged(() => FormattedReembursement);
                }
            }
        }
        #endregion


        /// <summary>
        /// Portes
        /// </summary>
        public decimal ShippingCost
        {
            get { return _shippingCost; }
            set
            {
                if (_shippingCost != value)
                {
                    _shippingCost = value;
                    RaisePropertyChanged(() => ShippingCost);
                    RaisePropertyChanged(() => FormattedServiceAmount);
                }
            }
        }

        /// <summary>
        /// A plain auto property that raises no change event.
        /// </summary>
        public ServiceCommitionTypeEnum CommitionType { get; set; }

        /// <summary>
        /// ServiceType drives the "?" total in FormattedVolumes and the result of
        /// MaxVolumesAllowed. It raises no change event, so it must be set before views bind or
        /// those values will not refresh.
        /// </summary>
        public ServiceTypeEnum ServiceType { get; set; }

        /// <summary>
        /// ¿Esta seleccionado?
        /// </summary>
        public bool Selected
        {
            get { return _selected; }
            set
            {
                // IsSelected mirrors Selected, so raising IsSelected here is how a toggle made
                // through ServiceAmounts reaches bindings on IsSelected.
                if (_selected != value)
                {
                    _selected = value;
                    RaisePropertyChanged(() => Selected);
                    RaisePropertyChanged(() => ShowAddRemoveButtons);
                    RaisePropertyChanged(() => FormattedVolumes);
                    RaisePropertyChanged(() => ShowWarning);
                    RaisePropertyChanged(() => ShowError);
                    RaisePropertyChanged(() => IsSelected);
                }
            }
        }

        /// <summary>
        /// ¿Esta seleccionado?
        /// </summary>
        public bool IsSelected
        {
            get { return Selected; }
            set
            {
                // The assigned value is not stored. The setter asks ServiceAmounts to toggle this
                // row, and the returned task is not awaited.
                PresentationContainer.ServiceAmounts.ToggleAmountsSelectionAsync(this);
            }
        }

        /// <summary>
        /// Si al calcular el reembolso, habrá que sumar este servicio
        /// </summary>
        public bool CanSumReembursement { get; set; }

        /// <summary>
        /// Devuelve true si el número de bultos que debo entregar del servicio es=o mayor que los bultos totales.
        /// </summary>
        protected bool PartialVolumesEqualOrBiggerThanTotal
        {
            // 5 of 5 and 6 of 5 give true; 4 of 5 gives false.
            get { return VolumesToDeliver >= Volumes; }
        }

        /// <summary>
        /// Muestra el icono de aviso si en el servicio hay que tener leídos todos los bultos y 
        /// todos los bultos están leídos.
        /// </summary>
        public bool ShowWarning
        {
            get { return ServiceWithoutAllVolumesReadNotAllowed && PartialVolumesEqualOrBiggerThanTotal; }
        }

        /// <summary>
        /// Muestra el icono de error si en el servicio hay que tener leídos todos los bultos y 
        /// no todos los bultos están leídos.
        /// </summary>
        public bool ShowError
        {
            // When the all-volumes flag is set, exactly one of ShowWarning or ShowError is true: 5
            // of 5 shows the warning and 4 of 5 shows the error. When the flag is clear, both are
            // false.
            get { return ServiceWithoutAllVolumesReadNotAllowed && !PartialVolumesEqualOrBiggerThanTotal; }                
        }

        /// <summary>
        /// Solo podemos añadir o quitar bultos cuando el servicio es parcial.
        /// </summary>
        public bool ShowAddRemoveButtons
        {
            get
            {
				// ServiceWithoutAllVolumesReadNotAllowed is a plain auto property with no change
				// event. These buttons and the icons refresh only when another setter re-notifies
				// them.
				if (ServiceWithoutAllVolumesReadNotAllowed)
	                return false;
                
	            // The buttons are hidden only for a selected row whose shipping cost is
	            // selectable; in every other case they are shown.
	            return ShippingCostSelectable ? !Selected : true;
            }
        }

		/// <summary>
		/// True si el servicio no permite continuar sin tener leídos todos los bultos.
		/// </summary>
        public bool ServiceWithoutAllVolumesReadNotAllowed { get; set; }

		/// <summary>
		/// A plain flag that no logic in this class reads.
		/// </summary>
		public bool PartialServiceNotAllowed { get; set; }

        public ICommand WarningClickCommand { get; }

        public ICommand WarningLongClickCommand { get; }

        public ICommand ErrorClickCommand { get; }

        public ICommand ErrorLongClickCommand { get; }

        public ICommand MinusCommand { get; }

        public ICommand PlusCommand { get; }


        /// <summary>
        /// Each command is created once and wired to its private handler. The properties are
        /// get-only, so bindings can hold on to the same instances.
        /// </summary>
        public AmountsPresentation()
        {
            WarningClickCommand = new MvxCommand(OnWarningClick);
            WarningLongClickCommand = new MvxCommand(OnWarningLongClick);
            ErrorClickCommand = new MvxCommand(OnErrorClick);
            ErrorLongClickCommand = new MvxCommand(OnErrorLongClick);

            MinusCommand = new MvxCommand(OnMinus);
            PlusCommand = new MvxCommand(OnPlus);
        }

	    private void OnWarningClick()
	    {
			// Publishes a message carrying this row on the "DEFAULT" context. OnErrorClick sends
			// the identical message, and neither handler awaits the task.
			NotificationManager.PublishAsync(new NotificationShowVolumesReceivedMessage(this), "DEFAULT");
	    }

	    private void OnWarningLongClick()
	    {
			// This repeats the ShowWarning condition, so the toast appears only while the warning
			// icon would be visible.
			if (ServiceWithoutAllVolumesReadNotAllowed && PartialVolumesEqualOrBiggerThanTotal)
			{
				NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Label_Message_ValorizationError"), NotificationModeEnum.Toast, "DEFAULT");
			}
		}

	    private void OnErrorClick()
	    {
			NotificationManager.PublishAsync(new NotificationShowVolumesReceivedMessage(this), "DEFAULT");
	    }

	    private void OnErrorLongClick()
		{
			// Unlike the warning long click, this shows the toast without checking any condition.
			NotificationManager.PublishInfoNotificationAsync(TextSource.GetText("Label_Message_ValorizationError"), NotificationModeEnum.Toast, "DEFAULT");
		}

	    private void OnMinus()
	    {
		    // Volume counts are changed by ServiceAmounts, not here. This row is passed to it and
		    // the task is not awaited; OnPlus works the same way.
		    PresentationContainer.ServiceAmounts.RemoveVolumeAsync(this);
	    }

	    private void OnPlus()
	    {
		    PresentationContainer.ServiceAmounts.AddVolumeAsync(this);
	    }
    }

	public class @async
	{
	}
}
