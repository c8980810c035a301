namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation.Routes;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	/// <summary>
	/// Plataforma converter for type converter
	/// </summary>
	public class PlatformTypeConverter : ISyncTypeConverter<ReferenceRecord, Platform>
	{
		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A platform instance</returns>
		public Platform Parse(ReferenceRecord value)
		{
			// The record's ID goes through Convert.ToInt32, so a non-numeric or out-of-range ID
			// throws here instead of yielding a platform.
			var platform = new Platform
			{
				Id = Convert.ToInt32(value.ID),
				RecordUID = value.RecordUID,
				RowVersion = value.RowVersion.ToArray(),
			};

			// Text holds pipe-separated fields in a fixed order; fewer than three parts throws
			// IndexOutOfRangeException, and any extra parts are ignored.
			var data = value.Text.Split('|');

			platform.Code = data[0];
			platform.Description = data[1];
			platform.ShortName = data[2];

			return platform;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A value</returns>
		public object Parse(object value)
		{
			// A null or non-ReferenceRecord argument becomes null and then fails when the typed
			// overload reads its fields.
			return this.Parse(value as ReferenceRecord);
		}
	}
}
