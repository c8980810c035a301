using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Droid.Support.V4;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using PelviDor.Mobile.Application.ViewModels;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace PelviDor.Mobile.Application.Droid.Views.Configuration
{
    /// <summary>
    /// Dialog to choose the frequent menus. The configuration view model, with its frequent menu
    /// options loaded, must be assigned as ViewModel before it is shown; accept keeps the choice and
    /// cancel undoes it.
    /// </summary>
    public class ConfigurationFrequentMenusFragment : MvxDialogFragment
    {
        #region Attributes

        private readonly Context _context;

        #endregion

        #region Constructors

        public ConfigurationFrequentMenusFragment(Context context) : base()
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

            var dialogView = this.BindingInflate(Resource.Layout.Fragment_ConfigurationFrequentMenu, null);

            var popupBuilder = new AlertDialog.Builder(_context);
            popupBuilder.SetView(dialogView);

            popupBuilder.SetNegativeButton(((ConfigurationViewModel)ViewModel).TextSource.GetText("Label_Button_Cancel"),
                                                 (sender, e) =>
                                                 {
                                                     ClickNegativeButton();
                                                 });
            popupBuilder.SetPositiveButton(((ConfigurationViewModel)ViewModel).TextSource.GetText("Label_Button_Accept"),
                                                 (sender, e) =>
                                                 {
                                                     ClickPositiveButton();
                                                 });

            return popupBuilder.Create();
        }

        #endregion MvvmCross Override Methods

        #region Methods

        /// <summary>
        /// Keeps the selected frequent menus; the button closes the dialog.
        /// </summary>
        public void ClickPositiveButton()
        {
            ((ConfigurationViewModel)ViewModel).ConfirmFrequentMenusCommand.Execute(null);
        }

        /// <summary>
        /// Restores the frequent menus as loaded; the button closes the dialog.
        /// </summary>
        public void ClickNegativeButton()
        {
            ((ConfigurationViewModel)ViewModel).CancelFrequentMenusCommand.Execute(null);
        }

        #endregion Methods
    }
}
