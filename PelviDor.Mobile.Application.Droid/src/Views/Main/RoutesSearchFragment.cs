/*
 * Shows a route filter dialog over a RoutesViewModel, with code, description and responsible text
 * boxes plus Filter and All buttons. OnCreateDialog inflates a bound layout, hooks each box's
 * keyboard action to OnEditorAction and attaches the two buttons. Every path ends in the view
 * model's FilterCommand or ShowAllCommand. Keyboard actions go through OnClick with a null view,
 * which filters and then dismisses. ViewModel must be assigned before Show so the RoutesViewModel
 * casts succeed.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.Platforms.Android.Views.Fragments;
using PelviDor.Mobile.Application.ViewModels.Routes;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    /// <summary>
    /// Route search dialog; needs a context and a RoutesViewModel assigned before showing.
    /// </summary>
    [Activity(Icon = "@drawable/icon", ConfigurationChanges = ConfigChanges.Orientation, WindowSoftInputMode = SoftInput.AdjustResize | SoftInput.StateVisible)]
    public class RoutesSearchFragment : MvxDialogFragment, View.IOnClickListener, TextView.IOnEditorActionListener
    {
        #region Attributes

        /// <summary>
        /// Context supplied by the caller for the alert dialog builder; it stays null after
        /// recreation through the parameterless constructor, and then the host Activity is used
        /// instead.
        /// </summary>
        private readonly Context _context;

        #endregion

        #region Constructors

        /// <summary>
        /// Used when the framework recreates the fragment; it leaves _context null.
        /// </summary>
        public RoutesSearchFragment() : base()
        {
        }

        public RoutesSearchFragment(Context context) : base()
        {
            _context = context;
        }
        #endregion Constructors

        #region MvvmCross Override Methods

        public override Dialog OnCreateDialog(Bundle savedState)
        {
            // The binding context has to exist before BindingInflate, or the layout's bindings
            // have nothing to resolve against.
            this.EnsureBindingContextIsSet();

            // Recreated through the parameterless constructor, it has no view model to filter
            // with.
            if (ViewModel == null)
            {
                // Falls back to the plain framework dialog, which has no filter boxes and no
                // buttons.
                return base.OnCreateDialog(savedState);
            }

            // Inflated with no parent because the alert dialog takes the view over through
            // SetView.
            var dialogView = this.BindingInflate(Resource.Layout.viewRouteFilterVisible, null);

            //Create pop up
            var popupBuilder = new AlertDialog.Builder(_context ?? Activity);

            popupBuilder.SetView(dialogView);

            // Each filter box submits on the keyboard action through OnEditorAction.
            var FilterCode = dialogView.FindViewById<EditText>(Resource.Id.FilterCode);
            // Each lookup is null-checked, so a layout missing one of the boxes still builds a
            // working dialog.
            if (FilterCode != null)
            {
                FilterCode.SetOnEditorActionListener(this);
            }
            var FilterDescription = dialogView.FindViewById<EditText>(Resource.Id.FilterDescription);
            if (FilterDescription != null)
            {
                FilterDescription.SetOnEditorActionListener(this);
            }
            var FilterResponsible = dialogView.FindViewById<EditText>(Resource.Id.FilterResponsible);
            if (FilterResponsible != null)
            {
                FilterResponsible.SetOnEditorActionListener(this);
            }

            var viewModel = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();

            if (popupBuilder != null)
            {
                // Filter label runs ClickNegativeButton, which executes FilterCommand.
                popupBuilder.SetPositiveButton(((RoutesViewModel)ViewModel).TextSource.GetText("Label_Button_Common_Filter"),
                                                     (sender, e) =>
                                                     {
                                                         // Alert dialog buttons close the dialog themselves,
                                                         // so these handlers don't call Dismiss.
                                                         ClickNegativeButton();
                                                     });
                // All label runs ClickPositiveButton, which executes ShowAllCommand.
                popupBuilder.SetNegativeButton(((RoutesViewModel)ViewModel).TextSource.GetText("Label_Button_Common_All"),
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

        /// <summary>
        /// The command gets null, so anything it acts on must already be on the view model through
        /// the layout's bindings.
        /// </summary>
        public void ClickPositiveButton()
        {
            ((RoutesViewModel)ViewModel).ShowAllCommand.Execute(null);
        }

        public void ClickNegativeButton()
        {
            ((RoutesViewModel)ViewModel).FilterCommand.Execute(null);
        }
        #endregion Methods

        #region Fragment_Override_Methods

        /// <summary>
        /// Keyboard is forced visible; Dialog is dereferenced without a null check.
        /// </summary>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            Dialog.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
        }

        #endregion Fragment_Override_Methods

        #region View.IOnClickListener Members

        /// <summary>
        /// Only the btnAll id shows everything; every other view, or a null view, filters.
        /// </summary>
        public void OnClick(View v)
        {
            if (v != null && v.Id == Resource.Id.btnAll)
            {
                ((RoutesViewModel)ViewModel).ShowAllCommand.Execute(null);
            }
            else
            {
                ((RoutesViewModel)ViewModel).FilterCommand.Execute(null);
            }

            // Dismiss follows the command in both branches, so submitting from the keyboard also
            // closes the dialog.
            Dismiss();
        }
        #endregion View.IOnClickListener Members

        #region TextView.IOnEditorActionListener Members

        /// <summary>
        /// Any editor action filters and dismisses; returning true consumes the event.
        /// </summary>
        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            OnClick(null);

            return true;
        }

        #endregion TextView.IOnEditorActionListener Members
    }
}
