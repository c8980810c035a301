/*
 * Holds the editable detail fields of a task, together with the states it may take and the one
 * selected. Each setter raises a change notification only when the value differs.
 */
using System.Collections.Generic;
using JalvaNex.Libraries.Core.Models;

namespace PelviDor.Mobile.Presentation.Logic.Views.Relays
{
    public class TaskDetailsPresentation : Model
    {
        #region Properties
        /// <summary>
        /// UID is a plain property and, unlike the other fields, raises no change notification.
        /// </summary>
        public string UID { get; set; }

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
        
		string _notes;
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

		IList<TaskStatePresentation> _allowedStates;
		public IList<TaskStatePresentation> AllowedStates
		{
			get { return _allowedStates; }
			set
			{
				// The list is compared by reference, so assigning a new list with the same
				// contents still notifies.
				if (_allowedStates != value)
				{
					_allowedStates = value;
					RaisePropertyChanged(() => AllowedStates);
				}
			}
		}

		TaskStatePresentation _selectedState;
		public TaskStatePresentation SelectedState
		{
			get { return _selectedState; }
			set
			{
				if (_selectedState != value)
				{
					_selectedState = value;
					RaisePropertyChanged(() => SelectedState);					
				}
			}
		}
		#endregion
    }
}
