/*
 * Labels a service-geolocated operation with the service number as Details and the logged-in
 * user's ID as Information. The user comes from an ILoggedUser resolved lazily through MvvmCross,
 * so it must be registered in the container before details are first built.
 */
using System;
using System.Threading.Tasks;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;

namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceGeolocated : MobileOperationBaseClass<MobileOperationServiceGeolocatedModel>
    {

        #region Properties
        private ILoggedUser _loggedUser;
        /// <summary>
        /// Resolved on first access and cached in _loggedUser for later reads on this instance.
        /// </summary>
        protected ILoggedUser LoggedUser => _loggedUser ?? (_loggedUser = MvvmCross.Mvx.IoCProvider.Resolve<ILoggedUser>());
        #endregion


        public MobileOperationServiceGeolocated(OperationTypeEnum type, MobileOperationServiceGeolocatedModel entity, Guid operationId, DateTime timeStamp) :
            base(type, entity, operationId, timeStamp)
        {
        }



        #region Metodo Resolutivo
        /// <summary>
        /// Get Operation information and details
        /// </summary>
        /// <param name="moDetails"></param>
        /// <returns></returns>
        protected override Task<MobileOperationDetails<MobileOperationServiceGeolocatedModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationServiceGeolocatedModel> moDetails)
        {
            string serviceNumber = moDetails.Entity.ServiceNumber;

            // UserID is read when details are built, so it reflects whoever is logged in then.
            string user = LoggedUser.User.UserID;


            moDetails.Details = serviceNumber;
            moDetails.Information = user;

            return Task.FromResult(moDetails);
        }
        #endregion
    }
}
