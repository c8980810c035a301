namespace PelviDor.Mobile.Application.Droid.Views.Photos
{
    using Android.OS;
    using JalvaNex.Libraries.Droid.Support.V4.Components.Controls;
    using PelviDor.Mobile.Application.Droid.Views.Base;
    using PelviDor.Mobile.Application.ViewModels;

    /// <summary>
    /// A fragment for displaying the PhotoLit partial view.
    /// </summary>
    public class PhotoFreeCaptureViewPhotoListFragment : PelviDorFragmentView<PhotoFreeCaptureViewModel>
    {
        /// <summary>
        /// Gets the ID of the fragment.
        /// </summary>
        protected override int FragmentId
        {
            get
            {
                return 5;
            }
        }

        public bool ForceLastPhotoIndex { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PhotoFreeCaptureViewPhotoListFragment"/> class.
        /// </summary>
        /// <param name="viewModel">The Photo free capture view model.</param>
        public PhotoFreeCaptureViewPhotoListFragment(PhotoFreeCaptureViewModel viewModel)
            : base(viewModel)
        {
        }

        /// <summary>
        /// Parameterless constructor for the framework recreating the fragment.
        /// </summary>
        public PhotoFreeCaptureViewPhotoListFragment()
        {
        }

        /// <summary>
        /// Modify initial data once the page appears.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();
            // The flag is cleared before use, so only the first resume after it is set jumps to
            // the last photo; later resumes keep the user's position.
            if (ForceLastPhotoIndex)
            {
                ForceLastPhotoIndex = false;
                var viewPager = View.FindViewById<FragmentViewPager>(Resource.Id.photoPreview);
                // With an empty photo list this asks for item -1; the pager is also skipped when
                // the layout has no photo preview.
                viewPager?.SetCurrentItem(TypedViewModel.Photos.Count - 1, true);
            }
        }
    }
}
