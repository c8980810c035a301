/*
 * Keeps a date form entry as text in dd/MM/yyyy form and checks it against a window given as day
 * offsets from today. Writing Value runs Refresh, which sets ErrorMessage, and then calls
 * OnSetValue. IsValid reads that ErrorMessage, and GetOutput reports Value unchanged.
 */
using MvvmCross.Commands;
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System.Globalization;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using System.Collections;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemDate : ALVIVODetailItem
	{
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

		private string _minDate;
		public string MinDate
		{
			get { return _minDate; }
			set { if (_minDate != value) { _minDate = value; RaisePropertyChanged(() => MinDate); } }
		}

		private string _maxDate;
		public string MaxDate
		{
			get { return _maxDate; }
			set { if (_maxDate != value) { _maxDate = value; RaisePropertyChanged(() => MaxDate); } }
		}
		/// <summary>
		/// Starts as an empty string; Refresh later sets null for a passing or optional date and
		/// "Error" otherwise, and IsValid treats both null and empty as no error.
		/// </summary>
		private string _errorMessage = "";
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set { if (_errorMessage != value) { _errorMessage = value; RaisePropertyChanged(() => ErrorMessage); } }
		}

		private string _value = "";
		public string Value
		{
			get { return _value; }
			set { if (_value != value) { _value = value; RaisePropertyChanged(() => Value); Refresh(); OnSetValue(); } }
		}

		public ALVIVODetailItemDate(string anomalyType, Dictionary<string, string> settings, Action onSetValue) : base(anomalyType, settings)
		{
			// Runs before onSetValue is stored, so this first check cannot notify the owner;
			// Refresh itself never calls OnSetValue.
			Refresh();
			OnSetValue = onSetValue;
		}

		private void Refresh()
		{
			if (Mandatory)
			{
				try
				{
					var selectedDate = DateTime.ParseExact(Value, "dd/MM/yyyy", CultureInfo.CurrentCulture).Date;
					// MinDate and MaxDate hold day counts relative to today: with MinDate "-7" and
					// MaxDate "0", a date from seven days ago up to today passes. Convert.ToInt32
					// turns a null string into 0 and throws FormatException on other non-numbers,
					// which the catch below turns into "Error".
					var minDate = DateTime.Now.GetCurrentDateTime().AddDays(Convert.ToInt32(MinDate)).Date;
					var maxDate = DateTime.Now.GetCurrentDateTime().AddDays(Convert.ToInt32(MaxDate)).Date;

					if (selectedDate >= minDate && selectedDate <= maxDate)
					{
						ErrorMessage = null;
					}
					else
					{
						ErrorMessage = "Error";
					}
				}
				catch (FormatException)
				{
					// Also covers a Value that is empty or not in dd/MM/yyyy form, such as the
					// initial empty string.
					ErrorMessage = "Error";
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
							Output = Value,
							ParameterName = Parameter,
							Type = AnomalyType
						}
					};
		}

		/// <summary>
		/// Optional dates are always valid; mandatory ones pass only when the last Refresh left
		/// ErrorMessage null or empty.
		/// </summary>
		public override bool IsValid()
		{
			return !Mandatory || ErrorMessage.IsNullOrEmpty();
		}
	}
}
