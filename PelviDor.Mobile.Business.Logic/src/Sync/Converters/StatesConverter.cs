/*
 * Maps a synced ReferenceRecord to a States entity. The record's ID is kept unchanged as G3Code
 * rather than converted, the UID and row version are copied, and the entity parses the Text field.
 */
using System.Linq;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync.Converters
{
    public class StatesConverter : ISyncTypeConverter<ReferenceRecord, States>
    {
        public States Parse(ReferenceRecord value)
        {
            var entity = new States
            {
                G3Code = value.ID,
                RecordUID = value.RecordUID,
                RowVersion = value.RowVersion.ToArray()
            };

            entity.Parse(value.Text);

            return entity;
        }

        public object Parse(object value)
        {
            // A cast that fails yields null, which the typed Parse does not accept.
            return Parse(value as ReferenceRecord);
        }
    }
}
