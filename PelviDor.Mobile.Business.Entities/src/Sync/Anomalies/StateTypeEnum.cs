using JalvaNex.Libraries.Utilities.Attributes;
using PelviDor.Mobile.Business.Entities.UserManagement.Profile;

namespace PelviDor.Mobile.Business.Entities.Sync.Anomalies
{
    /// <summary>
    /// Indica el tipo de estado para seleccionar tabla de origen de la lista de estados a enviar al envio y determinar el tipo
    /// </summary>
    public enum StateTypeEnum
    {
        /// <summary>
        /// The letter from the StringValue attribute and the underlying integer (Anomaly = 0, Event
        /// = 1, Operation = 2) are separate values, and reordering the members changes only the
        /// integers.
        /// </summary>
        [StringValue("A")]
        Anomaly,

        [StringValue("E")]
        Event,

        [StringValue("O")]
        Operation
    }
}
