/*
 * Shows notification detail items, each with a row layout chosen by its Type. GetItemViewType maps
 * the six known types to codes 0 to 5, and InflateViewForHolder turns the code into a row layout.
 * OnCreateViewHolder wraps the row in a non-recyclable NotificationsRecyclerViewAdapterViewHolder
 * with its own binding context, and OnBindViewHolder only sets the item as the holder's
 * DataContext.
 */
using Android.Support.V7.Widget;
using Android.Views;
using PelviDor.Mobile.Application.Core.Services.NotificationDetailItems;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class NotificationsRecyclerViewAdapter : MvxRecyclerAdapter
	{
		#region Attributes

		IMvxAndroidBindingContext _bindingContext;

		#endregion

		// This is a Standard Identifier for ViewHolders
		// You can use what ever value you want, as long as it is the same as which the view.Id is being set to 
		const int _mvxViewHolderId = unchecked((int)0x80000000);

        /// <summary>
        /// Codes shared by GetItemViewType and InflateViewForHolder. Each must stay unique, because
        /// InflateViewForHolder checks them one by one and the last match wins.
        /// </summary>
        const int NotificationDetailItem_BOOL = 0;
        const int NotificationDetailItem_CAPTUREIMAGE = 1;
        const int NotificationDetailItem_CONTRACTTERMS = 2;
        const int NotificationDetailItem_LIST = 3;
        const int NotificationDetailItem_SIGNATUREPAD = 4;
        const int NotificationDetailItem_TEXT = 5;

		#region Constructor

		public NotificationsRecyclerViewAdapter()
            : this(MvxAndroidBindingContextHelpers.Current())
        {

        }

        public NotificationsRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext)
            : base(bindingContext)
        {
            _bindingContext = bindingContext;
        }

		#endregion

		/// <summary>
		/// The new binding context is built from the parent's Context and the adapter's
		/// LayoutInflaterHolder, so each holder binds on its own.
		/// </summary>
		public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Create an instance of MvxAndroidBindingContext if looking to bind manually to the ViewHolder
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new NotificationsRecyclerViewAdapterViewHolder(
                InflateViewForHolder(parent, viewType, bindingContext), bindingContext) { IsRecyclable = false };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // Set again on every bind so that each bound row stays non-recyclable.
            holder.IsRecyclable = false;

            // All display work is left to the row's MvvmCross bindings, which read this
            // DataContext.
            var dataContext = this.GetItem(position);
            ((IMvxRecyclerViewHolder)holder).DataContext = dataContext;
        }

        // When I choose the view layout, I must call here
        // https://learn.microsoft.com/en-us/dotnet/api/android.support.v7.widget.recyclerview.adapter.getitemviewtype?view=xamarin-android-sdk-12
        public override int GetItemViewType(int position)
        {
            if(this.GetItem(position) is NotificationDetailItem notificationDetailItem)
            {
                switch(notificationDetailItem.Type)
                {
                    case NotificationDetailItemTypeEnum.Bool:
                        return NotificationDetailItem_BOOL;
                    case NotificationDetailItemTypeEnum.CaptureImage:
                        return NotificationDetailItem_CAPTUREIMAGE;
                    case NotificationDetailItemTypeEnum.ContractTerms:
                        return NotificationDetailItem_CONTRACTTERMS;
                    case NotificationDetailItemTypeEnum.List:
                        return NotificationDetailItem_LIST;
                    case NotificationDetailItemTypeEnum.SignaturePad:
                        return NotificationDetailItem_SIGNATUREPAD;
                    case NotificationDetailItemTypeEnum.Text:
                        return NotificationDetailItem_TEXT;
                    // Types without a case of their own fall back to the text row.
                    default:
                        return NotificationDetailItem_TEXT;
                }
            }
            
            // Entries that are not NotificationDetailItem return the text row's layout resource id
            // itself, rather than one of the codes 0 to 5.
            return Resource.Layout.row_notification_detail_item_text;
        }

        override protected View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
		{
			// Stays 0 when the code matches none of the six checks below.
			int templateId = 0;

            if (viewType == NotificationDetailItem_BOOL)
            {
                templateId = Resource.Layout.row_notification_detail_item_bool;
            }
            if(viewType == NotificationDetailItem_CAPTUREIMAGE) 
            {
                templateId = Resource.Layout.row_notification_detail_item_captureimage;
            }
            if (viewType == NotificationDetailItem_CONTRACTTERMS)
            {
                templateId = Resource.Layout.row_notification_detail_item_contractterms;
            }
            if (viewType == NotificationDetailItem_LIST)
            {
                templateId = Resource.Layout.row_notification_detail_item_list;
            }
            if (viewType == NotificationDetailItem_SIGNATUREPAD)
            {
                templateId = Resource.Layout.row_notification_detail_item_signaturepad;
            }
            if (viewType == NotificationDetailItem_TEXT)
            {
                templateId = Resource.Layout.row_notification_detail_item_text;
            }

			// attachToRoot is false because RecyclerView attaches the row itself.
			return bindingContext.BindingInflate(templateId, parent, false);
        }
	}
}
