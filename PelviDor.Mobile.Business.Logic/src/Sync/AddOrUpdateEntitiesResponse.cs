/*
 * Holds a sync add-or-update result: a byte payload for each changed entity Guid, plus the Guids
 * left out. Both constructors leave both collections non-null.
 */
using System;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class AddOrUpdateEntitiesResponse
	{
		public Dictionary<Guid, byte[]> ChangedEntities { get; set; }
		public List<Guid> ExcludedEntities { get; set; }

		public AddOrUpdateEntitiesResponse()
		{
			ChangedEntities = new Dictionary<Guid, byte[]>();
			ExcludedEntities = new List<Guid>();
		}

		public AddOrUpdateEntitiesResponse(IDictionary<Guid, byte[]> changedEntities, IEnumerable<Guid> excludedEntities)
		{
			// Copies both inputs into new collections, so later edits to the caller's dictionary
			// or sequence don't reach this response.
			ChangedEntities = new Dictionary<Guid, byte[]>(changedEntities);
			ExcludedEntities = new List<Guid>(excludedEntities);
		}
	}
}
