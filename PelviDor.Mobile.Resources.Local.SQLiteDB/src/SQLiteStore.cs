/*
 * Concrete Store that backs every repository property with SQLite. The constructor creates one
 * resource access per property. Most are the generic SQLiteResourceAccess, pairing a business type
 * with its DBModel counterpart through the DMRW alias; a few are dedicated access classes. Opening
 * the database is left to OpenAsync, which delegates to the shared SQLiteDBConnection instance.
 */
using PelviDor.Mobile.Business.Entities.Common;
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
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Messaging;
using DMRW = PelviDor.Mobile.Resources.Local.SQLiteDB.DBModel;

namespace PelviDor.Mobile.Resources.Local.SQLiteDB
{
    /// <summary>
    /// SQLite Store
    /// </summary>
    public class SQLiteStore : Store
    {
        #region Constructors
        /// <summary>
        /// The generic accesses built here only read the [Table] attribute of their DB model, so
        /// creating them does not touch the database.
        /// </summary>
        public SQLiteStore() : base()
        {
            // Each pairing must match: the second type argument has to implement IConvertible with
            // the first, or conversions fail at run time.
            this.Parameters = new SQLiteResourceAccess<Parameter, DMRW.Parameter>();
            this.Statistics = new SQLiteResourceAccess<Statistic, DMRW.Statistic>();

            this.LocalChanges = new SQLiteResourceAccess<ServiceLocalChange, DMRW.ServiceLocalChange>();

            this.OperationTypes = new SQLiteResourceAccess<OperationType, DMRW.OperationType>();
            // Services, Operations, ServiceAssignments, PreClassifyServices, Schedules and
            // PointCorners use dedicated access classes instead of the generic pairing.
            this.Services = new ServicesSQLiteResourceAccess();

            this.Credentials = new SQLiteResourceAccess<Credentials, DMRW.Credentials>();

            this.Operations = new OperationsSQLiteResourceAccess();
            this.ProfileParameters = new SQLiteResourceAccess<ProfileParameter, DMRW.ProfileParameter>();
            this.RegionalSettings = new SQLiteResourceAccess<RegionalSetting, DMRW.RegionalSetting>();
            this.ServiceCategories = new SQLiteResourceAccess<ServiceCategory, DMRW.ServiceCategory>();
            this.ServiceReturnTypes = new SQLiteResourceAccess<ServiceReturnType, DMRW.ServiceReturnType>();
            this.ServiceTypeCategories = new SQLiteResourceAccess<ServiceTypeCategory, DMRW.ServiceTypeCategory>();
            this.UsualExpressions = new SQLiteResourceAccess<UsualExpression, DMRW.UsualExpression>();

            this.FileUploads = new SQLiteResourceAccess<FileUpload, DMRW.FileUpload>();
            this.SyncStates = new SQLiteResourceAccess<SyncState, DMRW.SyncState>();

            this.Messages = new SQLiteResourceAccess<Message, DMRW.Message>();

            this.ReceiverTypes = new SQLiteResourceAccess<ReceiverType, DMRW.ReceiverType>();
            // Maps to the "Assistants" table through the Table attribute on DMRW.Assistant, with
            // RecordUID as the string primary key.
            this.Assistants = new SQLiteResourceAccess<Assistant, DMRW.Assistant>();
            // Keyed by Capture, so SelectAsync and the entity-based deletes of this access work on
            // Capture rather than on RecordUID.
            this.AssistantsCaptureTypes = new SQLiteResourceAccess<AssistantCaptureType, DMRW.AssistantCaptureType>();
            this.AssistantsInstructions = new SQLiteResourceAccess<Instruction, DMRW.Instruction>();
            this.AssistantsStepTypes = new SQLiteResourceAccess<StepType, DMRW.StepType>();

            this.ServiceAssignments = new AssignmentsSQLiteResourceAccess();

            this.DeviceModelsConfigurations = new SQLiteResourceAccess<DeviceModelConfiguration, DMRW.DeviceModelConfiguration>();

            this.PreClassifyServices = new PreClassifyServicesSQLiteResourceAccess();

            this.Schedules = new SchedulesSQLiteResourceAccess();

            this.ServiceTypes = new SQLiteResourceAccess<ServiceType, DMRW.ServiceType>();
            this.VehicleTypes = new SQLiteResourceAccess<VehicleType, DMRW.VehicleType>();
            this.Platforms = new SQLiteResourceAccess<Platform, DMRW.Platform>();
            this.PlannedRoutes = new SQLiteResourceAccess<PlannedRoute, DMRW.PlannedRoute>();

            this.States = new SQLiteResourceAccess<States, DMRW.States>();
            this.StateParameters = new SQLiteResourceAccess<StateParameters, DMRW.StateParameters>();
            this.StateParameterValues = new SQLiteResourceAccess<StateParameterValues, DMRW.StateParameterValues>();

            this.PointCorners = new PointCornersResourceAccess();
            this.PointCornerStates = new SQLiteResourceAccess<PointCornerState, DMRW.PointCornerState>();

            this.ServiceListDefinitions = new SQLiteResourceAccess<ServiceListDefinition, DMRW.ServiceListDefinition>();
            this.ServiceListConfigs = new SQLiteResourceAccess<ServiceListConfig, DMRW.ServiceListConfig>();
        }
        #endregion

        #region Store Members

        // We don't need to dispose anything
        public override void Dispose()
        {
        }

        /// <summary>
        /// Open the local storage
        /// </summary>
        /// <param name="repair">Optional parameter indicating if we really want to repair the database</param>
        public override Task OpenAsync(bool repair = false)
        {
            // The repair argument is not used: true is passed on every call, and the task from
            // SQLiteDBConnection is returned without awaiting it.
            return SQLiteDBConnection.Instance.EnsureConnectionIsInitializedAsync(true);
        }
        #endregion
    }
}
