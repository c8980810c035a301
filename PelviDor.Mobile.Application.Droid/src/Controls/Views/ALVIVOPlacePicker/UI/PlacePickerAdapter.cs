using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Google.Places;
using PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.AuxiliaryClasses;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PelviDor.Mobile.Application.Droid.Controls.Views.ALVIVOPlacePicker.UI
{
    /// <summary>
    /// Lists the places. A tap on a row opens the confirmation dialog through the activity.
    /// </summary>
    public class PlacePickerAdapter : RecyclerView.Adapter
    {
        private List<Place> _places;
        private PlaceViewHolder _vh;
        private RecyclerView _recyclerView;
        private ALVIVOPlacePickerActivity _alviVoPlacePickerActivity;

        public PlacePickerAdapter(List<Place> places, RecyclerView recyclerView, ALVIVOPlacePickerActivity alviVoPlacePickerActivity)
        {
            _places = places;
            _recyclerView = recyclerView;
            _alviVoPlacePickerActivity = alviVoPlacePickerActivity;
        }

        /// <summary>
        /// A null list counts as empty.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                if (_places == null)
                {
                    return 0;
                }

                return _places.Count();
            }
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            _vh = holder as PlaceViewHolder;

            _vh.PlaceTextViewName.Text = _places[position].Name;

            // The address text is still assigned when hidden, so a recycled row never keeps the
            // previous address.
            if (string.IsNullOrEmpty(_places[position].Address))
            {
                _vh.PlaceTextViewAddress.Visibility = ViewStates.Gone;
            }
            else
            {
                _vh.PlaceTextViewAddress.Visibility = ViewStates.Visible;
            }
            _vh.PlaceTextViewAddress.Text = _places[position].Address;
            _vh.PlaceImageView.SetImageResource(GetPlaceDrawableRes(_vh.Context, _places[position]));

            // Unsubscribing first keeps recycled views from collecting duplicate handlers, which
            // would open the dialog once per rebind.
            _vh.ItemView.Click -= Place_Click;
            _vh.ItemView.Click += Place_Click;


            // Se usa el método GetChildAdapterPosition en vez de getAdapterPosition ya que es más fiable cuando se
            // usan animaciones de cambios en los datos del adaptador.Con getAdapterPosition(), si el objeto RecyclerView
            // está animando un ítem que fue borrado o movido, este método puede devolver RecyclerView.NO_POSITION en caso
            // de estar los datos obsoletos o devolver un valor incorrecto en caso de que la disposición esté obsoleta.Con
            // getChildAdapterPosition() no se presentan estos problemas, pero siempre hay que realizar la comporbación de
            // que devuelve valores válidos.
            // http://android-developers.blogspot.com.es/2014/05/an-in-depth-look-at-new-recyclerview.html
        }

        /// <summary>
        /// The position comes from the tapped view, not from the bind-time index, because rows are
        /// recycled.
        /// </summary>
        private void Place_Click(object sender, EventArgs e)
        {
            var position = _recyclerView.GetChildAdapterPosition((View)sender);
            if (position == RecyclerView.NoPosition)
            {
                return;
            }
            var place = _places[position];
            _alviVoPlacePickerActivity.ShowConfirmPlacePopup(place);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            var itemView = LayoutInflater.From(parent.Context).
                   Inflate(Resource.Layout.place_list_item, parent, false);

            _vh = new PlaceViewHolder(itemView);

            return _vh;
        }

        /// <summary>
        /// For each place type, looks for a drawable named "ic_places_&lt;type&gt;", e.g. BAKERY
        /// becomes ic_places_bakery. The first one found wins, otherwise the generic icon is used.
        /// </summary>
        private int GetPlaceDrawableRes(Context context, Place place)
        {
            var drawableRes = 0;
            const string drawableType = "drawable";
            var packageName = context.PackageName;

            if (place.Types != null)
            {
                // Find icon by place type.
                foreach (var placeType in place.Types)
                {
                    // The invariant culture-like en-US lowercasing avoids locale-specific casing,
                    // such as the Turkish dotless i, breaking the resource names.
                    var drawableName = placeType.Name().ToLower(new CultureInfo("en-US", false));
                    drawableRes = context.Resources.GetIdentifier(
                        $"ic_places_{drawableName}",
                        drawableType,
                        packageName);
                    if (drawableRes > 0)
                    {
                        return drawableRes;
                    }
                }
            }

            // Just in case, return default icon.
            return Resource.Drawable.ic_places;
        }
    }
}
