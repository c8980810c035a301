/*
 * Supplies pages to a fragment view pager. Each page is a new SignatureViewPagerTypeFragment built
 * from the adapter's binding context, its item template id and the raw item at that position.
 */
using Android.Support.V4.App;
using Android.Views;
using PelviDor.Mobile.Application.Droid.Controls.Adapters.Signature;
using JalvaNex.Libraries.Core.ViewModels;
using JalvaNex.Libraries.Droid.Support.V4.Components.Adapters;
using MvvmCross;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class SignatureViewPagerAdapter : FragmentViewPagerStateAdapter
    {
        private View _view;
        private const string _titleDrawablePrefix = "ic_title_";

        public SignatureViewPagerAdapter(FragmentManager fragmentManager, int itemTemplateId) : base(fragmentManager, itemTemplateId)
        {
        }

        /// <summary>
        /// The optional view defaults to null and is stored in _view.
        /// </summary>
        public SignatureViewPagerAdapter(FragmentManager fragmentManager, int itemTemplateId, IMvxAndroidBindingContext bindingContext, View view = null) : base(fragmentManager, itemTemplateId, bindingContext)
        {
            _view = view;
        }

        /// <summary>
        /// Builds a fresh fragment each time the pager asks for a page.
        /// </summary>
        public override Fragment GetItem(int position)
        {
            return new SignatureViewPagerTypeFragment(BindingContext, ItemTemplateId, GetRawItem(position));
        }
    }
}
