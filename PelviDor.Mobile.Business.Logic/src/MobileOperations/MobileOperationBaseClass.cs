/*
 * Gives each mobile operation one path to the upload queue: ProcessOperation builds an
 * UploadOperation through GetUploadOperationAsync and adds it to the shared MobileOperationsList.
 * The upload starts with empty Details and Information, which the subclass fills in
 * GetOperationDetailsAsync, and it carries any Volumes bytes read from the entity by reflection.
 * The G3 and G2 helpers give subclasses operation-type and state lookups.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using MvvmCross;
using PelviDor.Mobile.Libraries.Interfaces.Anomalies;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public abstract class MobileOperationBaseClass<T> where T : MobileOperationBaseModel
    {
        protected OperationTypeEnum OperationType;
        protected T Entity;
        protected Guid OperationID;
        protected DateTime TimeStamp;

        protected IAsyncLoadableFactory<IAllOperationTypes> AllOperationTypesFactory { get; }

        protected IStatesList StatesList { get; }

        public MobileOperationBaseClass(OperationTypeEnum type, T entity, Guid operationId, DateTime timeStamp)
        {
            OperationType = type;
            Entity = entity;
            OperationID = operationId;
            TimeStamp = timeStamp;
            // Both services come from the IoC container at construction, so they must already be
            // registered before any operation object is created.
            AllOperationTypesFactory = Mvx.IoCProvider.Resolve<IAsyncLoadableFactory<IAllOperationTypes>>();
            StatesList = Mvx.IoCProvider.Resolve<IStatesList>();
        }

        protected abstract Task<MobileOperationDetails<T>> GetOperationDetailsAsync(MobileOperationDetails<T> moDetails);

        public async Task ProcessOperation()
        {
            // Uploads queued through this method always carry an empty user id.
            UploadOperation uOperation = await GetUploadOperationAsync("");
            await MobileOperationsList.Instance.AddOperationAsync(OperationType, uOperation, OperationID, TimeStamp);
        }

        public virtual async Task<UploadOperation> GetUploadOperationAsync(string userID = "")
        {
            MobileOperationDetails<T> moDetails = new MobileOperationDetails<T>("", "", Entity);

            // A subclass may return the same details object or a new one; only its Details and
            // Information are read below, while the upload is built from Entity.
            moDetails = await GetOperationDetailsAsync(moDetails);

            UploadOperation uOperation = new UploadOperation(Entity, userID)
            {
                Details = moDetails.Details,
                Information = moDetails.Information,
                Volumes = GetVolumes(),
                AuxId = "",
                Id = OperationID,
            };

            return uOperation;
        }

        protected virtual byte[] GetVolumes()
        {
            byte[] volumes = null;

            // Looks for a public instance property named Volumes on the entity's runtime type.
            // Entities without one upload null volumes, and a property of any type other than
            // byte[] fails the cast below.
            if (Entity.GetType().GetProperty("Volumes") == null)
            {
                return volumes;
            }

            volumes = (byte[])Entity.GetType().GetProperty("Volumes").GetValue(Entity, null);

            return volumes;
        }

        protected async Task<string> GetG3CodeAsync(OperationTypeEnum type)
        {
            // Loads the operation-types instance through the factory on each call before asking it
            // for the code of the given type.
            return (await this.AllOperationTypesFactory.LoadAndGetInstanceAsync()).GetMobileOperationG3Code(type);
        }
        protected async Task<string> GetG2CodeAsync(string g3Code)
        {
            // Returns an empty string, not null, when no state matches the G3 code or the matched
            // state has no G2 code.
            return (await StatesList.GetStateByG3CodeAsync(g3Code))?.G2Code ?? "";
        }
    }
}
