namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Nombre: Entities.Operation.ServiceBarcode
    /// Descripción: clase de entidad barcode
    /// </summary>
    public class ServiceBarcode
    {
        /// <summary>
        /// Barcode
        /// </summary>
        public string Barcode { get; set; }

        /// <summary>
        /// ServiceNumber
        /// </summary>
        public string ServiceNumber { get; set; }

        /// <summary>
        /// DestinationFranchise
        /// </summary>
        public string DestinationFranchise { get; set; }

        /// <summary>
        /// SourceFranchise
        /// </summary>
        public string SourceFranchise { get; set; }

        /// <summary>
        /// ServiceCounter
        /// </summary>
        public string ServiceCounter { get; set; }

        /// <summary>
        /// Volume
        /// </summary>
        public string Volume { get; set; }

    }
}
