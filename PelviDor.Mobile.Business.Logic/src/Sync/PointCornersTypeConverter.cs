namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	public class PointCornersTypeConverter : ISyncTypeConverter<ReferenceRecord, PointCorner>
	{
		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// A PointCorner instance
		/// </returns>
		public PointCorner Parse(ReferenceRecord value)
		{
			// Unlike platforms, the ID must be a GUID string, so a numeric ID throws
			// FormatException.
			var pointCorner = new PointCorner
			{
				Id = new Guid(value.ID),
				RecordUid = value.RecordUID,
				Rowversion = value.RowVersion.ToArray()
			};

			// At least five pipe-separated fields are needed: type, code, name, then the root type
			// and root code.
			var data = value.Text.Split('|');

			pointCorner.Type = data[0];
			pointCorner.Code = data[1];
			pointCorner.Name = data[2];
			pointCorner.RootType = data[3];
			pointCorner.RootCode = data[4];

			return pointCorner;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A point corner instance</returns>
		public object Parse(object value)
		{
			// The "as" cast passes null on for other types, which fails in the typed overload.
			return this.Parse(value as ReferenceRecord);
		}
	}
}
