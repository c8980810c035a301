using System.Collections;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Widget;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Binding.Views;
using PelviDor.Mobile.Application.Droid.Controls.Views.SpinnerWiError;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Configuration
{
    /// <summary>
    /// Options dialog of a SpinnerWiError. The options to list are assigned as DataContext before it
    /// is shown, each drawn with the spinner's item template; picking one hands it to the spinner
    /// and closes the dialog.
    /// </summary>
    public class SpinnerWiErrorFragment : MvxDialogFragment, AdapterView.IOnItemClickListener
    {
        #region Attributes

        private readonly Context _context;
        private readonly SpinnerWiError _spinnerWiError;
        private readonly int _templateId;

        #endregion

        #region Constructors

        public SpinnerWiErrorFragment(Context context, SpinnerWiError spinnerWiError, int templateId) : base()
        {
            _context = context;
            _spinnerWiError = spinnerWiError;
            _templateId = templateId;
        }

        #endregion Constructors

        #region MvvmCross Override Methods

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            this.EnsureBindingContextIsSet();

            var dialogView = this.BindingInflate(Resource.Layout.Fragment_SpinnerWiError, null);

            var optionsListView = dialogView.FindViewById<MvxListView>(Resource.Id.options);
            if (optionsListView != null)
            {
                // The options are read when the dialog is built, so each opening shows the list
                // assigned last.
                optionsListView.ItemTemplateId = _templateId;
                optionsListView.ItemsSource = DataContext as IEnumerable;
                optionsListView.OnItemClickListener = this;
            }

            var popupBuilder = new AlertDialog.Builder(_context);
            popupBuilder.SetView(dialogView);

            return popupBuilder.Create();
        }

        #endregion MvvmCross Override Methods

        #region AdapterView.IOnItemClickListener Members

        /// <summary>
        /// The position indexes the options assigned as DataContext, in their order.
        /// </summary>
        public void OnItemClick(AdapterView parent, Android.Views.View view, int position, long id)
        {
            var option = ((IEnumerable)DataContext).Cast<object>().ElementAt(position);
            _spinnerWiError.OnOptionSelected(option);
            Dismiss();
        }

        #endregion AdapterView.IOnItemClickListener Members
    }
}
