/*
 * Builds a StateParameters entity from a synced ReferenceRecord. The ID goes through
 * Convert.ToInt16, which throws OverflowException outside the Int16 range. The UID and a copy of
 * the row-version bytes are assigned, then the entity parses the Text payload.
 */
using System;
using System.Linq;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync.Converters
{
    public class StateParametersConverter : ISyncTypeConverter<ReferenceRecord, StateParameters>
    {
        public StateParameters Parse(ReferenceRecord value)
        {
            var entity = new StateParameters
            {
                Id = Convert.ToInt16(value.ID),
                RecordUID = value.RecordUID,
                RowVersion = value.RowVersion.ToArray()
            };

            entity.Parse(value.Text);

            return entity;
        }

        public object Parse(object value)
        {
            // A non-ReferenceRecord argument arrives as null and fails at value.ID.
            return Parse(value as ReferenceRecord);
        }
    }
}
