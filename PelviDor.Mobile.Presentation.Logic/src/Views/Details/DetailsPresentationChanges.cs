/*
 * Carries pick types and volume number lists, each keyed by a string, plus the current service
 * number; every member starts out null.
 */
using System.Collections.Generic;
using PelviDor.Mobile.Business.Entities.Operation;

namespace PelviDor.Mobile.Presentation.Logic.Views.Details
{
	internal class DetailsPresentationChanges
	{
		public Dictionary<string, ServicePickTypeEnum> PickTypes { get; set; }
		public string CurrentServiceNumber { get; set; }

		public Dictionary<string, List<int>> Volumes { get; set; }
	}
}
