/*
 * A list item holder that turns a tap on one tagged layout into a command call. The bound data
 * context is passed as the command argument, and the tap is ignored when there is no command or no
 * item, or when the command refuses the item.
 */
using Android.Views;
using Android.Widget;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class AffectedVolumesRecyclerViewHolder : SelectableViewHolder, View.IOnClickListener
    {
        public ICommand VolumeClickCommand { get; set; }

        public AffectedVolumesRecyclerViewHolder(View itemView, IMvxAndroidBindingContext context, ICommand volumeClickCommand) : base(itemView, context)
        {
            // Stored once at construction. The manager passes the command it holds at the moment
            // it creates this holder.
            VolumeClickCommand = volumeClickCommand;
            LinearLayout affectedVolumesLinearLayout = itemView.FindViewWithTag("AffectedVolumeLinearLayout") as LinearLayout;
            // If the layout has no view tagged AffectedVolumeLinearLayout, the holder gets no
            // click handling.
            if (affectedVolumesLinearLayout != null)
            {
                affectedVolumesLinearLayout.SetOnClickListener(this);
            }
        }

        public void OnClick(View v)
        {
            if (VolumeClickCommand == null)
                return;
            var data = this.DataContext;
            if (data == null)
                return;
            if (!VolumeClickCommand.CanExecute(data))
                return;
            VolumeClickCommand.Execute(data);
        }
    }
}
