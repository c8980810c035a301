/*
 * Dispatches a ReferenceRecord to the converter that the factory singleton returns for its
 * lower-cased MessageType. Any input that isn't a ReferenceRecord, including null, yields null.
 */
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Utilities.Sync;

namespace PelviDor.Mobile.Business.Logic.Sync
{
	public class ReferenceRecordTypeConverter : ISyncTypeConverter
	{
		public object Parse(object value)
		{
			object referenceRecordTypeParsed = null;
			if (!(value is ReferenceRecord referenceRecord))
				return referenceRecordTypeParsed;

			ISyncTypeConverter converter = ReferenceRecordTypeConverterFactory.Instance.GetTypeConverter(referenceRecord.MessageType.ToLower());

			referenceRecordTypeParsed = converter.Parse(value);
			return referenceRecordTypeParsed;
		}
	}
}
