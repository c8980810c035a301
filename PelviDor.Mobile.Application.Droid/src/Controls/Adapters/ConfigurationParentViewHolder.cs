using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.ExpandableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    /// <summary>
    /// Header row of a settings group; a tap on it expands or collapses the group.
    /// </summary>
    public class ConfigurationParentViewHolder : ParentViewHolder
    {
        public ConfigurationParentViewHolder(View itemView, IMvxAndroidBindingContext context) : base(itemView, context)
        {
        }
    }
}
