/*
 * Integer field that keeps its entry as text and validates it on every change. Setting Value runs
 * Refresh, which sets ErrorMessage from Mandatory and the range, and then calls OnSetValue so the
 * owner sees the new state. IsValid reads ErrorMessage, and GetOutput reports the raw text.
 */
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using JalvaNex.Libraries.Utilities.Extensions;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	/// <summary>
	/// Integer field checked against an inclusive MinValue..MaxValue range when mandatory.
	/// </summary>
	public class ALVIVODetailItemInt : ALVIVODetailItem
	{
		/// <summary>
		/// An empty entry fails int.TryParse, so a mandatory field with nothing typed is flagged
		/// once Refresh runs.
		/// </summary>
		private string _value = "";

		private string _hint;
		public string Hint
		{
			get { return _hint; }
			set { if (_hint != value) { _hint = value; RaisePropertyChanged(() => Hint); } }
		}

		private bool _mandatory;
		public bool Mandatory
		{
			get { return _mandatory; }
			set { if (_mandatory != value) { _mandatory = value; RaisePropertyChanged(() => Mandatory); } }
		}

		private int _minValue;
		/// <summary>
		/// MinValue and MaxValue both default to 0, so a mandatory field with neither set accepts
		/// only "0".
		/// </summary>
		public int MinValue
		{
			get { return _minValue; }
			set { if (_minValue != value) { _minValue = value; RaisePropertyChanged(() => MinValue); } }
		}

		private int _maxValue;
		public int MaxValue
		{
			get { return _maxValue; }
			set { if (_maxValue != value) { _maxValue = value; RaisePropertyChanged(() => MaxValue); } }
		}

		public string Value
		{
			get { return _value; }
			// Refresh runs before OnSetValue, so the owner reads an ErrorMessage that already
			// matches the new value.
			set { if (_value != value) { _value = value; RaisePropertyChanged(() => Value); Refresh(); OnSetValue(); } }
		}

		private string _errorMessage = "";
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { if (_errorMessage != value) { _errorMessage = value; RaisePropertyChanged(() => ErrorMessage); } }
		}

		public ALVIVODetailItemInt(string anomalyType, Dictionary<string, string> settings, Action onSetValue) : base(anomalyType, settings)
		{
			Refresh();
			OnSetValue = onSetValue;
		}

		private void Refresh()
		{
			// With MinValue 1 and MaxValue 10, "10" clears the error, but "11" or "abc" sets
			// "Error".
			if (Mandatory)
			{
				try
				{
					// A value that does not parse is treated as out of range.
					if (!int.TryParse(Value, out var number) || number < MinValue || number > MaxValue)
					{
						ErrorMessage = "Error"; 
					}
					else
					{
						ErrorMessage = null;
					}
				}
				catch (Exception)
				{
				}
			}
			else
			{
				ErrorMessage = null;

			}
		}

		public override IEnumerable<AnomalyItemOutput> GetOutput()
		{
			return new List<AnomalyItemOutput>
					{
						new AnomalyItemOutput
						{
							// The entry is sent unparsed, so "007" goes out as "007".
							Output = Value.ToString(),
							ParameterName = Parameter,
							Type = AnomalyType
						}
					};
		}

		public override bool IsValid()
		{
			// Validity rests only on ErrorMessage, which Refresh clears for non-mandatory fields.
			return ErrorMessage.IsNullOrEmpty();
		}
	}
}
