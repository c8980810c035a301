using System;
using System.Collections.Generic;
using System.IO;
using PelviDor.Mobile.Business.Entities.Common;
using PelviDor.Mobile.Business.Entities.Operation.Assistants;
using PelviDor.Mobile.Business.Entities.Operation.Payment;
using PelviDor.Mobile.Business.Entities.Operation.PointCorners;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The delivery or picking being worked: the services in it, who signed, the photos and
    /// captures taken and how it is paid. It is kept as JSON while the execution lasts.
    /// </summary>
    public class OperationExecution
    {
        /// <summary>
        /// A new execution has its own SignatureID and empty service, photo and payment holders.
        /// </summary>
        public OperationExecution()
        {
            SignatureID = Guid.NewGuid();
            ServicesExecution = new Dictionary<string, ServiceExecution>();
            Photos = new PhotosList();
            AnomalyPhotos = new PhotosList();
            DocumentPhotos = new List<CapturePhoto>();
            PaymentInfo = new MobilePaymentInfo();
        }

        #region Services

        public string ParentServiceNumber { get; set; }
        public string MessengerID { get; set; }
        public ServiceTypeEnum ServiceType { get; set; }
        public ExecutionModeEnum Mode { get; set; }
        public string LastSelectedServiceID { get; set; }
        public Dictionary<string, ServiceExecution> ServicesExecution { get; set; }
        public bool HasMultipleServices => ServicesExecution != null && ServicesExecution.Count > 1;
        public DateTime Date { get; set; }
        public bool OperationLate { get; set; }
        public string ServiceLateInfo { get; set; }
        public Dictionary<string, string> PickedReturns { get; set; }

        #endregion

        #region Signature

        /// <summary>Unique id of this execution, also used to name its signature image.</summary>
        public Guid SignatureID { get; set; }
        public SignatureCaptureTypeEnum SignatureType { get; set; }

        /// <summary>
        /// Image of the signature or stamp photo; held in memory only, never in the saved JSON.
        /// </summary>
        [JsonIgnore]
        public MemoryStream Signature { get; set; }
        public bool SignatureAddedForIssue { get; set; }
        public string AcknowledgedBy { get; set; }
        public string AcknowledgedByVat { get; set; }
        public string AcknowledgedByRegex { get; set; }
        public int SignatureMaxSize { get; set; }
        public List<string> SignatureAcknowledgedBy { get; set; }
        public string PhotoAcknowledgedBy { get; set; }
        public string MailBoxAcknowledgedBy { get; set; }
        public string CitiboxAcknowledgedBy { get; set; }
        public string NoSignatureAcknowledgedBy { get; set; }
        public DniTypeEnum DniType { get; set; }
        public bool VatValidated { get; set; }
        public string ReceiverType { get; set; }
        public string Email { get; set; }
        public string Notes { get; set; }
        public ServiceSatisfactionEnum Satisfaction { get; set; }
        public bool AllowOffers { get; set; }
        public bool DoNotWantOffers { get; set; }

        #endregion

        #region Captures

        public PhotosList Photos { get; set; }
        public PhotosList AnomalyPhotos { get; set; }
        public IEnumerable<AssistantCapture> DocumentCaptures { get; set; }
        public List<CapturePhoto> DocumentPhotos { get; set; }
        public List<AssistantInstruction> AssistantInstructions { get; set; }

        #endregion

        #region Point corners

        public IEnumerable<ExecutionPointCorner> AvailablePointCorners { get; set; }
        public ExecutionPointCorner DefaultPointCorner { get; set; }
        public ExecutionPointCorner SelectedPointCorner { get; set; }

        #endregion

        #region Issues

        public string GenericIssueCurrentServiceNumber { get; set; }
        public Dictionary<string, ServicePickTypeEnum> GenericIssuePickTypes { get; set; }
        public Dictionary<string, List<int>> GenericIssueVolumes { get; set; }

        #endregion

        #region Payment

        public decimal TotalPayment { get; set; }
        public string ServiceAmountsVat { get; set; }
        public MobilePaymentInfo PaymentInfo { get; set; }

        #endregion

        #region Courier

        public CourierExecution CourierInfo { get; set; }

        /// <summary>
        /// True while the execution deposits services in a courier (SetCourierInfo was called).
        /// </summary>
        public bool IsExecutingCourierDeposit => CourierInfo != null;

        #endregion
    }
}
