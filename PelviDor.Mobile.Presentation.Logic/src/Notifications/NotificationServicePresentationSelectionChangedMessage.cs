/*
 * A one-way notification that carries its sender and the service presentation whose selection
 * changed. The service is set at construction and exposed read-only to subscribers.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Presentation.Logic.Notifications
{
    public class NotificationServicePresentationSelectionChangedMessage : NotificationOneWayMessage
    {
        public Busines.Entities.Operation.IServicePresentation Service { get; private set; }

        public NotificationServicePresentationSelectionChangedMessage(object sender, Busines.Entities.Operation.IServicePresentation service) : base(sender)
        {
            Service = service;
        }
    }
}
