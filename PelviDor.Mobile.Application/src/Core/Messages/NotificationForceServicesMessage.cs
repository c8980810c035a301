/*
 * One-way message keeping a service index in a readonly backing field; ServiceIndex is a
 * getter-only wrapper over it, so the value cannot change after construction, and it is not
 * range-checked.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationForceServicesMessage : NotificationOneWayMessage
    {
        #region Fields

        private readonly int _serviceIndex;

        #endregion

        #region Properties

        public int ServiceIndex => _serviceIndex;

        #endregion
        #region Constructor

        public NotificationForceServicesMessage(object sender, int serviceIndex): base(sender)
        {
            _serviceIndex = serviceIndex;
        }

        #endregion
    }
}
