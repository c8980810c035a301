/*
 * Fills in a service-finalize operation and reads amounts back from stored operations.
 * GetOperationDetailsAsync shows the signer name, derives the service type letter, trims the
 * no-offers flag, queues a return-pickup operation for deliveries with a picked return, fills a
 * missing G3 code and adds locker details. The static readers deserialize
 * MobileOperation.Parameters on every call.
 */
using System;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation.OperationsModels;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Business.Logic.Sync;
using MvvmCross;
using Newtonsoft.Json;
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Sync;
using PelviDor.Mobile.Libraries.Interfaces.Operation.Reference;


namespace PelviDor.Mobile.Business.Logic.MobileOperations
{
    public class MobileOperationServiceCompleted : ServiceMobileOperation<MobileOperationFinalizeServiceModel>
    {
        protected IPointCornerStatesList PointCornerStatesList { get; }


        /// <summary>
        /// Counts the plain finalize type and its alternative-point and post-delivery variants; all
        /// other types skip the return-pickup step.
        /// </summary>
        public bool IsDelivery => this.OperationType == OperationTypeEnum.WSFinalizarServicio ||
                                  this.OperationType == OperationTypeEnum.WSFinalizarServiceAlternativePointWithSignature ||
                                  this.OperationType == OperationTypeEnum.WSFinalizarServiceAlternativePointWithoutSignature ||
                                  this.OperationType == OperationTypeEnum.WSFinalizarServicePostDelivery;



        #region Constructors
        public MobileOperationServiceCompleted(ServiceEntity service, OperationTypeEnum action, MobileOperationFinalizeServiceModel entity, 
                                               Guid operationId, DateTime timeStamp) : 
            base(service, action, entity, operationId, timeStamp)
        {
            // Resolved once from the MvvmCross IoC container for each operation instance.
            PointCornerStatesList = Mvx.IoCProvider.Resolve<IPointCornerStatesList>();
        }
        #endregion

        #region Metodo Resolutivo

        protected override async Task<MobileOperationDetails<MobileOperationFinalizeServiceModel>> GetOperationDetailsAsync(MobileOperationDetails<MobileOperationFinalizeServiceModel> moDetails)
        {
            moDetails.Information = moDetails.Entity.SignerName;
            moDetails.Entity.ServiceType = MobileOperationsAuxiliaryMethods.GetServiceType(Service.ServiceType);
            // Rewrites NoOffers in place, keeping it only when it differs from the service's own
            // setting.
            CreateNoOffersParameters(moDetails.Entity);

            if (IsDelivery)
            {
                // Any value of PickedReturn on a delivery, true or false, queues a separate
                // ReturnPickupState operation carrying the return number.
                if(moDetails.Entity.PickedReturn.HasValue)
                {
                    string retNumber = moDetails.Entity.ReturnNumber;
                    MobileOperationReturnPickedModel model = new MobileOperationReturnPickedModel { ReturnNumber = retNumber };
                    model.ServiceNumber = Service.Number;

                    UploadOperation returnPickup = new UploadOperation(model, "")
                    {
                        Details = moDetails.Details,
                        Information = retNumber
                    };

                    // Queued through the shared MobileOperationsList singleton, and awaited before
                    // this operation's details are returned.
                    await MobileOperationsList.Instance.AddOperationAsync(OperationTypeEnum.ReturnPickupState, returnPickup, false);
                }
            }

            // A G3code supplied by the caller is kept; the base class is consulted only when it is
            // null or empty.
            if (moDetails.Entity.G3code.IsNullOrEmpty())
            {
                string g3Code = await GetG3CodeAsync(this.OperationType);
                moDetails.Entity.G3code = g3Code;
            }

            // Locker signatures get a fixed provider name plus the volume and box number held by
            // CurrentExecution.
            if (moDetails.Entity.SignType == SignatureCaptureTypeEnum.Locker.GetStringValue())
            {
                moDetails.Entity.LockerProvider = "Citibox";
                moDetails.Entity.LockerDetails = new
                {
                    depositedVolume = CurrentExecution.Instance.CitiboxDepositedVolume,
                    boxNumber = CurrentExecution.Instance.CitiboxBoxNumber
                };
            }

            return moDetails;
        }

        /// <summary>
        /// NoOffers is a string in which "null" means not sent. A value is parsed and kept only if
        /// it differs from Service.DoNotWantOffers. For example, "True" against a service already
        /// set to true becomes "null", while "false" against that service is sent as "False".
        /// </summary>
        private  void CreateNoOffersParameters(MobileOperationFinalizeServiceModel model)
        {
            //Enviar el parámetro Oferta solo si no coincide con el del servicio
            bool sendOffer = false;
            bool noOffer = false;
            if (model.NoOffers != "null")
            {//Tiene valor en la operación
                // bool.Parse accepts true or false in any letter case; other text throws here, and
                // so does a null NoOffers when ToString is called.
                noOffer = bool.Parse(model.NoOffers.ToString());

                if (Service.DoNotWantOffers != noOffer)
                {//Diferente al valor del servicio
                    sendOffer = true;
                }
            }
            model.NoOffers = sendOffer ? noOffer.ToString() : "null";
        }

        /// <summary>
        /// Parses the stored JSON afresh on each call, so reading all three amounts deserializes it
        /// three times.
        /// </summary>
        private static MobileOperationFinalizeServiceModel GetParameters(MobileOperation mobileOperation)
        {
            return JsonConvert.DeserializeObject<MobileOperationFinalizeServiceModel>(mobileOperation.Parameters);
        }
        public static decimal GetServiceAmount(MobileOperation mobileOperation)
        {            
            return GetParameters(mobileOperation).Amount;
        }
        public static decimal GetServiceShippingCost(MobileOperation mobileOperation)
        {
            return GetParameters(mobileOperation).ShippingCost;
        }
        public static decimal GetServiceReembursement(MobileOperation mobileOperation)
        {
            return GetParameters(mobileOperation).Reembursement;
        }

        #endregion

    }
}
