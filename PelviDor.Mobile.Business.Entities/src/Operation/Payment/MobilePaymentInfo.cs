using System.Collections.Generic;

namespace PelviDor.Mobile.Business.Entities.Operation.Payment
{
    /// <summary>
    /// Holds the state of one payment taken on delivery, from the offered payment types through to
    /// the order id or error code.
    /// </summary>
    public class MobilePaymentInfo
    {
        /// <summary>
        /// Starts with an empty order id, no selected type and an empty list of types, so none of
        /// these is null on a new instance.
        /// </summary>
        public MobilePaymentInfo()
        {
            OrderID = "";
            State = MobilePaymentStateEnum.NotStarted;
            SelectedPaymentType = MobilePaymentTypeEnum.None;
            AvailablePaymentTypes = new List<MobilePaymentTypeEnum>();
        }

        /// <summary>
        /// Tipo de Servicio.
        /// </summary>
        public ServiceTypeEnum ServiceType { get; set; }

        /// <summary>
        /// Número de Servicios.
        /// </summary>
        public int NumberOfServices { get; set; }

        /// <summary>
        /// Número de bultos
        /// </summary>
        public int NumberOfVolumes { get; set; }

        /// <summary>
        /// Importe total
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Formas de Pago Disponibles.
        /// </summary>
        public List<MobilePaymentTypeEnum> AvailablePaymentTypes { get; set; }

        /// <summary>
        /// Forma de Pago Seleccionada
        /// </summary>
        public MobilePaymentTypeEnum SelectedPaymentType { get; set; }

        /// <summary>
        /// Numero de Teléfono
        /// </summary>
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Estado de la operación
        /// </summary>
        public MobilePaymentStateEnum State { get; set; }

        /// <summary>
        /// Identificador de la orden.
        /// </summary>
        public string OrderID { get; set; }

        /// <summary>
        /// Código de error en caso de Error.
        /// </summary>
        public string ErrorCode { get; set; }
    }
}
