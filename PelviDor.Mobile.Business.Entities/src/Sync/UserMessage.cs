using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// A message for the user, with the fields of a reference record plus the volumes it refers
    /// to. Its id, type and record id are copied onto the local Message; the handler of the
    /// message type reads Text itself.
    /// </summary>
    [SyncEntity(EntityType = typeof(Message))]
    public class UserMessage
    {
        [SyncProperty(Parser = typeof(MessageTypeEnumConverter))]
        public string MessageType { get; set; }

        [SyncProperty(TargetPropertyName = "MessageID", TargetPropertyType = typeof(int))]
        public string ID { get; set; }

        public Guid RecordUID { get; set; }

        [SyncProperty(Ignore = true)]
        public List<byte> RowVersion { get; set; }

        [SyncProperty(Ignore = true)]
        public string Text { get; set; }

        [SyncProperty(Ignore = true)]
        public string Volumes { get; set; }
    }
}
