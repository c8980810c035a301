/*
 * Adapts a selectable recycler list of affected volumes. The constructor hands the base a new
 * AffectedVolumesRecyclerViewHolderManager and gives that manager a lazily created MvvmCross
 * command. Clicks that reach the command are forwarded to whichever AffectedVolumesViewModel has
 * been assigned to the property. Until a view model is assigned, clicks are ignored.
 */
using JalvaNex.Libraries.Droid.Support.V7.Components.Adapters;
using PelviDor.Mobile.Application.Core.ViewModels.Citibox;
using PelviDor.Mobile.Application.Droid.Controls.ViewHolders;
using System;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Droid.Controls.Adapters
{
    public class AffectedVolumesRecyclerViewAdapter : SelectableRecyclerViewAdapter
    {
        private AffectedVolumesViewModel _affectedVolumesViewModel;
        private ICommand _volumeClickCommand;

        public AffectedVolumesViewModel AffectedVolumesViewModel
        { 
            get { return _affectedVolumesViewModel; }
            set
            {
                _affectedVolumesViewModel = value;
            }
        }

        /// <summary>
        /// Created on first access and then reused, so the manager and any later caller share one
        /// command instance. It is virtual so a subclass can supply its own command.
        /// </summary>
        protected virtual ICommand VolumeClickCommand => _volumeClickCommand ?? (_volumeClickCommand = new MvvmCross.Commands.MvxCommand<AffectedVolume>(OnAffectedVolumeClick));

        /// <summary>
        /// The base stores the manager in _selectableViewHolderManager, so the constructor casts it
        /// back to hand over the click command.
        /// </summary>
        public AffectedVolumesRecyclerViewAdapter() : base(new AffectedVolumesRecyclerViewHolderManager())
        {
            ((AffectedVolumesRecyclerViewHolderManager)_selectableViewHolderManager).SetVolumeClickCommand(VolumeClickCommand);
        }

        private void OnAffectedVolumeClick(AffectedVolume affectedBarcode)
        {
            try
            {
                // A click with no volume, or one that arrives before a view model is set, does
                // nothing. Any exception from the view model is logged with its stack trace
                // instead of being rethrown.
                if (affectedBarcode != null && _affectedVolumesViewModel != null)
                {
                    _affectedVolumesViewModel.OnAffectedVolumeClick(affectedBarcode);
                }
            }
            catch (Exception e)
            {
                PelviDorDroidLog.Instance.Log(MvvmCross.Logging.MvxLogLevel.Error, () => e.Message + e.StackTrace);
            }
        }
    }
}
