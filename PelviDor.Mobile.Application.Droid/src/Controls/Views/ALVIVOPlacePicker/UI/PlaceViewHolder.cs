/*
 * Holds the views of one place list row, found once when the row is created. PlacePickerAdapter
 * can then fill the name, address and icon on each bind without searching the layout again.
 */
using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.UI
{
    public class PlaceViewHolder : RecyclerView.ViewHolder
    {
        public Context Context;
        public TextView PlaceTextViewName;
        public TextView PlaceTextViewAddress;
        public ImageView PlaceImageView;
        public ICommand ClickCommand;

        public PlaceViewHolder(View itemView) : base(itemView)
        {
            // The row's context is kept so the adapter can look up drawables by resource name.
            Context = ItemView.Context;

            PlaceTextViewName = itemView.FindViewById<TextView>(Resource.Id.place_name_text_view);
            PlaceTextViewAddress = itemView.FindViewById<TextView>(Resource.Id.place_address_text_view);
            PlaceImageView = itemView.FindViewById<ImageView>(Resource.Id.place_icon_image_view);
        }
    }
}
