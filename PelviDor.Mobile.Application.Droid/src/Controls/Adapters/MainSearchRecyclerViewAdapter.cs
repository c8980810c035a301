/*
 * Lists search filter fields using two card layouts. GetItemViewType gives 0 to free-text filters
 * and 1 to date filters. InflateViewForHolder inflates the text card for 0 and the date card for
 * any other code, and OnCreateViewHolder stamps every MvvmCross holder with a fixed id.
 */
using Android.Support.V7.Widget;
using Android.Views;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class MainSearchRecyclerViewAdapter : MvxRecyclerAdapter
    {
        #region Constant

        const int FilterTypeText = 0;
        const int FilterTypeDate = 1;

        #endregion


        #region Constructor

        public MainSearchRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {

        }

        public MainSearchRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
        }

        #endregion


        #region Attributes

        // This is a Standard Identifier for ViewHolders
        // You can use what ever value you want, as long as it is the same as which the view.Id is being set to 
        const int _mvxViewHolderId = unchecked((int)0x80000000);

        #endregion


        #region Protected methods

        protected override View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // Any code other than 0 gets the date card. This includes whatever code the base
            // adapter returns for entries that are not filter fields or that have another Type.
            var templateId = viewType == FilterTypeText
                ? Resource.Layout.card_search_field_filter_text
                : Resource.Layout.card_search_field_filter_date;

            return bindingContext.BindingInflate(templateId, parent, false);
        }

        public override int GetItemViewType(int position)
        {
            var item = GetItem(position);

            if (item is ServiceListFieldFilter field)
            {
                switch (field.Type)
                {
                    case ControlSearchTypeEnum.FreeText:
                        return FilterTypeText;
                    case ControlSearchTypeEnum.Date:
                        return FilterTypeDate;
                }
            }

            // Entries that are not ServiceListFieldFilter, and filters of any other Type, take the
            // base adapter's code.
            return base.GetItemViewType(position);
        }

        #endregion


        #region Public methods

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // The base call creates the holder and, through InflateViewForHolder, its layout; the
            // id is set only afterwards.
            var holder = base.OnCreateViewHolder(parent, viewType);

            // Holders that are not MvxRecyclerViewHolder are returned without an id.
            if (holder is MvxRecyclerViewHolder mvxHolder)
                mvxHolder.Id = _mvxViewHolderId;

            return holder;
        }

        #endregion
    }
}
