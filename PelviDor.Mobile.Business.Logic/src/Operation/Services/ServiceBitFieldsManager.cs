/*
 * Answers yes/no questions about services by reading one bit out of a per-service flag string. The
 * bit position comes from a fixed table of ServiceBitField entries. GetFieldValue is the single
 * entry point: it finds the table entry for an enum value, takes the first non-blank source string
 * among the services, loads the parameter default if none is found, and reads the delivery or
 * picking bit. The public methods combine several such lookups into higher-level decisions:
 * signature types, volume handling, multiple-service signing and which assistant document captures
 * to offer. The table and the mapping list are built once per instance and are only read
 * afterwards.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using JalvaNex.Libraries.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Logic.Common;
using PelviDor.Mobile.Business.Logic.Operation.Assistants;

namespace PelviDor.Mobile.Business.Logic.Operation.Services
{
	public class ServiceBitFieldsManager : IServiceBitFieldsManager
	{
		/// <summary>
		/// Links the obligatory flag, the allowed flag and the assistant capture kind for one
		/// document capture, so that both flags can be checked together.
		/// </summary>
		private class AssistantCaptureMapping
		{
			public ObligatoryFieldsEnum ObligatoryField { get; set; }
			public AllowedFieldsEnum AllowedField { get; set; }
			public AssistantCaptureEnum AssistantCapture { get; set; }

			public AssistantCaptureMapping(ObligatoryFieldsEnum obligatoryField, AllowedFieldsEnum allowedField, AssistantCaptureEnum assistantCapture)
			{
				ObligatoryField = obligatoryField;
				AllowedField = allowedField;
				AssistantCapture = assistantCapture;
			}
		}

		/// <summary>
		/// Looked up by Enum.Equals, which also compares the enum type. As a result,
		/// AllowedFieldsEnum and ObligatoryFieldsEnum values that share a number never match each
		/// other. If two entries had the same field, FirstOrDefault would use the earlier one.
		/// </summary>
		private readonly IEnumerable<ServiceBitField> _serviceBitFields;
		/// <summary>
		/// The order matters: captures are produced and checked as incoming package, then delivery,
		/// then picking.
		/// </summary>
		private readonly List<AssistantCaptureMapping> _assistantCaptureMappings = new List<AssistantCaptureMapping>
		{
			new AssistantCaptureMapping(ObligatoryFieldsEnum.IncomingPackageCapture, AllowedFieldsEnum.AllowsIncomingPackageCapture, AssistantCaptureEnum.IncomingPackage),
			new AssistantCaptureMapping(ObligatoryFieldsEnum.DeliveryCapture, AllowedFieldsEnum.AllowsDeliveryCapture, AssistantCaptureEnum.Delivery),
			new AssistantCaptureMapping(ObligatoryFieldsEnum.PickingCapture, AllowedFieldsEnum.AllowsPickingCapture, AssistantCaptureEnum.Picking),
		};

		protected IAsyncLoadableFactory<IParametersManager> Parameters { get; }
		protected IAsyncLoadableFactory<IServiceReturnTypes> ServiceReturnTypesFactory { get; }

		/// <summary>
		/// Both factories are required and throw ArgumentNullException when null. The bit table
		/// below is built after Parameters is assigned, because every entry captures it for its
		/// default lookup.
		/// </summary>
		public ServiceBitFieldsManager(IAsyncLoadableFactory<IParametersManager> parametersManagerFactory, IAsyncLoadableFactory<IServiceReturnTypes> serviceReturnTypesFactory)
		{
			Parameters = parametersManagerFactory ?? throw new ArgumentNullException(nameof(parametersManagerFactory));
			ServiceReturnTypesFactory = serviceReturnTypesFactory ?? throw new ArgumentNullException(nameof(serviceReturnTypesFactory));
			
			// Each row gives the field, the delivery bit index, the picking bit index,
			// HandlesNonDocumented and DefaultValueWhenUndocumentedIgnored. Within each property
			// the picking index is the delivery index plus 12. For example,
			// ObligatoryFieldsEnum.OperatorCode reads bit 5 for deliveries and bit 17 for
			// pickings.
			_serviceBitFields = new List<ServiceBitField>
			{
				new AllowedFieldsBit(AllowedFieldsEnum.AllowsDeliveryWithOnlyOnePicking,							0, 12, Parameters, false, false),
				new AllowedFieldsBit(AllowedFieldsEnum.MymoidAllowed,											1, 13, Parameters, false, false),
				new AllowedFieldsBit(AllowedFieldsEnum.AllowsIncomingPackageCapture,								2, 14, Parameters, false, false),
				new AllowedFieldsBit(AllowedFieldsEnum.AllowsDeliveryCapture,										3, 15, Parameters, false, false),
				new AllowedFieldsBit(AllowedFieldsEnum.AllowsPickingCapture,										4, 16, Parameters, false, false),
				
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.Exemption,												0, 12, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.DepositOnDelivery,										1, 13, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.IncomingPackageCapture,								2, 14, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.DeliveryCapture,										3, 15, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.PickingCapture,										4, 16, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.OperatorCode,											5, 17, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.DeliveryTime,											6, 18, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.CollectedPayment,										7, 19, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.ReturnOnDeliverySender,								8, 20, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.BarCodeConfirmation,									9, 21, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.OnlyDeliveredAfternoon,								10, 22, Parameters, false, false),
				new ObligatoryFieldsBit(ObligatoryFieldsEnum.OtherOneTimeDelivery,									11, 23, Parameters, false, false),
				
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsManualSignTypeInput,						0, 12, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPaperSignTypeInput,						1, 13, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsElectronicSignTypeInput,					2, 14, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPhonIdTypeInput,							3, 15, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPackageVolumeCapture,						4, 16, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPackageWillBeLeftOnTheDoor,				5, 17, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPackageWillBeLeftOnTheDoorWithDescription, 6, 18, Parameters, false, true),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsMultipleServiceSignature,					7, 19, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsNonDocumentedFormat,						8, 20, Parameters, true, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllVolumesMustBeReadWhenSigning,				8, 20, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPalletCode,								9, 21, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsPalletCodeRequired,						10, 22, Parameters, false, false),
				new SignTypesAllowedFieldsBit(SignTypesAllowedEnum.AllowsNextPalletCodeInputAutomatically,			11, 23, Parameters, false, false),
			};
		}
		
		/// <summary>
		/// Wraps the single service in an array so it follows the same path as the multi-service
		/// overload.
		/// </summary>
		public Task<bool> GetFieldValue(Enum field, ServiceEntity service)
			=> GetFieldValue(field, new[] { service });
		
		/// <summary>
		/// Returns false when there are no services or the field is not in the table. The source
		/// string is taken from the first service whose string is not blank. Only if every
		/// service's string is blank is the parameter default awaited, so services with differing
		/// strings are never merged.
		/// </summary>
		public async Task<bool> GetFieldValue(Enum field, IEnumerable<ServiceEntity> services)
		{
			if (!services.SafeAny())
				return false;
			
			var fieldBits = _serviceBitFields.FirstOrDefault(s => s.Field.Equals(field));
			if (fieldBits == null)
				return false;

			var source = services.Select(s => fieldBits.GetSourceFunc(s)).FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
			if (string.IsNullOrWhiteSpace(source))
				source = await fieldBits.GetDefaultSourceFunc();
			
			return GetBitValue(source, fieldBits, services);
		}

		/// <summary>
		/// The non-documented check applies only when all services are non-documented; a mixed set
		/// still reads the bit. Apart from the AllowsPackageWillBeLeftOnTheDoorWithDescription
		/// entry, every entry yields false here.
		/// </summary>
		private bool GetBitValue(string source, ServiceBitField fieldBits, IEnumerable<ServiceEntity> services)
		{
			if (!fieldBits.HandlesNonDocumented)
			{
				if (services.All(s => s.IsNonDocumented()))
					return fieldBits.DefaultValueWhenUndocumentedIgnored;
			}
			
			// The chosen index is handed to BinaryValue on the source string, which produces the
			// final value.
			var bit = GetBit(fieldBits, services);
			
			return source.BinaryValue(bit);
		}

		/// <summary>
		/// Decides between delivery and picking from the first service alone. For example, a
		/// delivery-type service checked for AllowsMultipleServiceSignature reads bit 7, and a
		/// non-delivery service reads bit 19.
		/// </summary>
		private int GetBit(ServiceBitField fieldBits, IEnumerable<ServiceEntity> services)
		{
			// Just one entity it's going to be checked as a Delivery or as a Picking. We assume all entities are the same.
			return services.FirstOrDefault().IsDeliveryType() ? fieldBits.DeliveryBit : fieldBits.PickingBit;
		}

		/// <summary>
		/// Single-service overload, used when building assistant captures, where the bit index is
		/// passed on as text.
		/// </summary>
		private int GetBit(ServiceBitField fieldBits, ServiceEntity service)
			=> GetBit(fieldBits, new List<ServiceEntity>{service});

		/// <summary>
		/// An empty set, or one made entirely of non-documented services, returns an empty result
		/// before any bit is read.
		/// </summary>
		public async Task<IEnumerable<SignatureCaptureTypeEnum>> GetSignatureTypesNotAllowedAsync(IEnumerable<ServiceEntity> services)
		{
			if (!services.SafeAny() || services.All(s => s.IsNonDocumented()))
				return Enumerable.Empty<SignatureCaptureTypeEnum>();

			// Only services with their own SignTypesAllowed string are evaluated one by one. When
			// none has one, the first service is evaluated alone, so its value comes from the
			// parameter default.
			var fields = services.Where(s => !string.IsNullOrWhiteSpace(s.SignTypesAllowed));
			
			if (!fields.SafeAny())
				fields = new List<ServiceEntity> {services.FirstOrDefault()}; // We do retrieve a value anyway

			var signTypesNotAllowed = new List<SignatureCaptureTypeEnum>();
			foreach (var field in fields)
			{
				var signTypesAllowed = new List<SignatureCaptureTypeEnum>();
				
				// IMPORTANT: We kinda use the opposite value here since in ServiceResourceManager its' interpreted "allowed" and not "notAllowed"
				
				if (await GetFieldValue(SignTypesAllowedEnum.AllowsManualSignTypeInput, field))
					signTypesAllowed.Add(SignatureCaptureTypeEnum.Manual);
				if (await GetFieldValue(SignTypesAllowedEnum.AllowsPaperSignTypeInput, field))
					signTypesAllowed.Add(SignatureCaptureTypeEnum.Paper);
				if (await GetFieldValue(SignTypesAllowedEnum.AllowsElectronicSignTypeInput, field))
					signTypesAllowed.Add(SignatureCaptureTypeEnum.Electronic);
				if (await GetFieldValue(SignTypesAllowedEnum.AllowsPhonIdTypeInput, field))
					signTypesAllowed.Add(SignatureCaptureTypeEnum.Phone);
				if (await GetFieldValue(SignTypesAllowedEnum.AllowsPalletCode, field))
					signTypesAllowed.Add(SignatureCaptureTypeEnum.Pallet);

				// Union combines the lists without duplicates, so the result holds every signature
				// type set on at least one evaluated service.
				signTypesNotAllowed = signTypesNotAllowed.Union(signTypesAllowed).ToList();
			}

			return signTypesNotAllowed;
		}

		/// <summary>
		/// Returns VolumeCapture only for a documented service that has a non-empty
		/// SignTypesAllowed string with the volume-capture bit set. The parameter default is never
		/// consulted here.
		/// </summary>
		public async Task<VolumesManagementEnum> GetVolumesManagementAsync(ServiceEntity service)
		{
			if (service is null || string.IsNullOrEmpty(service.SignTypesAllowed) || service.IsNonDocumented())
				return VolumesManagementEnum.None;
			
			if (await GetFieldValue(SignTypesAllowedEnum.AllowsPackageVolumeCapture, service))
				return VolumesManagementEnum.VolumeCapture;

			return VolumesManagementEnum.None;
		}

		/// <summary>
		/// Gets a value indicating whether a multiple service is performed, allowing as many signatures as needed.
		/// </summary>
		public async Task<bool> AllowsMultipleServicesAsync(ServiceEntity service, IServiceReturnTypes serviceReturnTypesList)
		{
			// A null service gives false and a non-documented one gives true, both before any bit
			// is read.
			if (service is null)
				return false;
			
			if (service.IsNonDocumented())
				return true;

			// When the left-on-the-door bit is set, the result is false. Otherwise it stays true
			// unless the multiple-service-signature bit is set and the supplied return types say
			// the return must be asked. For example, that bit set with mustAskReturn false still
			// gives true.
			var allowsMultipleServices = !await GetFieldValue(SignTypesAllowedEnum.AllowsPackageWillBeLeftOnTheDoor, service);
			
			if (allowsMultipleServices)
			{
				var mustAskReturn = serviceReturnTypesList.MustAskReturn(service.MustPickReturn);
				allowsMultipleServices = !await GetFieldValue(SignTypesAllowedEnum.AllowsMultipleServiceSignature, service) || !mustAskReturn;
			}

			return allowsMultipleServices;
		}

		/// <summary>
		/// For each mapping where the obligatory bit or the allowed bit is set, the assistant is
		/// asked for that capture. It receives the obligatory field's bit index as a string and an
		/// optional flag that is true when the capture is allowed but not mandatory. A null result
		/// from the assistant is skipped.
		/// </summary>
		public async Task<IEnumerable<AssistantCapture>> GetAssistantCaptureDefinitionsAsync(ServiceEntity service, AssistantLogic assistantLogic)
		{
			if (service is null || assistantLogic is null)
				return Enumerable.Empty<AssistantCapture>();

			var documentCaptureDefinitions = new List<AssistantCapture>();
			foreach (var mapping in _assistantCaptureMappings)
			{
				var isMandatory = await GetFieldValue(mapping.ObligatoryField, service);
				var isAllowed = await GetFieldValue(mapping.AllowedField, service);
				
				if (!isMandatory && !isAllowed)
					continue;

				var captureFieldBit = _serviceBitFields.FirstOrDefault(s => s.Field.Equals(mapping.ObligatoryField));
				var captureBit = GetBit(captureFieldBit, service);
				var assistantCapture = await assistantLogic.GetAssistantCaptureAsync(mapping.AssistantCapture, service, captureBit.ToString(), !isMandatory);
				if (assistantCapture != null)
					documentCaptureDefinitions.Add(assistantCapture);
			}

			// When a return picking requires a capture and no incoming-package capture was
			// produced above, one is requested as mandatory using the ReturnOnDeliverySender bit
			// index. It is inserted at position 0 so it comes before the other captures.
			if (await MustMakeCaptureForReturnPicking(service))
			{
				var incomingPackageCaptureExists = documentCaptureDefinitions.Any(cd => cd.Capture == AssistantCaptureEnum.IncomingPackage);
				if (!incomingPackageCaptureExists)
				{
					var returnOnDeliverySenderFieldBit = _serviceBitFields.FirstOrDefault(s => s.Field.Equals(ObligatoryFieldsEnum.ReturnOnDeliverySender));
					var returnOnDeliverySenderBit = GetBit(returnOnDeliverySenderFieldBit, service);
					var returnPickingCapture = await assistantLogic.GetAssistantCaptureAsync(AssistantCaptureEnum.IncomingPackage, service, returnOnDeliverySenderBit.ToString(), false);
					if (returnPickingCapture != null)
						documentCaptureDefinitions.Insert(0, returnPickingCapture);
				}
			}

			return documentCaptureDefinitions;
		}
		
		/// <summary>
		/// Stops at the first mapping whose obligatory or allowed bit is set. It makes no assistant
		/// calls and does not consider the return-picking capture.
		/// </summary>
		public async Task<bool> HasDocumentCapture(ServiceEntity service)
		{
			foreach (var docCapture in _assistantCaptureMappings)
			{
				var isMandatory = await GetFieldValue(docCapture.ObligatoryField, service);
				var isAllowed = await GetFieldValue(docCapture.AllowedField, service);

				if (isMandatory || isAllowed)
					return true;
			}
			return false;
		}
		
		/// <summary>
		/// True when the incoming-package capture is obligatory. Otherwise it is false only when
		/// the ReturnOnDeliverySender bit is set and MustMakeCaptureForReturnPicking also confirms
		/// a return capture is needed.
		/// </summary>
		public async Task<bool> AllowMultipleServiceWithDocumentCapture(ServiceEntity service)
		{
			var existsIncomingPackageCapture = await GetFieldValue(ObligatoryFieldsEnum.IncomingPackageCapture, service);
			if (existsIncomingPackageCapture)
				return true;

			var mustMakeCaptureForReturnPicking = await GetFieldValue(ObligatoryFieldsEnum.ReturnOnDeliverySender, service);
			if (mustMakeCaptureForReturnPicking)
				mustMakeCaptureForReturnPicking = await MustMakeCaptureForReturnPicking(service);

			return !mustMakeCaptureForReturnPicking;
		}

		/// <summary>
		/// Non-documented or null services need no return capture. Otherwise, the
		/// ReturnOnDeliverySender bit must be set, and the return-types factory must then report
		/// that MustPickReturn requires asking for the return.
		/// </summary>
		private async Task<bool> MustMakeCaptureForReturnPicking(ServiceEntity service)
		{
			if (service is null || service.IsNonDocumented())
				return false;

			var mustMakeCaptureForReturnPicking = await GetFieldValue(ObligatoryFieldsEnum.ReturnOnDeliverySender, service);
			if (mustMakeCaptureForReturnPicking)
				mustMakeCaptureForReturnPicking = await ServiceReturnTypesFactory.MustAskReturnAsync(service.MustPickReturn);
			
			return mustMakeCaptureForReturnPicking;
		}
	}
}
