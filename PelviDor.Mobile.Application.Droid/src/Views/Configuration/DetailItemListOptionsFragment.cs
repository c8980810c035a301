using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Configuration
{
    /// <summary>
    /// Dialog listing the options of an anomaly's detail item list. The anomaly view model must be
    /// assigned as ViewModel, with the list loaded, before it is shown; the layout binds to it, and
    /// the view that opened the dialog dismisses it once an option is selected.
    /// </summary>
    public class DetailItemListOptionsFragment : MvxDialogFragment
    {
        #region Attributes

        private readonly Context _context;

        #endregion

        #region Constructors

        public DetailItemListOptionsFragment(Context context) : base()
        {
            _context = context;
        }

        #endregion Constructors

        #region MvvmCross Override Methods

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must exist before BindingInflate, or the options list has
            // nothing to bind to.
            this.EnsureBindingContextIsSet();

            var dialogView = this.BindingInflate(Resource.Layout.Fragment_DetailItemListOptions, null);

            var popupBuilder = new AlertDialog.Builder(_context);
            popupBuilder.SetView(dialogView);

            return popupBuilder.Create();
        }

        #endregion MvvmCross Override Methods
    }
}
