namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Instance of delete entities response
	/// </summary>
	public class DeleteEntitiesResponse
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteEntitiesResponse"/> class.
		/// </summary>
		public DeleteEntitiesResponse()
		{
			// Both lists start empty, never null, so callers can add to them or enumerate them
			// right away.
			this.DeletedEntities = new List<Guid>();
			this.ExcludedEntities = new List<Guid>();
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DeleteEntitiesResponse"/> class.
		/// </summary>
		/// <param name="deletedEntities">The deleted entities.</param>
		/// <param name="excludedEntities">The excluded entities.</param>
		public DeleteEntitiesResponse(IEnumerable<Guid> deletedEntities, IEnumerable<Guid> excludedEntities)
		{
			// The inputs are copied into new lists, so later changes to the caller's sequences do
			// not show here; a null argument throws ArgumentNullException.
			this.DeletedEntities = new List<Guid>(deletedEntities);
			this.ExcludedEntities = new List<Guid>(excludedEntities);
		}

		/// <summary>
		/// Gets or sets the deleted entities.
		/// </summary>
		/// <value>
		/// The deleted entities.
		/// </value>
		public List<Guid> DeletedEntities { get; set; }

		/// <summary>
		/// Gets or sets the excluded entities.
		/// </summary>
		/// <value>
		/// The excluded entities.
		/// </value>
		public List<Guid> ExcludedEntities { get; set; }
	}
}
