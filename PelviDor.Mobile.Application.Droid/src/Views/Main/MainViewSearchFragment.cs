/*
 * Shows a service filter dialog bound to a MainServicesViewModel that the caller assigns before
 * showing it. When built with a context, OnCreateDialog inflates a bound layout into an
 * AlertDialog and routes the keyboard action of both text fields to this class. It also labels two
 * buttons with localized texts: the Filter button runs FilterServicesCommand and the All button
 * runs ShowAllServicesCommand. A keyboard action in a field goes through OnClick with no view, so
 * it filters and dismisses the dialog. OnActivityCreated forces the soft keyboard to show.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls;
using JalvaNex.Libraries.Droid.Utils;
using JalvaNex.Libraries.Core.Logger;
using MvvmCross;
using JalvaNex.Libraries.Core.Utils;
using PelviDor.Mobile.Application.ViewModels;
using JalvaNex.Libraries.Core.ViewModels.Support;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class MainViewSearchFragment : MvxDialogFragment, View.IOnClickListener, TextView.IOnEditorActionListener
    {
        #region Attributes

        /// <summary>
        /// Context for the AlertDialog builder. It is null after the parameterless constructor,
        /// which makes OnCreateDialog fall back to the base dialog.
        /// </summary>
        private readonly Context _context;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when Android recreates the fragment; no context is set.
        /// </summary>
        public MainViewSearchFragment()
        {
        }

        public MainViewSearchFragment(Context context) : base()
        {
            _context = context;
        }
        #endregion Constructors

        #region MvvmCross Override Methods

        /// <summary>
        /// Returns the base dialog when no context was passed, as after recreation through the
        /// parameterless constructor.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context must exist before BindingInflate so that the inflated layout's
            // bindings attach to ViewModel.
            this.EnsureBindingContextIsSet();

            if (_context != null)
            {
                // A null root is passed because the builder, not a parent view, takes the inflated
                // view.
                var dialogView = this.BindingInflate(Resource.Layout.viewFilterVisible, null);

                //Create pop up
                var popupBuilder = new AlertDialog.Builder(_context);

                popupBuilder.SetView(dialogView);

                // Both fields are optional in the layout, and each one found gets this class as
                // its editor action listener.
                var filterText = dialogView.FindViewById<EditText>(Resource.Id.FilterText);
                if (filterText != null)
                {
                    filterText.SetOnEditorActionListener(this);
                }

                var filterService = dialogView.FindViewById<EditText>(Resource.Id.FilterService);
                if (filterService != null)
                {
                    filterService.SetOnEditorActionListener(this);
                }


                var viewModel = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

                if (popupBuilder != null)
                {
                    // ViewModel is cast to MainServicesViewModel for its TextSource, so a view
                    // model of another type throws InvalidCastException here. AlertDialog closes
                    // itself after a button click, which is why these handlers do not call
                    // Dismiss.
                    popupBuilder.SetPositiveButton(((MainServicesViewModel)ViewModel).TextSource.GetText("Label_Button_Common_Filter"),
                                                     (sender, e) =>
                                                     {
                                                       ClickNegativeButton();
                                                     });
                    // The button labelled with the "all" text runs ShowAllServicesCommand through
                    // ClickPositiveButton.
                    popupBuilder.SetNegativeButton(((MainServicesViewModel)ViewModel).TextSource.GetText("Label_Button_Common_All"),
                                                         (sender, e) =>
                                                         {
                                                             ClickPositiveButton();
                                                         });
                }
                // Create the Dialog here
                return popupBuilder.Create();
            }
            // Reached only when no context was given.
            return base.OnCreateDialog(savedState);
        }

        #endregion MvvmCross Override Methods

        #region Methods

        public void ClickPositiveButton()
        {
            ((MainServicesViewModel)ViewModel).ShowAllServicesCommand.Execute(null);
        }

        public void ClickNegativeButton()
        {
            ((MainServicesViewModel)ViewModel).FilterServicesCommand.Execute(null);
        }
        #endregion Methods

        #region Fragment_Override_Methods

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            if (Dialog != null)
            {
                // StateAlwaysVisible shows the keyboard whenever the dialog window gets focus.
                // Dialog is null when the fragment is not shown as a dialog, hence the check.
                Dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
            }
        }

        #endregion Fragment_Override_Methods

        #region View.IOnClickListener Members

        public void OnClick(View v)
        {
            // Only a view whose id is btnAll shows all services. Any other view, and a null view,
            // apply the filter.
            if (v != null && v.Id == Resource.Id.btnAll)
            {
                ((MainServicesViewModel)ViewModel).ShowAllServicesCommand.Execute(null);
            }
            else
            {
                ((MainServicesViewModel)ViewModel).FilterServicesCommand.Execute(null);
            }

            // The dialog closes after either command.
            Dismiss();
        }
        #endregion View.IOnClickListener Members

        #region TextView.IOnEditorActionListener Members

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            // Any editor action filters and closes the dialog, whatever the actionId. Returning
            // true marks the action as handled, so the keyboard's default action does not run.
            OnClick(null);

            return true;
        }

        #endregion TextView.IOnEditorActionListener Members

    }
}
