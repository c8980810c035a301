/*
 * Chooses which NotificationDetailItem subclass to create for each control object in notification
 * JSON. The base JsonCreationConverter then fills that object's properties from the same JSON, so
 * the choice rests on the control's Type field alone.
 */
using PelviDor.Mobile.Application.Core.Services.Notifications;
using JalvaNex.Libraries.Utilities.Extensions;
using Newtonsoft.Json.Linq;
using System;
using PelviDor.Mobile.Libraries.Logging;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems;
using PelviDor.Mobile.Application.Core.Services.NotificationsDetailItems.NotificationDetailItemTypes;

namespace PelviDor.Mobile.Application.Core.Services.Notifications
{
	public class NotificationDetailItemsJsonCreationConverter : JsonCreationConverter<NotificationDetailItem>
	{
		const string TYPE_PROPERTY = "Type";
		const string TYPE_TEXT = "Text";
		const string TYPE_LIST = "List";
		const string TYPE_CONTRACTTERMS = "ContractTerms";
		const string TYPE_BOOL = "Bool";
		const string TYPE_SIGNATUREPAD = "SignaturePad";
		const string TYPE_CAPTUREIMAGE = "CaptureImage";

        /// <summary>
        /// The property name is matched ignoring case, but its value must match exactly, so
        /// "Type":"Bool" builds a bool item while "bool" does not, and any other value returns
        /// null. Each control needs a Type property, since without one type is null when read
        /// below.
        /// </summary>
        protected override NotificationDetailItem Create(Type objectType, JObject jObject)
        {
		    JValue type = jObject.GetValue(TYPE_PROPERTY, StringComparison.OrdinalIgnoreCase) as JValue;

			if(type.Value.ToString() == TYPE_TEXT)
			{
				return new NotificationDetailItemText();
			}
			else if(type.Value.ToString() == TYPE_LIST)
			{
				return new NotificationDetailItemList();
			}
			else if (type.Value.ToString() == TYPE_CONTRACTTERMS)
			{
				return new NotificationDetailItemContractTerms();
			}
			else if (type.Value.ToString() == TYPE_BOOL)
			{
				return new NotificationDetailItemBool();
			}
			else if (type.Value.ToString() == TYPE_SIGNATUREPAD)
			{
				return new NotificationDetailItemSignaturePad();
			}
			else if (type.Value.ToString() == TYPE_CAPTUREIMAGE)
			{
				return new NotificationDetailItemCaptureImage();
			}

			return null;
        }
    }
}
