using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// None is explicitly 0 and the members after it count up implicitly to 1 and 2.
    /// </summary>
    public enum ServiceManagementTypeEnum
    {
        [StringValue("N", "")]
        None = 0,
        [StringValue("O", "Requiere gestión en Origen")]
        Source,
        [StringValue("D", "Requiere gestión en Destino")]
        Target,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Normal = 3,
        NoneSelected = 4,
    }
}
