/*
 * Largest payload here. It covers signer identity and signature, money amounts, satisfaction,
 * payment, locker, image and document details. It also has the three Point fields it shares with
 * MobileOperationInPointCornerModel, the other IPointModel type shown. Volumes is left out of the
 * JSON.
 */
using PelviDor.Mobile.Business.Entities.Operation.TaskOperation.OperationClasses;
using JalvaNex.Libraries.Utilities.CustomAttributes;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.OperationsModels
{
    [CamelCaseNamingStrategy]
    public class MobileOperationFinalizeServiceModel : ServiceMobileOperationModel, IPointModel
    {
        public string ParentServiceNumber { get; set; }

        public string SignerName { get; set; }

        public string ServiceType { get; set; }

        public string VatNumber { get; set; }

        public string SignType { get; set; }

        /// <summary>
        /// Amount, Reembursement and ShippingCost are decimal, so a value such as 12.30 keeps its
        /// exact cents with no binary floating-point rounding.
        /// </summary>
        public decimal Amount { get; set; }

        public decimal Reembursement { get; set; }

        public decimal ShippingCost { get; set; }

        public int VolumesProcessed { get; set; }

        public bool ShippingCostPaid { get; set; }

        public string SignerVatNumber { get; set; }

        public int ServiceSatisfaction { get; set; }

        public string SignImage { get; set; }

        public string Notes { get; set; }

        public bool SignerVatNumberValidated { get; set; }

        public int PickType { get; set; }

        public int NumberPictures { get; set; }

        public int SavedImages { get; set; }

        public string ReceiverType { get; set; }

        public string OrderId { get; set; }

        public string PaymentType { get; set; }

        public string DocumentCaptures { get; set; }

        public string EnvelopeNumber { get; set; }

        public string NoOffers { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// PartialDelivery and PickedReturn are nullable, so null means "not set", which is
        /// distinct from false or 0.
        /// </summary>
        public bool? PartialDelivery { get; set; }

        public int? PickedReturn { get; set; }

        public string ReturnNumber { get; set; }

        public string G3code { get; set; }

        public List<string> ImagesFileNames { get; set; }

        public List<string> DocumentsFileNames { get; set; }

        public string PointTypeOperation { get; set; }

        public string PointCodeOperation { get; set; }

        public string PointNameOperation { get; set; }

        /// <summary>
        /// JsonIgnore keeps these bytes out of Newtonsoft output.
        /// </summary>
        [JsonIgnore]
        public byte[] Volumes { get; set; }

        public string LockerProvider { get; set; }

        /// <summary>
        /// Typed as object, so Newtonsoft writes whatever runtime shape is assigned.
        /// </summary>
        public object LockerDetails { get; set; }
    }
}
