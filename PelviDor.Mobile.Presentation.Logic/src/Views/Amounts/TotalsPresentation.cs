/*
 * Holds the running totals for the amounts screen and exposes formatted strings for display. The
 * three decimal totals raise change notifications for themselves and for their formatted string
 * only when the value actually changes. SelectedServices, SelectedVolumes and ServiceType are
 * plain auto-properties that raise no notification. Clear resets the counts and totals to zero.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Presentation.Logic.Views.Amounts
{
    public class TotalsPresentation : Model, ITotalsPresentation
    {
        private decimal _totalAmount;
        private decimal _totalReembursement;
        private decimal _totalPayment;

        #region Public Properties
        public string FormattedTotalAmount => this.GetFormattedTotalAmount();

        public string FormattedTotalReembursement => this.GetFormattedTotalReembursement();

        public string FormattedTotalPayment => this.GetFormattedTotalPayment();

        /// <summary>
        /// Passes the model's TextSource as a language binder, which becomes null if TextSource is
        /// not one.
        /// </summary>
        public string ReembursementDescription => this.GetReembursementDescription(this.TextSource as JalvaNex.Libraries.Core.Services.LanguageBinder.ITextLanguageBinder);

        public int SelectedServices { get; set; }

        public int SelectedVolumes { get; set; }

        public decimal TotalAmount
        {
            get
            {
                return _totalAmount;
            }
            set
            {
                // Comparing before assigning avoids notifications when UpdateTotals rewrites the
                // same value. The formatted string is also notified because it is computed from
                // this field and has no setter of its own.
                if (_totalAmount != value)
                {
                    _totalAmount = value;
                    RaisePropertyChanged(() => TotalAmount);
                    RaisePropertyChanged(() => FormattedTotalAmount);
                }
            }
        }
        public decimal TotalReembursement
        {
            get
            {
                return _totalReembursement;
            }
            set
            {
                if (_totalReembursement != value)
                {
                    _totalReembursement = value;
                    RaisePropertyChanged(() => TotalReembursement);
                    RaisePropertyChanged(() => FormattedTotalReembursement);
                }
            }
        }
        public decimal TotalPayment
        {
            get
            {
                return _totalPayment;
            }
            set
            {
                if (_totalPayment != value)
                {
                    _totalPayment = value;
                    RaisePropertyChanged(() => TotalPayment);
                    RaisePropertyChanged(() => FormattedTotalPayment);
                }
            }
        }

        [System.Obsolete("It isn't being used/shown in the view")]
        public string FormattedServicesVolumes => this.GetFormattedSelectedServicesVolumes();


        public ServiceTypeEnum ServiceType { get; set; }

        #endregion


        #region Public Methods

        /// <summary>
        /// The decimal totals go through their setters, so bindings refresh only for values that
        /// were non-zero. ServiceType is left as it was.
        /// </summary>
        public void Clear()
        {
            SelectedServices = 0;
            SelectedVolumes = 0;
            TotalAmount = 0;
            TotalReembursement = 0;
            TotalPayment = 0;
        }

        #endregion
    }
}
