/*
 * Recycler adapter that binds through MvvmCross, using the current Android binding context unless
 * one is passed in. It clears all of that context's bindings when its Java peer is finalized.
 */
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class CustomMvxRecyclerViewAdapter : MvxRecyclerAdapter
    {
        public CustomMvxRecyclerViewAdapter() : this(MvxAndroidBindingContextHelpers.Current())
        {
        }

        public CustomMvxRecyclerViewAdapter(IMvxAndroidBindingContext bindingContext) : base(bindingContext)
        {
        }

        protected override void JavaFinalize()
        {
            // A null context is skipped, and the bindings are cleared before the base finalizer
            // runs.
            if (BindingContext != null)
                BindingContext.ClearAllBindings();

            base.JavaFinalize();
        }
    }
}
