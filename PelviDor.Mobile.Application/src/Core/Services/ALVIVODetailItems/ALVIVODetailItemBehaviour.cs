/*
 * Carries text settings for a form entry that describes a behaviour instead of collecting input:
 * Function, Text, ExitMessage and ToastMessage are notifying properties for a view or caller to
 * read. The constructor stores the owner's onSetValue callback like the other item types, though
 * nothing in this class invokes it.
 */
using System;
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;

namespace PelviDor.Mobile.Application.Core.Services.ALVIVODetailItems
{
	public class ALVIVODetailItemBehaviour : ALVIVODetailItem
	{
		private string _function;
		public string Function
		{
			get { return _function; }
			set { if (_function != value) { _function = value; RaisePropertyChanged(() => Function); } }
		}

		private string _text;
		public string Text
		{
			get { return _text; }
			set { if (_text != value) { _text = value; RaisePropertyChanged(() => Text); } }
		}

		private string _exitMessage;
		public string ExitMessage
		{
			get { return _exitMessage; }
			set { if (_exitMessage != value) { _exitMessage = value; RaisePropertyChanged(() => ExitMessage); } }
		}

		private string _toastMessage;
		public string ToastMessage
		{
			get { return _toastMessage; }
			set { if (_toastMessage != value) { _toastMessage = value; RaisePropertyChanged(() => ToastMessage); } }
		}

		public ALVIVODetailItemBehaviour(string anomalyType, Dictionary<string, string> settings, Action onSetValue) : base(anomalyType, settings)
		{
			OnSetValue = onSetValue;
		}

		/// <summary>
		/// Returns null instead of an empty sequence, so code gathering output must skip this item
		/// or handle null.
		/// </summary>
		public override IEnumerable<AnomalyItemOutput> GetOutput()
		{
			return null;
		}
	}
}
