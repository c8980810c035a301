/*
 * Stores messages in the Messages table and converts between that row shape and the business
 * Message entity, copying each field one for one. The four enum-typed fields (state, source, task
 * state and type) keep their enum types on both sides. The two nullable dates stay nullable, so a
 * missing date round-trips as null. RecordUID is the only field whose form changes, from Guid to
 * string and back.
 */
using JalvaNex.Plugins.Storage;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using SQLite;
using System;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel
{
    [Table("Messages")]
    public sealed class Message : IConvertible<Business.Entities.Messaging.Message, Message>
    {
		/// <summary>
		/// MessagePK is a string on both sides and is copied without change; the table keeps one
		/// row per key value.
		/// </summary>
		[PrimaryKey]
		public string MessagePK { get; set; }
		public string MessageText { get; set; }
		public string Subject { get; set; }
		public string Recipient { get; set; }
		public MessageStateEnum State { get; set; }
		public MessageSourceEnum Source { get; set; }
		public TaskStateEnum TaskState { get; set; }
		public MessageTypeEnum MessageType { get; set; }
		/// <summary>
		/// MessageID and ParentID are integer fields separate from the primary key MessagePK;
		/// nothing in this class links a ParentID to another row.
		/// </summary>
		public int MessageID { get; set; }
		public int ParentID { get; set; }
		public string Sender { get; set; }
		public string Notes { get; set; }
        /// <summary>
        /// Nullable, so a message with no date is stored as NULL and comes back as null rather than
        /// as DateTime.MinValue.
        /// </summary>
        public DateTime? Date { get; set; }
        public DateTime? DueDate { get; set; }
		public string RecordUID { get; set; }
		public byte[] RowVersion { get; set; }

        public Message ConvertBusinessToDB(Business.Entities.Messaging.Message entity)
        {
            if (entity == null) return null;

            Message DBEntity = new Message
            {
                Date = entity.Date,
                DueDate = entity.DueDate,
                MessageID = entity.MessageID,
                MessagePK = entity.MessagePK,
                MessageText = entity.MessageText,
                MessageType = entity.MessageType,
                Notes = entity.Notes,
                ParentID = entity.ParentID,
                Recipient = entity.Recipient,
                RecordUID = entity.RecordUID.ToString(),
                RowVersion = entity.RowVersion,
                Sender = entity.Sender,
                Source = entity.Source,
                State = entity.State,
                Subject = entity.Subject,
                TaskState = entity.TaskState
            };

            return DBEntity;
        }

        /// <summary>
        /// Unlike Date and DueDate, RecordUID may not be null here: new Guid throws
        /// ArgumentNullException on null and FormatException on malformed text.
        /// </summary>
        public Business.Entities.Messaging.Message ConvertDBToBusiness(Message entity)
        {
            if (entity == null) return null;

            Business.Entities.Messaging.Message businessEntity = new Business.Entities.Messaging.Message
            {
                Date = entity.Date,
                DueDate = entity.DueDate,
                MessageID = entity.MessageID,
                MessagePK = entity.MessagePK,
                MessageText = entity.MessageText,
                MessageType = entity.MessageType,
                Notes = entity.Notes,
                ParentID = entity.ParentID,
                Recipient = entity.Recipient,
                RecordUID = new Guid(entity.RecordUID),
                RowVersion = entity.RowVersion,
                Sender = entity.Sender,
                Source = entity.Source,
                State = entity.State,
                Subject = entity.Subject,
                TaskState = entity.TaskState
            };

            return businessEntity;
        }
    }
}
