namespace PelviDor.Mobile.Business.Logic.Sync
{
	using System;

	using PelviDor.Mobile.Business.Entities.Operation;
	using PelviDor.Mobile.Business.Entities.Sync;
	using PelviDor.Mobile.Libraries.Utilities.Sync;
    using Operation;

    /// <summary>
    /// Type converter of ServiceDetails
    /// </summary>
    /// <seealso cref="PelviDor.Mobile.Libraries.Utilities.Sync.SyncTypeConverter{PelviDor.Mobile.Business.Entities.Sync.ServiceDetails, PelviDor.Mobile.Business.Entities.Operation.ServiceEntity}" />
    public class ServiceDetailsTypeConverter : SyncTypeConverter<ServiceDetails, ServiceEntity>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceDetailsTypeConverter"/> class.
		/// </summary>
		/// <param name="useEnumParsersOnly">if set to <c>true</c> [use enum parsers only].</param>
		public ServiceDetailsTypeConverter(bool useEnumParsersOnly) : base(useEnumParsersOnly)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ServiceDetailsTypeConverter"/> class.
		/// </summary>
		public ServiceDetailsTypeConverter()
		{
		}

		/// <summary>
		/// Gets the target object.
		/// </summary>
		/// <param name="originObject">The origin object.</param>
		/// <returns>A service entity</returns>
		public override ServiceEntity GetTargetObject(ServiceDetails originObject)
		{
			var serviceEntity = new ServiceEntity();

			// The attribute-based copy runs first, so the explicit assignments below win over any
			// values it set for the same members.
			this.GetTargetObjectFromAttributes(serviceEntity, originObject);
			// ToArray gives the entity its own byte array rather than sharing the record's buffer.
			serviceEntity.RowVersion = originObject.RowVersion.ToArray();

            // Volumes are stored as a JSON string, and UpToDateVolumes starts equal to it so both
            // begin from the server state.
            serviceEntity.Volumes = VolumesParser.GetJsonRepresentation(originObject.Volumes);
            serviceEntity.UpToDateVolumes = serviceEntity.Volumes;

			// Any detail will be available for the rest of applicaiton
			serviceEntity.Order = -1;
			return serviceEntity;
		}

		/// <summary>
		/// Parses the specified value.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns>A service entity</returns>
		public override ServiceEntity Parse(ServiceDetails value)
		{
			// Parse adds nothing over GetTargetObject; keep both in step if either changes.
			var serviceEntity = this.GetTargetObject(value);
			return serviceEntity;
		}
    }
}
