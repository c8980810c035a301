/*
 * One-way notification that carries a batch of list item changes. The constructor stores the given
 * sequence reference without copying it or checking for null, and outside code can only read it.
 */
using JalvaNex.Plugins.Notification.Messages.Base;
using System.Collections.Generic;

namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    public class NotificationCollectionChangedMessage : NotificationOneWayMessage
    {
        public IEnumerable<ListItemChange> Changes { get; private set; }

        public NotificationCollectionChangedMessage(object sender, IEnumerable<ListItemChange> changes) : base(sender)
        {
            Changes = changes;
        }
    }
}
