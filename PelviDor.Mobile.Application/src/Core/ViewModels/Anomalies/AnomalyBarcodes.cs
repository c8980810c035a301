/*
 * Holds one listed barcode entry: its service number, icon, scanned volume count with display
 * text, scanned volume ids, and how it was picked. Each setter raises a property change only when
 * the value differs.
 */
using JalvaNex.Libraries.Core.Models;

using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Application.Core.ViewModels.Anomalies
{
	public class AnomalyBarcodes	: Model
	{
        // Properties

        private string _image = "";
        public string Image
		{
			get
			{
				return _image;
			}

			set
			{
				if (_image != value)
				{
					_image = value;
					RaisePropertyChanged(() => Image);
				}
			}
		}

        private string _number = "";
        public string Number
		{
			get
			{
				return _number;
			}

			set
			{
				if (_number != value)
				{
					_number = value;
					RaisePropertyChanged(() => Number);
				}
			}
		}

		private int _volumes = 0;

		/// <summary>
		/// For entries that AddBarcode creates, this count stays equal to the number of VolumesIds.
		/// </summary>
		public int Volumes
		{
			get
			{
				return _volumes;
			}

			set
			{
				if (_volumes != value)
				{
					_volumes = value;
					RaisePropertyChanged(() => Volumes);
				}
			}
		}

		private string _volumesDisplayValue;

		public string VolumesDisplayValue
		{
			get
			{
				return _volumesDisplayValue;
			}

			set
			{
				if (_volumesDisplayValue != value)
				{
					_volumesDisplayValue = value;
					RaisePropertyChanged(() => VolumesDisplayValue);
				}
			}
		}

		private List<string> _volumesIds;
		/// <summary>
		/// Compared by reference, so adding ids to the same list raises no change notification.
		/// </summary>
		public List<string> VolumesIds
		{
			get
			{
				return _volumesIds;
			}

			set
			{
				if (_volumesIds != value)
				{
					_volumesIds = value;
					RaisePropertyChanged(() => VolumesIds);
				}
			}
		}

		private ServicePickTypeEnum _pickType;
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
					RaisePropertyChanged(() => PickType);
				}
			}
		}
    }
}
