/*
 * Shows a page bound to the shared MainServicesViewModel. It adds nothing to its base view except
 * reporting its fragment id and turning off the options menu after the base has inflated the view.
 */
using Android.OS;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Views.Base;
using MvvmCross.Binding.BindingContext;
using PelviDor.Mobile.Application.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Main
{
    public class MainViewDragSortFragment : PelviDorFragmentView<MainServicesViewModel>
    {
        #region Properties

        protected override int FragmentId => 3;

        #endregion

        public MainViewDragSortFragment(MainServicesViewModel viewModel) 
            : base(viewModel)
        { }

        /// <summary>
        /// Android needs a public parameterless constructor to recreate a fragment, and this one
        /// sets no view model.
        /// </summary>
        public MainViewDragSortFragment()
        { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = base.OnCreateView(inflater, container, savedInstanceState);

            HasOptionsMenu = false;

            return view;
        }

    }
}
