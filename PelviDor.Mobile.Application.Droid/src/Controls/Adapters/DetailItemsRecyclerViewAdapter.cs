/*
 * Shows a list of ALVIVO detail items. GetItemViewType maps each item's Type to a code from 0 to
 * 10, and OnCreateViewHolder passes that code to InflateViewForHolder to pick the card layout.
 * OnBindViewHolder hands the item to the holder as its MvvmCross DataContext, and for Text items
 * it also writes the value straight into the card's edit text.
 */
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using PelviDor.Mobile.Application.Droid.Controls.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    /// <summary>
    /// Inflates one of eleven cards from each ALVIVODetailItem's Type and binds it. Rows are
    /// never recycled.
    /// </summary>
    public class DetailItemsRecyclerViewAdapter : MvxRecyclerAdapter
    {
        #region Attributes

        IMvxAndroidBindingContext _bindingContext;

        // This is a Standard Identifier for ViewHolders
        // You can use what ever value you want, as long as it is the same as which the view.Id is being set to 
        const int _mvxViewHolderId = unchecked((int)0x80000000);

        #endregion


        #region Constants

        /// <summary>
        /// Codes 0 to 10 link GetItemViewType to InflateViewForHolder. Code 0, the text card, is
        /// also the fallback for unknown types and for entries that are not detail items. A new
        /// card needs a code here, a case in the switch and a check in InflateViewForHolder.
        /// </summary>
        const int ALVIVODetailItemTypeText = 0;
        const int ALVIVODetailItemTypeBool = 1;

        const int ALVIVODetailItemTypePhotoList = 2;
        const int ALVIVODetailItemTypeInt = 3;

        const int ALVIVODetailItemTypeDate = 4;
        const int ALVIVODetailItemTypeList = 5;

        const int ALVIVODetailItemTypeProof = 6;

        const int ALVIVODetailItemTypeBarcodeList = 7;

        const int ALVIVODetailItemPointList = 8;
        const int ALVIVODetailItemVolumesReceived = 9;

        const int ALVIVODetailItemMultiSelectList = 10;

        #endregion


        public DetailItemsRecyclerViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {

        }

        public DetailItemsRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
            _bindingContext = bindingContext;
        }

        /// <summary>
        /// Each holder gets its own binding context, built from the parent's Context and the
        /// adapter's LayoutInflaterHolder, and is marked non-recyclable from the moment it is
        /// created.
        /// </summary>
        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // create an instance of MvxAndroidBindingContext if looking to bind yourself in code        
            var bindingContext = new MvxAndroidBindingContext(parent.Context, BindingContext.LayoutInflaterHolder);

            return new ALVIVODetailItemsRecyclerViewAdapterViewHolder(
                InflateViewForHolder(parent, viewType, bindingContext), bindingContext) { IsRecyclable = false };
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            // The flag is applied again on every bind, so no bound row goes back to the recycle
            // pool.
            holder.IsRecyclable = false;

            // DataContext is set before the text handling below, so the card's bindings already
            // point at the item when its value is written.
            var dataContext = this.GetItem(position);
            ((IMvxRecyclerViewHolder)holder).DataContext = dataContext;


            // For Text items the value is also written directly to the DetailItemTextEditText
            // inside relativeLayoutContainer. If either view is missing from the card, the write
            // is skipped without error.
            if(dataContext is ALVIVODetailItemText item)
            {
                var viewContainer = holder.ItemView.FindViewById<LinearLayout>(Resource.Id.relativeLayoutContainer);
                
                if(viewContainer != null)
                {
                    var editText = ((View)viewContainer).FindViewById<DetailItemTextEditText>(Resource.Id.item_text_text);

                    if(editText != null)
                        editText.Text = item.Value;
                }
            }
        }

        // When I choose the view layout, I must call here
        // https://learn.microsoft.com/en-us/dotnet/api/android.support.v7.widget.recyclerview.adapter.getitemviewtype?view=xamarin-android-sdk-12
        public override int GetItemViewType(int position)
        {
            // Only ALVIVODetailItem entries are mapped by Type. Other entries go to the final
            // return.
            if(this.GetItem(position) is ALVIVODetailItem detail)
            {
                switch (detail.Type)
                {
                    case ALVIVODetailItemTypeEnum.Text:
                        return ALVIVODetailItemTypeText;
                    case ALVIVODetailItemTypeEnum.Bool:
                        return ALVIVODetailItemTypeBool;

                    case ALVIVODetailItemTypeEnum.PhotoList:
                        return ALVIVODetailItemTypePhotoList;
                    case ALVIVODetailItemTypeEnum.Int:
                        return ALVIVODetailItemTypeInt;

                    case ALVIVODetailItemTypeEnum.Date:
                        return ALVIVODetailItemTypeDate;
                    case ALVIVODetailItemTypeEnum.List:
                        return ALVIVODetailItemTypeList;

                    case ALVIVODetailItemTypeEnum.Proof:
                        return ALVIVODetailItemTypeProof;

                    case ALVIVODetailItemTypeEnum.BarcodeList:
                        return ALVIVODetailItemTypeBarcodeList;

                    case ALVIVODetailItemTypeEnum.PointList:
                        return ALVIVODetailItemPointList;
                    case ALVIVODetailItemTypeEnum.VolumesReceived:
                        return ALVIVODetailItemVolumesReceived;
                    case ALVIVODetailItemTypeEnum.MultiSelectList:
                        return ALVIVODetailItemMultiSelectList;
                    // Type values that have no case of their own fall back to the text card.
                    default:
                        return ALVIVODetailItemTypeText;
                }
            }

            return ALVIVODetailItemTypeText;
        }

        override protected View InflateViewForHolder(ViewGroup parent, int viewType, IMvxAndroidBindingContext bindingContext)
        {
            // The constants are distinct, so each code matches at most one check below; a code
            // outside 0 to 10 leaves templateId at 0 for BindingInflate.
            int templateId = 0;
            /* Change Templates Layout */
            if (viewType == ALVIVODetailItemTypeText)
                templateId = Resource.Layout.card_detail_item_string_text;

            if (viewType == ALVIVODetailItemTypeBool)
                templateId = Resource.Layout.card_detail_item_bool;


            if (viewType == ALVIVODetailItemTypePhotoList)
                templateId = Resource.Layout.card_detail_item_photo_list;

            if (viewType == ALVIVODetailItemTypeInt)
                templateId = Resource.Layout.card_detail_item_int;


            if (viewType == ALVIVODetailItemTypeDate)
                templateId = Resource.Layout.card_detail_item_date;

            if (viewType == ALVIVODetailItemTypeList)
                templateId = Resource.Layout.card_detail_item_list;


            if (viewType == ALVIVODetailItemTypeProof)
                templateId = Resource.Layout.card_detail_item_proof;


            if (viewType == ALVIVODetailItemPointList)
                templateId = Resource.Layout.card_detail_item_pointlist;

            if (viewType == ALVIVODetailItemVolumesReceived)
                templateId = Resource.Layout.card_detail_item_volumes_received;

            if (viewType == ALVIVODetailItemTypeBarcodeList)
                templateId = Resource.Layout.card_detail_item_barcode_list;

            if (viewType == ALVIVODetailItemMultiSelectList)
                templateId = Resource.Layout.card_detail_item_multiselectlist;


            // attachToRoot is false because RecyclerView attaches the row itself.
            return bindingContext.BindingInflate(templateId, parent, false);
        }
    }
}
