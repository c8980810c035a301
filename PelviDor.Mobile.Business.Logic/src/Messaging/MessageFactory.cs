using PelviDor.Mobile.Business.Entities.Messaging;

namespace PelviDor.Mobile.Business.Logic.Messaging
{
    /// <summary>
    /// Gives the handler of each message type.
    /// </summary>
    public class MessageFactory
    {
        public static MessageFactory Instance { get; } = new MessageFactory();

        private MessageFactory()
        {
        }

        /// <summary>
        /// SMS, self-generated alerts, service confirmations and tasks have their own handler;
        /// every other type is an internal message.
        /// </summary>
        public MessageBaseClass GetMessage(MessageTypeEnum messageType)
        {
            switch (messageType)
            {
                case MessageTypeEnum.SMS:
                    return SmsMessage.Instance;
                case MessageTypeEnum.SelfGenerated:
                    return SelfCreatedMessage.Instance;
                case MessageTypeEnum.UnconfirmedServices:
                    return ServiceConfirmations.Instance;
                case MessageTypeEnum.Task:
                case MessageTypeEnum.LateTasks:
                    return TaskMessage.Instance;
                default:
                    return InternalMessage.Instance;
            }
        }
    }
}
