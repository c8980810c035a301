/*
 * A group of VolumeReceived items that adds a Volumes text to what GroupItem holds, and Volumes
 * raises a change notification only when its value differs.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Application.Core.Models.VolumesReceived;
using PelviDor.Mobile.Business.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models
{
    public class VolumesReceivedGroupItem : GroupItem<VolumeReceived>
    {
        #region Fields
        
        private string _volumes;
        
        #endregion

        #region Properties

        public string Volumes
        {
            get => _volumes;
            set
            {
                if (_volumes != value)
                {
                    _volumes = value;
                    RaisePropertyChanged(() => Volumes);
                }
            }
        }
        
        #endregion

        #region Constructor
        
        /// <summary>
        /// Copies whatever the base copy constructor takes from the given group, but Volumes is not
        /// copied and stays null.
        /// </summary>
        public VolumesReceivedGroupItem(GroupItem<VolumeReceived> groupItemToCopy) : base(groupItemToCopy)
        {
        }
        
        public VolumesReceivedGroupItem(string id, string title, IEnumerable<VolumeReceived> collection, string volumes, int order = 0, string icon = "") : base(id, title, collection, order, icon)
        {
            // Goes through the property so the notification path runs, whereas passing null leaves
            // the field null and raises nothing, because the values are equal.
            Volumes = volumes;
        }
        
        #endregion
    }
}
