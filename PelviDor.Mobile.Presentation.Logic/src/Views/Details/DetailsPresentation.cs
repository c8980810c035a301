/*
 * Holds the state a service detail screen binds to: title, pick type, grouped presentation items,
 * the service entity with its barcode, number and envelope number, a photo, and selection and
 * non-documented flags. Each settable property except IsEmpty stores a value only when it differs
 * from the current one, then raises a change notification through the base Model. Bindings
 * therefore refresh on real changes only.
 */
namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.IO;
	using JalvaNex.Plugins.Notification;
	using PelviDor.Mobile.Busines.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Operation;
	using Business.Logic.Operation;
	using Common;
	using JalvaNex.Libraries.Core.Models;
	using JalvaNex.Plugins.Notification.Messages;
	using PelviDor.Mobile.Business.Logic.Common;
	using PelviDor.Mobile.Presentation.Logic.Common.Notifications;
	using MvvmCross;

	/// <summary>
	/// Class that represents the presentation model to show service detail
	/// </summary>
	public class DetailsPresentation : Model, IDetailsPresentation
	{
		private string _title;
		/// <summary>
		/// Holds the enum's default value until PickType is first assigned.
		/// </summary>
		private ServicePickTypeEnum _pickType;
		private ObservableCollection<GroupItem<IServicePresentation>> _presentation;
		private ServiceEntity _service;
		private string _serviceBarcode;
		private string _serviceNumber;
		private string _envelopeNumber;
		private MemoryStream _photo;
		private bool _isNonDocumented;
		private bool _isSelected;
		/// <summary>
		/// Starts as an empty list rather than null, so callers can enumerate it before any
		/// assignment.
		/// </summary>
		private List<Volume> _nonDocumentedVolumes = new List<Volume>();

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				// Strings compare by value here, so assigning equal text raises no notification.
				if (_title != value)
				{
					_title = value;
					RaisePropertyChanged(() => Title);

				}
			}
		}

		public ServicePickTypeEnum PickType
		{
			get
			{
				return _pickType;
			}
			set
			{
				if (_pickType != value)
				{
					_pickType = value;
					// This raises the change for PickType, so bindings to PickType are
					// refreshed by this setter.
					RaisePropertyChanged(() => PickType);
				}
			}
		}

		public ObservableCollection<GroupItem<IServicePresentation>> Presentation
		{
			get
			{
				return _presentation;
			}
			set
			{
				if (_presentation != value)
				{
					_presentation = value;
					// This raises Presentation when the collection is replaced. Changes made inside the
					// collection itself are reported only by the collection.
					RaisePropertyChanged(() => Presentation);
				}
			}
		}

		public ServiceEntity Service
		{
			get
			{
				return this._service;
			}
			set
			{
				if (this._service != value)
				{
					this._service = value;
					RaisePropertyChanged(() => Service);
				}
			}
		}

		public string ServiceBarcode
		{
			get
			{
				return _serviceBarcode;
			}
			set
			{
				if (_serviceBarcode != value)
				{
					_serviceBarcode = value;
					RaisePropertyChanged(() => ServiceBarcode);
				}
			}
		}

		public string ServiceNumber
		{
			get
			{
				return this._serviceNumber;
			}
			set
			{
				if (_serviceNumber != value)
				{
					_serviceNumber = value;
					RaisePropertyChanged(() => ServiceNumber);
				}
			}
		}

		public string EnvelopeNumber
		{
			get
			{
				return _envelopeNumber;
			}
			set
			{
				if (_envelopeNumber != value)
				{
					_envelopeNumber = value;
					RaisePropertyChanged(() => EnvelopeNumber);
				}
			}
		}

		public MemoryStream Photo
		{
			get
			{
				return this._photo;
			}
			set
			{
				// Assigning the same stream instance again is ignored, while a different instance
				// raises both notifications even if its content is the same.
				if (this._photo != value)
				{
					this._photo = value;
					this.RaisePropertyChanged(() => this.Photo);
					// HasPhoto is computed from Photo and has no setter, so its change has to be
					// raised here or bindings to it would stay stale.
					this.RaisePropertyChanged(() => this.HasPhoto);
				}
			}
		}

		/// <summary>
		/// True whenever Photo holds any stream; an empty stream still counts.
		/// </summary>
		public bool HasPhoto => this.Photo != null;

		public bool IsNonDocumented
		{
			get
			{
				return this._isNonDocumented;
			}
			set
			{
				if (this._isNonDocumented != value)
				{
					this._isNonDocumented = value;
					RaisePropertyChanged(() => IsNonDocumented);
				}
			}
		}

		public bool IsSelected
		{
			get
			{
				return this._isSelected;
			}
			set
			{
				if (this._isSelected != value)
				{
					this._isSelected = value;
					RaisePropertyChanged(() => IsSelected);
				}
			}
		}

		public List<Volume> NonDocumentedVolumes
		{
			get
			{
				return this._nonDocumentedVolumes;
			}
			set
			{
				// The comparison is by reference, so adding or removing volumes in the current
				// list raises nothing; only assigning a different list notifies bindings.
				if (this._nonDocumentedVolumes != value)
				{
					this._nonDocumentedVolumes = value;
					RaisePropertyChanged(() => NonDocumentedVolumes);
				}
			}
		}

		/// <summary>
		/// It checks if the propunty groups have at least one item with data 
		/// </summary>
		public bool IsEmpty { get; set; }
	}
}
