/*
 * Holds the display state of one message row. GetPresentationAsync fills it, and it is updated in
 * place when a message is marked read. Each setter skips unchanged values, so bindings are
 * notified only on real changes.
 */
using JalvaNex.Libraries.Core.Models;
using System;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class RelayPresentation : Model
    {
        #region Properties
        DateTime _date;
		public DateTime Date
		{
			get { return _date; }
			set
			{
				if (_date != value)
				{
					_date = value;
					RaisePropertyChanged(() => Date);
				}
			}
		}

        /// <summary>
        /// Derived from Date and raises no notification of its own; "HH:mm" gives 24-hour time, so
        /// 2:05 PM shows as 14:05 and a DateTime.MinValue date shows as 00:00.
        /// </summary>
        public string DateString
        {
            get
            {
                return Date.ToString("HH:mm");
            }
        }

        string _subject;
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

        string _body;
        public string Body
        {
            get { return _body; }
            set
            {
                if (_body != value)
                {
                    _body = value;
                    RaisePropertyChanged(() => Body);
                }
            }
        }

        string _reply;
        public string Reply
        {
            get { return _reply; }
            set
            {
                if (_reply != value)
                {
                    _reply = value;
                    RaisePropertyChanged(() => Reply);
                }
            }
        }

        /// <summary>
        /// A plain property with no notification; it is the key that MarkAsReadAsync and the
        /// deletes use to match the same message across subsets.
        /// </summary>
        public string UID { get; set; }

        int _imageIndex;
        public int ImageIndex
        {
            get { return _imageIndex; }
            set
            {
                if (_imageIndex != value)
                {
                    _imageIndex = value;
                    RaisePropertyChanged(() => ImageIndex);
                    // Also notifies listeners of RelayImageResourcePath, which
                    // SetRelayImageInfoAsync sets right after the index.
                    RaisePropertyChanged(() => RelayImageResourcePath);
                }
            }
        }

        bool _isRead;
        public bool IsRead
        {
            get { return _isRead; }
            set
            {
                if (_isRead != value)
                {
                    // MarkAsReadAsync sets this flag, and DeleteReadAsync picks the relays to
                    // delete by it.
                    _isRead = value;
                    RaisePropertyChanged(() => IsRead);
                }
            }
        }

        string _relayImageResourcePath;
        public string RelayImageResourcePath
        {
            get { return _relayImageResourcePath; }
            set
            {
                if (_relayImageResourcePath != value)
                {
                    _relayImageResourcePath = value;
                    RaisePropertyChanged(() => RelayImageResourcePath);
                }
            }
        }

        /// <summary>
        /// The four day flags are computed separately by the message logic against one shared
        /// instant; nothing here keeps them mutually exclusive.
        /// </summary>
        bool _isOverdue;
		public bool IsOverdue
		{
			get { return _isOverdue; }
			set
			{
				if (_isOverdue != value)
				{
					_isOverdue = value;
					RaisePropertyChanged(() => IsOverdue);
				}
			}
		}

		bool _isFromToday;
		public bool IsFromToday
		{
			get { return _isFromToday; }
			set
			{
				if (_isFromToday != value)
				{
					_isFromToday = value;
					RaisePropertyChanged(() => IsFromToday);
				}
			}
		}

		bool _isFromYesterday;
		public bool IsFromYesterday
		{
			get { return _isFromYesterday; }
			set
			{
				if (_isFromYesterday != value)
				{
					_isFromYesterday = value;
					RaisePropertyChanged(() => IsFromYesterday);
				}
			}
		}

		bool _isFromTomorrow;
		public bool IsFromTomorrow
		{
			get { return _isFromTomorrow; }
			set
			{
				if (_isFromTomorrow != value)
				{
					_isFromTomorrow = value;
					RaisePropertyChanged(() => IsFromTomorrow);
				}
			}
		}
        #endregion
    }
}
