namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;

	/// <summary>
	/// PointCornerState converter for type converter
	/// </summary>
	public class PointCornerStatesTypeConverter : ISyncTypeConverter<ReferenceRecord, PointCornerState>
	{
		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// A PointCornerState instance
		/// </returns>
		public PointCornerState Parse(ReferenceRecord value)
		{
			var pCornerState = new PointCornerState()
			{
				Id = value.ID,
				RecordUid = value.RecordUID,
				Rowversion = value.RowVersion.ToArray()
			};

			// At least six pipe-separated fields are required, and fields 1, 3 and 5 must parse as
			// integers.
			var data = value.Text.Split('|');

			pCornerState.PointType = data[0];
			pCornerState.Action = Convert.ToInt32(data[1]);
			pCornerState.Description = data[2];
			// Source arrives as an integer flag: any non-zero value, e.g. "1" or "2", becomes true
			// and "0" becomes false.
			pCornerState.Source = Convert.ToBoolean(Convert.ToInt32(data[3]));
			pCornerState.G3Code = data[4];
			pCornerState.Order = Convert.ToInt32(data[5]);

			return pCornerState;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>
		/// A point corner state instance
		/// </returns>
		public object Parse(object value)
		{
			// Objects of other types turn into null and fail in the typed overload.
			return this.Parse(value as ReferenceRecord);
		}
	}
}
