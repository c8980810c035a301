/*
 * Abstract local store that groups one resource accessor per entity type. Most accessors are
 * generic IResourceAccess instances; a few use their own interfaces, for services, operations,
 * assignments, pre-classification, schedules and point corners. The accessors are plain settable
 * properties, so each holds null until a subclass or caller assigns it. Subclasses must supply
 * OpenAsync, whose repair flag defaults to false, and Dispose; the base class keeps no state
 * beyond these references.
 */
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Messaging;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using PelviDor.Mobile.Business.Entities.Operation.ReceiverTypes;
using PelviDor.Mobile.Business.Entities.Operation.Routes;
using PelviDor.Mobile.Business.Entities.Operation.ServiceLists;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Business.Entities.UserManagement;
using PelviDor.Mobile.Libraries.Interfaces.Resources.Local;
using System;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Resources.Local
{
    public abstract class Store : IDisposable
    {
        #region [ Properties ]

        public IResourceAccess<Parameter> Parameters { get; set; }
        public IResourceAccess<Statistic> Statistics { get; set; }
        public IResourceAccess<ServiceLocalChange> LocalChanges { get; set; }
        public IResourceAccess<OperationType> OperationTypes { get; set; }
        public IResourceAccess<ReceiverType> ReceiverTypes { get; set; }
        /// <summary>
        /// Services uses a dedicated accessor type instead of IResourceAccess&lt;T&gt;, as do the
        /// other properties below that are typed with their own interfaces.
        /// </summary>
        public IServicesResourceAcess Services { get; set; }
        public IResourceAccess<Credentials> Credentials { get; set; }
        public IResourceAccess<FileUpload> FileUploads { get; set; }
        public IResourceAccess<Message> Messages { get; set; }
        public IOperationsResourceAccess Operations { get; set; }

        public IResourceAccess<ProfileParameter> ProfileParameters { get; set; }
        public IResourceAccess<RegionalSetting> RegionalSettings { get; set; }
        public IResourceAccess<ServiceCategory> ServiceCategories { get; set; }
        public IResourceAccess<ServiceReturnType> ServiceReturnTypes { get; set; }
        public IResourceAccess<ServiceTypeCategory> ServiceTypeCategories { get; set; }
        public IResourceAccess<SyncState> SyncStates { get; set; }
        public IResourceAccess<UsualExpression> UsualExpressions { get; set; }

        public IResourceAccess<Assistant> Assistants { get; set; }
        public IResourceAccess<AssistantCaptureType> AssistantsCaptureTypes { get; set; }
        public IResourceAccess<Instruction> AssistantsInstructions { get; set; }
        public IResourceAccess<StepType> AssistantsStepTypes { get; set; }
        public IAssignmentsResourceAccess ServiceAssignments { get; set; }

        public IResourceAccess<DeviceModelConfiguration> DeviceModelsConfigurations { get; set; }
        public IPreClassifyResourceAccess PreClassifyServices { get; set; }

        public IResourceAccess<ServiceType> ServiceTypes { get; set; }
        public IResourceAccess<VehicleType> VehicleTypes { get; set; }
        public ISchedulesResourceAccess Schedules { get; set; }
        public IResourceAccess<Platform> Platforms { get; set; }
        public IResourceAccess<PlannedRoute> PlannedRoutes { get; set; }

        /// <summary>
        /// State, state parameter and state parameter value records: the same entity types that the
        /// anomaly list contracts return.
        /// </summary>
        public IResourceAccess<States> States { get; set; }
        public IResourceAccess<StateParameters> StateParameters { get; set; }
        public IResourceAccess<StateParameterValues> StateParameterValues { get; set; }

        public IPointCornersResourceAccess PointCorners { get; set; }
        public IResourceAccess<PointCornerState> PointCornerStates { get; set; }

        public IResourceAccess<ServiceListDefinition> ServiceListDefinitions { get; set; }
        public IResourceAccess<ServiceListConfig> ServiceListConfigs { get; set; }
        #endregion

        #region [ Abstract Methods ]

        /// <summary>
        /// Abstract; a concrete store opens its storage here. Callers pass true to ask for repair,
        /// and false applies when they omit the argument; what repair does is up to the subclass.
        /// </summary>
        public abstract Task OpenAsync(Boolean repair = false);

        #endregion

        #region [ IDisposable ]

        /// <summary>
        /// Abstract, so each concrete store decides how to release what it opened; the base class
        /// does not clear the accessor properties.
        /// </summary>
        public abstract void Dispose();

        #endregion

    }
}
