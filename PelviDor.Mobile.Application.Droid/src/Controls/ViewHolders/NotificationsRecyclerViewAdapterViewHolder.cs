/*
 * A notification row holder that always stays recyclable. It sets the flag in the constructor and
 * again each time its view is attached.
 */
using Android.Views;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class NotificationsRecyclerViewAdapterViewHolder : MvxRecyclerViewHolder
    {
        public NotificationsRecyclerViewAdapterViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
            this.IsRecyclable = true;
        }

        public override void OnAttachedToWindow()
        {
            base.OnAttachedToWindow();
            // Clears any non-recyclable mark the holder got while it was detached.
            this.IsRecyclable = true;
        }

        public override void OnViewRecycled()
        {
            base.OnViewRecycled();
        }
    }
}
