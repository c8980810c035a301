/*
 * Reuses the base's Result slot to carry a selected string key-value pair: the constructor hands
 * the pair to the base and Option casts Result back. If Result holds anything else, that unboxing
 * cast throws InvalidCastException.
 */
using JalvaNex.Libraries.Core.Messages.OneWay;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Messages
{
    public class NotificationOptionSelectedMessage : NotificationViewModelCommunicationMessage
    {
        #region Properties

        public KeyValuePair<string, string> Option => (KeyValuePair<string, string>)Result;

        #endregion

        #region Constructor

        public NotificationOptionSelectedMessage(object sender, KeyValuePair<string, string> selectedOption) : base(sender, selectedOption)
        {
        }

        #endregion
    }
}
