/*
 * Shows a dialog for choosing which route fields are visible, bound to a RoutesViewModel.
 * OnCreateDialog sets the binding context, inflates the bound list layout into an AlertDialog and
 * adds Cancel and Accept buttons with localized labels. Each button runs the matching view model
 * command and then dismisses the dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using PelviDor.Mobile.Application.ViewModels.Routes;
using Android.Support.V7.Widget;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class RoutesVisibleFieldsFragment : MvxDialogFragment
    {
        #region Attributes

        /// <summary>
        /// The only constructor sets this context, which the AlertDialog builder uses.
        /// </summary>
        private readonly Context _context;

        #endregion

        #region Constructors

        public RoutesVisibleFieldsFragment(Context context) : base()
        {
            _context = context;
        }
        #endregion Constructors

        #region MvvmCross Override Methods

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // Binding must be ready before inflating so that the field list binds to ViewModel.
            this.EnsureBindingContextIsSet();

            var dialogView = this.BindingInflate(Resource.Layout.viewRouteFilterVisibleFieldsList, null);

            //Create pop up
            var popupBuilder = new AlertDialog.Builder(_context);

            popupBuilder.SetView(dialogView);

            if (popupBuilder != null)
            {
                // ViewModel must be a RoutesViewModel, because the cast reads TextSource for the
                // button labels.
                popupBuilder.SetNegativeButton(((RoutesViewModel)ViewModel).TextSource.GetText("Label_Button_Cancel"),
                                                     (sender, e) =>
                                                     {
                                                         ClickNegativeButton();
                                                     });
                popupBuilder.SetPositiveButton(((RoutesViewModel)ViewModel).TextSource.GetText("Label_Button_Accept"),
                                                     (sender, e) =>
                                                     {
                                                         ClickPositiveButton();
                                                     });
            }
            // Create the Dialog here
            return popupBuilder.Create();
        }

        #endregion MvvmCross Override Methods

        #region Methods
        public void ClickPositiveButton()
        {
            ((RoutesViewModel)ViewModel).AcceptVisibleFieldsCommand.Execute(null);
            // Dismiss runs after the command, so the command still sees the dialog's bound state.
            this.Dismiss();
        }

        public void ClickNegativeButton()
        {
            ((RoutesViewModel)ViewModel).CancelVisibleFieldsCommand.Execute(null);
            // Cancel follows the same order: the command runs first, then the dialog closes.
            this.Dismiss();
        }

        #endregion Methods
    }
}
