/*
 * A detail-row holder that turns off recycling, so RecyclerView never puts it in the pool for
 * reuse by another item.
 */
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class DetailItemsRecyclerViewAdapterViewHolder : MvxRecyclerViewHolder
    {
        public DetailItemsRecyclerViewAdapterViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            this.IsRecyclable = false;
        }

        public override void OnViewRecycled()
        {
            base.OnViewRecycled();
        }
    }
}
