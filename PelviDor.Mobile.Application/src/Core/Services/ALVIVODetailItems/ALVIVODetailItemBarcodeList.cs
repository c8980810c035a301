/*
 * Holds the display state of a barcode-scanning field in an anomaly form and turns its scanned
 * barcodes into form output. Refresh stores the barcode count, picks the pending or completed
 * caption for CurrentText and then notifies the owner through OnSetValue. GetOutput later packs
 * BarcodesValues into a single output entry. Most properties write and raise change notification
 * only when the new value differs, so a bound view follows them without repeated events.
 */
using JalvaNex.Libraries.Core.Services.LanguageBinder;
using PelviDor.Mobile.Application.Core.ViewModels.Anomalies;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using MvvmCross;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Application.Core.Messages;
using System;
using System.Linq;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Windows.Input;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemBarcodeList : ALVIVODetailItem
	{
		private string _currentText;
		/// <summary>
		/// Resolved from the IoC container on every read rather than kept in a field.
		/// </summary>
		public ITextLanguageBinder TextSource => Mvx.IoCProvider.Resolve<ITextLanguageBinder>();

		public string CurrentText
		{
			get { return _currentText; }
			set { if (_currentText != value) { _currentText = value; RaisePropertyChanged(() => CurrentText); } }
		}

		/// <summary>
		/// Plain auto-property with no change notification; views see the count only through the
		/// CurrentText that Refresh builds from it.
		/// </summary>
		public int TotalBarcodes { get; set; }

		private string _pendingText;
		public string PendingText
		{
			get { return _pendingText; }
			set { if (_pendingText != value) { _pendingText = value; RaisePropertyChanged(() => PendingText); } }
		}

		private string _completedText;
		public string CompletedText
		{
			get { return _completedText; }
			set { if (_completedText != value) { _completedText = value; RaisePropertyChanged(() => CompletedText); } }
		}

		private string _userEntryRegex;
		public string UserEntryRegex
		{
			get { return _userEntryRegex; }
			set { if (_userEntryRegex != value) { _userEntryRegex = value; RaisePropertyChanged(() => UserEntryRegex); } }
		}

		private string _userEntryHint;
		public string UserEntryHint
		{
			get { return _userEntryHint; }
			set { if (_userEntryHint != value) { _userEntryHint = value; RaisePropertyChanged(() => UserEntryHint); } }
		}

		private string _title;
		public string Title
		{
			get { return _title; }
			set { if (_title != value) { _title = value; RaisePropertyChanged(() => Title); } }
		}

		private string _icon;
		public string Icon
		{
			get { return _icon; }
			set { if (_icon != value) { _icon = value; RaisePropertyChanged(() => Icon); } }
		}

		private string _userEntryIcon;
		public string UserEntryIcon
		{
			get { return _userEntryIcon; }
			set { if (_userEntryIcon != value) { _userEntryIcon = value; RaisePropertyChanged(() => UserEntryIcon); } }
		}

		private string _barcodes;
		public string Barcodes
		{
			get { return _barcodes; }
			set { if (_barcodes != value) { _barcodes = value; RaisePropertyChanged(() => Barcodes); } }
		}

		/// <summary>
		/// Filled by the constructor from Barcodes, and left null when Barcodes is empty at that
		/// moment.
		/// </summary>
		private List<string> _barcodesTypes;
		public List<string> BarcodesTypes
		{
			get { return _barcodesTypes; }
			set { if (_barcodesTypes != value) { _barcodesTypes = value; RaisePropertyChanged(() => BarcodesTypes); } }
		}

		private List<AnomalyBarcodes> _barcodesValues;
		public List<AnomalyBarcodes> BarcodesValues
		{
			get { return _barcodesValues; }
			set { if (_barcodesValues != value) { _barcodesValues = value; RaisePropertyChanged(() => BarcodesValues); } }
		}

		private ICommand _takeBarcodesCommand;
		/// <summary>
		/// Handed on by the incident after its fields are shown, so the change is told to the
		/// field's view.
		/// </summary>
		public ICommand TakeBarcodesCommand
		{
			get { return _takeBarcodesCommand; }
			set { if (_takeBarcodesCommand != value) { _takeBarcodesCommand = value; RaisePropertyChanged(() => TakeBarcodesCommand); } }
		}

		public ALVIVODetailItemBarcodeList(string anomalyType, Dictionary<string, string> settings, Action onSetValue) : base(anomalyType, settings)
		{
			OnSetValue = onSetValue;
			// Barcodes is split on '§' only if it already holds text while the constructor runs;
			// for example "A§B" gives the two entries A and B.
			if (!string.IsNullOrEmpty(Barcodes))
				BarcodesTypes = new List<string>(Barcodes.Split('§'));
		}

		/// <summary>
		/// A count of zero selects PendingText, and any other count is put into CompletedText at
		/// {0}, so "{0} done" with 3 becomes "3 done".
		/// </summary>
		public void Refresh(int totalBarcodes)
		{
			TotalBarcodes = totalBarcodes;
			if (TotalBarcodes == 0)
				CurrentText = PendingText;
			else
				CurrentText = string.Format(CompletedText, TotalBarcodes);

			// Invoked without a null check, so a non-null onSetValue must have been passed to the
			// constructor before Refresh is called.
			OnSetValue();

		}

		/// <summary>
		/// Returns one entry whose Output holds one (Number, PickType, VolumesIds) tuple per item
		/// of BarcodesValues; the ?. chain leaves Output null when BarcodesValues is null.
		/// </summary>
		public override IEnumerable<AnomalyItemOutput> GetOutput()
		{
			return new List<AnomalyItemOutput>
					{
						new AnomalyItemOutput
						{
							Output = BarcodesValues?.SafeSelect(b => new Tuple<string, ServicePickTypeEnum, List<string>>(b.Number, b.PickType, b.VolumesIds))?.ToList(),
							ParameterName = Parameter,
							Type = AnomalyType
						}
					};
		}
	}
}
