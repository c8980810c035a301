/*
 * Creates affected-volume holders for the selectable list. Each holder gets the volume click
 * command that the manager holds when that holder is created.
 */
using Android.Views;
using JalvaNex.Libraries.Droid.Support.V7.Components.Controls.SelectableRecyclerViewComponents;
using MvvmCross.Platforms.Android.Binding.BindingContext;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.ViewHolders
{
    public class AffectedVolumesRecyclerViewHolderManager : SelectableViewHolderManager
    {
        /// <summary>
        /// Holds only the most recently created holder.
        /// </summary>
        private AffectedVolumesRecyclerViewHolder _viewHolder;
        public ICommand VolumeClickCommand { get; set; }

        public AffectedVolumesRecyclerViewHolderManager() : base()
        {
        }

        public override SelectableViewHolder CreateNewHolder(View itemView, IMvxAndroidBindingContext context)
        {
            _viewHolder = new AffectedVolumesRecyclerViewHolder(itemView, context, VolumeClickCommand);
            return _viewHolder;
        }

        /// <summary>
        /// Call this before any holders are created, because holders that already exist keep the
        /// command they were built with.
        /// </summary>
        public void SetVolumeClickCommand(ICommand volumeClickCommand)
        {
            VolumeClickCommand = volumeClickCommand;
        }
    }
}
