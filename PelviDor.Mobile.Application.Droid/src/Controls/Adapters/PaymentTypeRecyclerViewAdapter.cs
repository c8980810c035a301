/*
 * Lists payment types using two card layouts. GetItemViewType gives 1 to Mymoid payments and 0 to
 * prepaid ones. InflateViewForHolder inflates the Mymoid card for 1 and the typeless card for any
 * other code, and OnCreateViewHolder sets a fixed id on each MvvmCross holder.
 */
using Android.Support.V7.Widget;
using Android.Views;
using PelviDor.Mobile.Application.ViewModels.Payment;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class PaymentTypeRecyclerViewAdapter : MvxRecyclerAdapter
    {
        #region Constructor

        public PaymentTypeRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {

        }

        public PaymentTypeRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {

        }
        #endregion


        #region Constants

        /// <summary>
        /// Only these two codes come from GetItemViewType's switch; any other code comes from the
        /// base adapter.
        /// </summary>
        const int PaymentTypeMymoidViewType = 1;

        const int PaymentTypeRegularViewType = 0;

        #endregion


        #region Attributes

        // This is a Standard Identifier for ViewHolders
        // You can use what ever value you want, as long as it is the same as which the view.Id is being set to 
        const int _mvxViewHolderId = unchecked((int)0x80000000);

        #endregion


        #region Protected methods

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {

            // Only code 1 selects the Mymoid card, so 0 and any code from the base adapter get the
            // typeless card.
            var layoutId = viewType == PaymentTypeMymoidViewType ? 
                Resource.Layout.card_payment_mymoid : Resource.Layout.card_payment_typeless;

            return bindingContext.BindingInflate(layoutId, parent, false);
        }

        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);
            if(item is PaymentTypeModel payment)
            {
                switch (payment.PaymentType)
                {
                    case MobilePaymentTypeEnum.PrePaid:
                        return PaymentTypeRegularViewType;
                    case MobilePaymentTypeEnum.Mymoid:
                        return PaymentTypeMymoidViewType;
                }
            }

            // Other payment types, and entries that are not PaymentTypeModel, take the base
            // adapter's code. InflateViewForHolder maps that code to the typeless card unless it
            // is 1.
            return base.GetItemViewType(position);
        }
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The holder and its layout come from the base call. The id is added afterwards, and
            // holders that are not MvxRecyclerViewHolder are returned unchanged.
            var holder = base.OnCreateViewHolder(parent, viewType);

            if (holder is MvxRecyclerViewHolder mvxHolder)
                mvxHolder.Id = _mvxViewHolderId;

            return holder;
        }

        #endregion
    }
}
