namespace PelviDor.Mobile.Application.Droid.Views.Signature
{
    using Android.Content;
    using Android.Widget;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;

    /// <summary>
    /// A fragment for displaying a list of satisfactions related to a signature.
    /// </summary>
    public class SatisfactionLevelFragment : PelviDorDialogFragmentView<SignatureCaptureViewModel>, AdapterView.IOnItemClickListener
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SatisfactionLevelFragment"/> class.
        /// </summary>
        /// <param name="viewModel">The signature capture view model</param>
        /// <param name="context">The current context</param>
        public SatisfactionLevelFragment(SignatureCaptureViewModel viewModel, Context context)
            : base(viewModel, context)
        {
        }

        /// <summary>
        /// Handles any click operations before creating the dialog
        /// </summary>
        /// <param name="view">The dialog view</param>
        protected override void LastChanceCreateDialog(Android.Views.View view)
        {
            // Without this listener, tapping a level would neither record it nor close the dialog.
            MvvmCross.Platforms.Android.Binding.Views.MvxListView mvxListView = view.FindViewById<MvvmCross.Platforms.Android.Binding.Views.MvxListView>(Resource.Id.LeagueSelector);

            // If the layout lacks this list, the dialog still shows, but choosing a level has no
            // effect.
            if (mvxListView != null)
                mvxListView.OnItemClickListener = this;
        }

        /// <summary>
        /// Handles the item click on the satifaction levels list
        /// </summary>
        /// <param name="parent">Container</param>
        /// <param name="view">Selected View</param>
        /// <param name="position">Position</param>
        /// <param name="id">Selected Id</param>
        public void OnItemClick(AdapterView parent, Android.Views.View view, int position, long id)
        {
            // The position indexes SatisfactionLevels directly, so the list must be bound to that
            // same collection in the same order, or the wrong level is stored.
            MyViewModel.SetSatisfactionLevel(MyViewModel.SatisfactionLevels[position].ToString());
            // The dialog closes only after the level is set, so the dismissal cannot come before
            // the value is stored.
            this.Dismiss();
        }
    }
}
