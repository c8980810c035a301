/*
 * Labels a service information request: Details takes the entity's service number and Information
 * takes the StoreID of the logged-in user. Like the geolocated operation, it resolves ILoggedUser
 * lazily from the MvvmCross container and does no asynchronous work.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceInfoRequest : MobileOperationBaseClass<MobileOperationServiceInfoRequestModel>
    {

        #region Properties
        private ILoggedUser _loggedUser;
        /// <summary>
        /// The ?? assignment resolves the user service only on the first read and caches it in
        /// _loggedUser.
        /// </summary>
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = MvvmCross.Mvx.IoCProvider.Resolve<ILoggedUser>());

        #endregion

        public MobileOperationServiceInfoRequest(OperationTypeEnum action, MobileOperationServiceInfoRequestModel entity, Guid operationId, DateTime timeStamp) : 
            base(action, entity, operationId, timeStamp)
        {
        }


        #region Metodo Resolutivo
        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationServiceInfoRequestModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceInfoRequestModel> moDetails)
        {
            moDetails.Details = moDetails.Entity.ServiceNumber;
            // The store ID is shown here, not the user ID, and it is read when details are built.
            moDetails.Information = LoggedUser.User.StoreID;

            return Task.FromResult(moDetails);
        }
        #endregion
    }
}
