/*
 * Copies downloaded sync objects onto local entities through SyncTypeConverter subclasses that use
 * GetTargetObjectFromAttributes. It checks that coded string fields end up as enums, integers or
 * trimmed strings. Each test adds its source type to the shared SyncEntityInfoList before
 * converting.
 */
using System;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;
using Xunit;

namespace Libraries.Tests.Entities
{
    /// <summary>
    /// A downloaded service is copied onto the local entity by its sync attributes, each coded
    /// field going through its parser.
    /// </summary>
    public class ServiceDetailsSyncMappingTests
    {
        private class Converter : SyncTypeConverter<ServiceDetails, ServiceEntity>
        {
            /// <summary>
            /// Creates an empty entity and lets the base class fill it from the attributes; Parse
            /// only delegates here.
            /// </summary>
            public override ServiceEntity GetTargetObject(ServiceDetails originObject)
            {
                var entity = new ServiceEntity();
                GetTargetObjectFromAttributes(entity, originObject);
                return entity;
            }

            public override ServiceEntity Parse(ServiceDetails value) => GetTargetObject(value);
        }

        private class MessageConverter : SyncTypeConverter<UserMessage, Message>
        {
            public override Message GetTargetObject(UserMessage originObject)
            {
                var message = new Message();
                GetTargetObjectFromAttributes(message, originObject);
                return message;
            }

            public override Message Parse(UserMessage value) => GetTargetObject(value);
        }

        [Fact]
        public void CodedFieldsArriveAsTheirEnums()
        {
            // The source type's info is added to the singleton list, keyed by the type's name,
            // before the conversion.
            SyncEntityInfoList.Instance.Add(typeof(ServiceDetails).Name, new SyncEntityInfo(typeof(ServiceDetails)));
            var details = new ServiceDetails
            {
                ServiceCode = "SC1",
                CurrentState = " FIR",
                CollectType = "02",
                ServiceType = 2,
                LastChangeSource = "A",
                FinalState = "16 "
            };

            var entity = new Converter().GetTargetObject(details);

            Assert.Equal("SC1", entity.ServiceCode);
            // The leading space of " FIR" does not stop it mapping to Picked.
            Assert.Equal(ServiceStateTypeEnum.Picked, entity.CurrentState);
            Assert.Equal(CollectTypeEnum.ToBePaid, entity.CollectType);
            // A numeric code maps as well: ServiceType 2 becomes Picking.
            Assert.Equal(ServiceTypeEnum.Picking, entity.ServiceType);
            Assert.Equal(LastChangeSourceEnum.NonDocumentedOnServer, entity.LastChangeSource);
            // FinalState stays a string, with the trailing space of "16 " trimmed.
            Assert.Equal("16", entity.FinalState);
        }

        [Fact]
        public void DownloadedMessagesKeepTheirIdAndType()
        {
            SyncEntityInfoList.Instance.Add(typeof(UserMessage).Name, new SyncEntityInfo(typeof(UserMessage)));
            var uid = Guid.NewGuid();

            var message = new MessageConverter().GetTargetObject(new UserMessage { ID = "12", MessageType = "2", RecordUID = uid, Text = "t" });

            // ID arrives as the string "12" and becomes the integer MessageID; MessageType "2"
            // becomes Task.
            Assert.Equal(12, message.MessageID);
            Assert.Equal(MessageTypeEnum.Task, message.MessageType);
            Assert.Equal(uid, message.RecordUID);
            // Text that matches no message type parses to Unknown instead of throwing.
            Assert.Equal(MessageTypeEnum.Unknown, new MessageTypeEnumConverter().Parse("Nope"));
        }
    }
}
