/*
 * Represents one payment option offered by a payment view model. It holds the option's enum value,
 * a localized description looked up once at construction, and selection and enabled flags that
 * raise change notifications. Both setters notify only when the value actually differs, so
 * SetSelectedAndEnabled can be called repeatedly without redundant notifications.
 */
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using JalvaNex.Libraries.Core.Attributes;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Application.ViewModels.Payment
{
	public class PaymentTypeModel : Model
	{
		readonly PaymentViewModel _parent;
		readonly MobilePaymentTypeEnum _paymentType;
		readonly string _paymentDescription;
		bool _isSelected;
		bool _isEnabled;



		#region Accessors

		public PaymentViewModel Parent => _parent;
		public MobilePaymentTypeEnum PaymentType => _paymentType;
		public string PaymentDescription => _paymentDescription;

		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				if (_isSelected != value)
				{
					_isSelected = value;
					RaisePropertyChanged(() => IsSelected);
				}
			}
		}
		public bool IsEnabled
		{
			get => _isEnabled;
			set
			{
				if (_isEnabled != value)
				{
					_isEnabled = value;
					RaisePropertyChanged(() => IsEnabled);
				}
			}
		}



		#endregion


		#region Constructors & init

		public PaymentTypeModel(PaymentViewModel parent, MobilePaymentTypeEnum paymentType, bool isSelected, bool isEnabled)
		{
			_parent = parent;
			_paymentType = paymentType;
			// The backing fields are written directly, so no PropertyChanged is raised for the
			// initial values.
			_isSelected = isSelected;
			// The text key is built from the enum member name, so a member named Card would read
			// "Label_Item_Card_Description". Parent must be non-null here.
			_paymentDescription = parent.TextSource.GetText($"Label_Item_{ paymentType.ToString() }_Description");
			_isEnabled = isEnabled;
		}

        #endregion

        #region public method
        public void SetSelectedAndEnabled(bool isSelected, bool isEnabled)
        {
            IsSelected = isSelected;
            IsEnabled = isEnabled;
        }
        #endregion
    }
}
