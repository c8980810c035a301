namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Messaging;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Business.Logic.Messaging;
	using PelviDor.Mobile.Libraries.Utilities.Sync;
	using JalvaNex.Libraries.Utilities.Extensions;

	/// <summary>
	/// Definition of specific type converter for UserMessage entity
	/// </summary>
	/// <seealso cref="PelviDor.Mobile.Libraries.Utilities.Sync.SyncTypeConverter{PelviDor.Mobile.Business.Entities.Sync.UserMessage, PelviDor.Mobile.Business.Entities.Messaging.Message}" />
	public class UserMessageTypeConverter : SyncTypeConverter<UserMessage, Message>
	{
        /// <summary>
        /// Parses the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>A message</returns>
        public override Message Parse(UserMessage value)
		{
			var message = this.GetTargetObject(value);

			return message;
		}

		/// <summary>
		/// Gets the target object.
		/// </summary>
		/// <param name="originObject">The origin object.</param>
		/// <returns>A specific message instance</returns>
		public override Message GetTargetObject(UserMessage originObject)
		{
			var message = new Message();

			// The message type string picks which parser reads Text, so unknown type strings
			// depend on Parse2Enum's behaviour.
			var messageType = originObject.MessageType.Parse2Enum<MessageTypeEnum>(false);

			// Text is parsed before the attribute copy, so attribute values overwrite any members
			// both of them set.
			MessageFactory.Instance.GetMessage(messageType).Parse(message, originObject.Text);

			this.GetTargetObjectFromAttributes(message, originObject);

			// The key joins the message ID and the numeric type, e.g. ID 57 with type 3 gives
			// "573", so one ID can be stored under several types.
			message.MessagePK = message.MessageID.ToString() + Convert.ToInt32(message.MessageType);
			message.RowVersion = originObject.RowVersion.ToArray();

			return message;
		}
	}
}
