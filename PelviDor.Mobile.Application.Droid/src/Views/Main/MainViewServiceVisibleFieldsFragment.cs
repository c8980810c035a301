/*
 * Shows a dialog listing the service fields that can be made visible, bound to a
 * MainServicesViewModel that the caller assigns. When built with a context, OnCreateDialog
 * inflates a bound list layout into an AlertDialog. It gives the list's recycler view a
 * WrappingLinearLayoutManager and adds Cancel and Accept buttons that run the view model's cancel
 * and confirm commands for visible fields. Without a context it returns null instead of a dialog.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using PelviDor.Mobile.Application.Droid.Controls.Utilities;
using JalvaNex.Libraries.Droid.Utils;
using JalvaNex.Libraries.Core.Logger;
using MvvmCross;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using JalvaNex.Libraries.Core.Utils;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Core.ViewModels.Support;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class MainViewServiceVisibleFieldsFragment : MvxDialogFragment, View.IOnClickListener
    {
        #region Attributes

        /// <summary>
        /// Context for the AlertDialog builder and the layout manager. It is null after the
        /// parameterless constructor, and OnCreateDialog then returns null.
        /// </summary>
        private readonly Context _context;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when Android recreates the fragment; no context is set.
        /// </summary>
        public MainViewServiceVisibleFieldsFragment()
        {
        }

        public MainViewServiceVisibleFieldsFragment(Context context) : base()
        {
            _context = context;
        }
        #endregion Constructors

        #region MvvmCross Override Methods

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must be set before BindingInflate so that the list binds to
            // ViewModel.
            this.EnsureBindingContextIsSet();

            if (_context != null)
            {
                // A null root is passed because the view goes to the builder, not to a parent.
                var dialogView = this.BindingInflate(Resource.Layout.viewServicesFilterVisibleFieldsList, null);

                //Create pop up
                var popupBuilder = new AlertDialog.Builder(_context);

                popupBuilder.SetView(dialogView);

                var servicesGridDialog = dialogView.FindViewById<SelectableRecyclerView>(Resource.Id.servicesGridDialog);
                if (servicesGridDialog != null)
                {
                    // HasFixedSize false tells the recycler view that its size may change with its
                    // content, so it is measured again when the bound items change.
                    servicesGridDialog.HasFixedSize = false;

                    var layoutManager = new WrappingLinearLayoutManager(_context);
                    servicesGridDialog.SetLayoutManager(layoutManager);
                }

                if (popupBuilder != null)
                {
                    // Cancel runs CancelServicesVisibleFieldsCommand. AlertDialog closes itself
                    // after a button click, so no Dismiss is called.
                    popupBuilder.SetNegativeButton(((MainServicesViewModel)ViewModel).TextSource.GetText("Common_Cancel"),
                                                         (sender, e) =>
                                                         {
                                                             ClickNegativeButton();
                                                         });
                    // Accept runs ConfirmServicesVisibleFieldsCommand, and the cast needs
                    // ViewModel to be a MainServicesViewModel.
                    popupBuilder.SetPositiveButton(((MainServicesViewModel)ViewModel).TextSource.GetText("Label_Button_Accept"),
                                                         (sender, e) =>
                                                         {
                                                             ClickPositiveButton();
                                                         });
                }
                // Create the Dialog here
                return popupBuilder.Create();
            }
            return null;
        }

        #endregion MvvmCross Override Methods

        #region Methods

        public void ClickNegativeButton()
        {
            ((MainServicesViewModel)ViewModel).CancelServicesVisibleFieldsCommand.Execute(null);
        }

        public void ClickPositiveButton()
        {
            ((MainServicesViewModel)ViewModel).ConfirmServicesVisibleFieldsCommand.Execute(null);
        }

        #endregion Methods
        #region View.IOnClickListener Members

        public void OnClick(View v)
        {
            // A view whose id is btnAcceptFilter runs the cancel command. Any other view,
            // including null, runs the confirm command.
            if (v != null && v.Id == Resource.Id.btnAcceptFilter)
            {
                ((MainServicesViewModel)ViewModel).CancelServicesVisibleFieldsCommand.Execute(null);
            }
            else
            {
                ((MainServicesViewModel)ViewModel).ConfirmServicesVisibleFieldsCommand.Execute(null);
            }
            // The dialog closes after either command.
            Dismiss();
        }

        #endregion View.IOnClickListener Members
    }
}
