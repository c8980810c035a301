/*
 * Models a message with text, subject, sender and recipient, state, source, task state and type,
 * numeric and string identifiers, notes, dates, and a record ID and row version. It derives from
 * Model. Every setter compares the new value with its backing field and calls RaisePropertyChanged
 * only when they differ, so repeating the same value is silent. The constructor goes through those
 * same setters to give State, Notes and RowVersion starting values.
 */
using MvvmCross;
using MvvmCross.Localization;
using JalvaNex.Libraries.Core.Models;
using System;

namespace PelviDor.Mobile.Business.Entities.Messaging
{
    public class Message : Model
    {
        /// <summary>
        /// Each field is read and written only through its property, so every change passes the
        /// equality check before RaisePropertyChanged.
        /// </summary>
        private string _messageText;
        private string _subject;
        private string _recipient;
        private MessageStateEnum _state;
        private MessageSourceEnum _source;
        private TaskStateEnum _taskState;
        private MessageTypeEnum _messageType;
        private int _messageID;
        private string _messagePK;
        private int _parentID;
        private string _sender;
        private string _notes;
        private Guid _recordUID;
        private byte[] _rowVersion;
        private string _kind;
        private DateTime? _date;
        private DateTime? _dueDate;

        public string MessageText
        {
            get { return _messageText; }
            set
            {
                // String inequality compares contents. Assigning "abc" twice calls
                // RaisePropertyChanged once, while going from null to "" counts as a change.
                if (_messageText != value)
                {
                    _messageText = value;
                    RaisePropertyChanged(() => MessageText);
                }
            }
        }

        public string Subject
        {
            get { return _subject; }
            set
            {
                if (_subject != value)
                {
                    _subject = value;
                    RaisePropertyChanged(() => Subject);
                }
            }
        }

        public string Recipient
        {
            get { return _recipient; }
            set
            {
                if (_recipient != value)
                {
                    _recipient = value;
                    RaisePropertyChanged(() => Recipient);
                }
            }
        }

        public MessageStateEnum State
        {
            get { return _state; }
            set
            {
                // Enum values compare by their underlying number, so only a different state
                // triggers the call.
                if (_state != value)
                {
                    _state = value;
                    RaisePropertyChanged(() => State);
                }
            }
        }

        public MessageSourceEnum Source
        {
            get { return _source; }
            set
            {
                if (_source != value)
                {
                    _source = value;
                    RaisePropertyChanged(() => Source);
                }
            }
        }

        public TaskStateEnum TaskState
        {
            get { return _taskState; }
            set
            {
                if (_taskState != value)
                {
                    _taskState = value;
                    RaisePropertyChanged(() => TaskState);
                }
            }
        }

        public MessageTypeEnum MessageType
        {
            get { return _messageType; }
            set
            {
                if (_messageType != value)
                {
                    _messageType = value;
                    RaisePropertyChanged(() => MessageType);
                }
            }
        }

        public int MessageID
        {
            get { return _messageID; }
            set
            {
                // Starts at 0 by default; setting 0 on a new instance raises nothing.
                if (_messageID != value)
                {
                    _messageID = value;
                    RaisePropertyChanged(() => MessageID);
                }
            }
        }

        public string MessagePK
        {
            get { return _messagePK; }
            set
            {
                if (_messagePK != value)
                {
                    _messagePK = value;
                    RaisePropertyChanged(() => MessagePK);
                }
            }
        }

        public int ParentID
        {
            get { return _parentID; }
            set
            {
                if (_parentID != value)
                {
                    _parentID = value;
                    RaisePropertyChanged(() => ParentID);
                }
            }
        }

        public string Sender
        {
            get { return _sender; }
            set
            {
                if (_sender != value)
                {
                    _sender = value;
                    RaisePropertyChanged(() => Sender);
                }
            }
        }

        public string Notes
        {
            get { return _notes; }
            set
            {
                if (_notes != value)
                {
                    _notes = value;
                    RaisePropertyChanged(() => Notes);
                }
            }
        }

        public Guid RecordUID
        {
            get { return _recordUID; }
            set
            {
                // Guid compares by value, and a new instance starts at Guid.Empty.
                if (_recordUID != value)
                {
                    _recordUID = value;
                    RaisePropertyChanged(() => RecordUID);
                }
            }
        }

        public byte[] RowVersion
        {
            get { return _rowVersion; }
            set
            {
                // Arrays compare by reference. A new array holding the same bytes still triggers
                // RaisePropertyChanged, while changing bytes inside the current array triggers
                // nothing.
                if (_rowVersion != value)
                {
                    _rowVersion = value;
                    RaisePropertyChanged(() => RowVersion);
                }
            }
        }

        public string Kind
        {
            get { return _kind; }
            set
            {
                if (_kind != value)
                {
                    _kind = value;
                    RaisePropertyChanged(() => Kind);
                }
            }
        }

        public DateTime? Date
        {
            get { return _date; }
            set
            {
                // Nullable comparison treats null to null as equal and null to a date as a change.
                // DateTime equality looks at ticks only, so the same instant with a different Kind
                // counts as equal and raises nothing.
                if (_date != value)
                {
                    _date = value;
                    RaisePropertyChanged(() => Date);
                }
            }
        }
        public DateTime? DueDate
        {
            get { return _dueDate; }
            set
            {
                if (_dueDate != value)
                {
                    _dueDate = value;
                    RaisePropertyChanged(() => DueDate);
                }
            }
        }

        /// <summary>
        /// Runs the assignments through the properties, so each one that differs from the field
        /// default calls RaisePropertyChanged during construction.
        /// </summary>
        public Message()
        {
            // Every new message starts in the Unread state.
            this.State = MessageStateEnum.Unread;
            // Notes starts as an empty string rather than null.
            this.Notes = "";
            // RowVersion starts as a one-element array rather than null.
            this.RowVersion = new byte[1];
        }
    }
}
