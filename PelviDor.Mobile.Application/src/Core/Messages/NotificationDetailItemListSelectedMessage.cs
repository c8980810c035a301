/*
 * One-way message pairing two strings, Id and OptionID, both stored exactly as the constructor
 * receives them; private setters keep the message unchanged once built, and neither value is
 * validated.
 */
using JalvaNex.Plugins.Notification.Messages.Base;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationDetailItemListSelectedMessage : NotificationOneWayMessage
    {
        #region Properties

        public string Id { get; private set; }
        public string OptionID { get; private set; }

        #endregion

        #region Constructor

        public NotificationDetailItemListSelectedMessage(object sender, string id, string optionID) : base(sender)
        {
            Id = id;
            OptionID = optionID;
        }

        #endregion
    }
}
