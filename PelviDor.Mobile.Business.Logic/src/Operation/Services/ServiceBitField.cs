/*
 * Describes where one on/off setting of a service is stored. Each instance names the field, the
 * string on the service entity that holds it, the bit index to read for delivery services and the
 * one for picking services, and how to load a fallback string from parameters when the entity's
 * string is blank. The three subclasses differ only in which entity property and which parameter
 * they read. ServiceBitFieldsManager builds one instance per field and evaluates them.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Libraries.Interfaces.Common;

namespace PelviDor.Mobile.Business.Logic.Operation.Services
{
	/// <summary>
	/// Holds the field identity and bit positions as fixed values. Subclasses must assign both
	/// delegates in their constructors, because callers invoke them without checking for null.
	/// </summary>
	public abstract class ServiceBitField
	{
		public Enum Field { get; }
		/// <summary>
		/// Bit index read when the first service is a delivery type. The manager's table pairs it
		/// with PickingBit, which is usually 12 higher (for example 3 and 15).
		/// </summary>
		public int DeliveryBit { get; }
		public int PickingBit { get; }
		/// <summary>
		/// When false, a set of services that are all non-documented skips the bit lookup and
		/// yields DefaultValueWhenUndocumentedIgnored instead.
		/// </summary>
		public bool HandlesNonDocumented { get; set; }
		public bool DefaultValueWhenUndocumentedIgnored { get; set; }
		
		/// <summary>
		/// A function to retrieve the source bit field from the service entity.
		/// </summary>
		public Func<ServiceEntity, string> GetSourceFunc { get; protected set; }
		
		/// <summary>
		/// If the service entity doesn't have a value for the bit field a default value it's going to be used.
		/// The function returns an awaitable task in case we want to recover the parameters asynchronously.
		/// </summary>
		public Func<Task<string>> GetDefaultSourceFunc { get; protected set; }

		/// <summary>
		/// Only stores the values. The source and default delegates are left for the derived
		/// constructor to set.
		/// </summary>
		protected ServiceBitField(Enum field, int deliveryBit, int pickingBit, bool handlesNonDocumented, bool defaultValueWhenUndocumentedIgnored)
		{
			Field = field;
			DeliveryBit = deliveryBit;
			PickingBit = pickingBit;
			HandlesNonDocumented = handlesNonDocumented;
			DefaultValueWhenUndocumentedIgnored = defaultValueWhenUndocumentedIgnored;
		}
	}
	
	/// <summary>
	/// Reads the AllowedFields string, falling back to its own parameter.
	/// </summary>
	public class AllowedFieldsBit : ServiceBitField
	{
		public AllowedFieldsBit(AllowedFieldsEnum field, int deliveryBit, int pickingBit, IAsyncLoadableFactory<IParametersManager> parameters, bool handlesNonDocumented = false, bool defaultValueWhenUndocumentedIgnored = false) : base(field, deliveryBit, pickingBit, handlesNonDocumented, defaultValueWhenUndocumentedIgnored)
		{
			GetSourceFunc = s => s.AllowedFields;
			GetDefaultSourceFunc = () => parameters.GetParamAsync<string>(ParametersEnum.GetOtherOneTimeDeliveryAllowedFieldsRead);
		}
	}
	
	/// <summary>
	/// Reads the ObligatoryFields string, falling back to its own parameter.
	/// </summary>
	public class ObligatoryFieldsBit : ServiceBitField
	{
		public ObligatoryFieldsBit(ObligatoryFieldsEnum field, int deliveryBit, int pickingBit, IAsyncLoadableFactory<IParametersManager> parameters, bool handlesNonDocumented = false, bool defaultValueWhenUndocumentedIgnored = false) : base(field, deliveryBit, pickingBit, handlesNonDocumented, defaultValueWhenUndocumentedIgnored)
		{
			GetSourceFunc = s => s.ObligatoryFields;
			GetDefaultSourceFunc = () => parameters.GetParamAsync<string>(ParametersEnum.GetOtherOneTimeDeliveryObligatoryFieldsRead);
		}
	}
	
	/// <summary>
	/// Reads the SignTypesAllowed string. Its fallback parameter is the one for returning delivery
	/// to the sender.
	/// </summary>
	public class SignTypesAllowedFieldsBit : ServiceBitField
	{
		public SignTypesAllowedFieldsBit(SignTypesAllowedEnum field, int deliveryBit, int pickingBit, IAsyncLoadableFactory<IParametersManager> parameters, bool handlesNonDocumented = false, bool defaultValueWhenUndocumentedIgnored = false) : base(field, deliveryBit, pickingBit, handlesNonDocumented, defaultValueWhenUndocumentedIgnored)
		{
			GetSourceFunc = s => s.SignTypesAllowed;
			GetDefaultSourceFunc = () => parameters.GetParamAsync<string>(ParametersEnum.GetOtherOneTimeDeliveryReturnDeliveryToSenderAllowedRead);
		}
	}
}
