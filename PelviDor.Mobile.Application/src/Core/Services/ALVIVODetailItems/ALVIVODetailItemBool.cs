/*
 * Holds a yes/no form entry: a changed Value raises notification and calls the owner's OnSetValue,
 * and GetOutput reports the flag as text.
 */
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemBool : ALVIVODetailItem
	{
		private bool _Value;
		public bool Value
		{
			get { return _Value; }
			set
			{
				if (_Value != value)
				{
					_Value = value;
					RaisePropertyChanged(() => Value);
					// Reached only when the flag actually flips, so assigning the same value twice
					// notifies the owner once.
					OnSetValue();
				}
			}
		}

		private string _text;
		public string Text
		{
			get { return _text; }
			set { if (_text != value) { _text = value; RaisePropertyChanged(() => Text); } }
		}

		public ALVIVODetailItemBool(string anomalyType, Dictionary<string, string> settings, Action onSetValue) : base(anomalyType, settings)
		{
			OnSetValue = onSetValue;
		}

		public override IEnumerable<AnomalyItemOutput> GetOutput()
		{
			return new List<AnomalyItemOutput>
					{
						new AnomalyItemOutput
						{
							// bool.ToString yields "True" or "False".
							Output = Value.ToString(),
							ParameterName = Parameter,
							Type = AnomalyType
						}
					};
		}

	}
}
