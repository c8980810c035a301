using JalvaNex.Libraries.Utilities.Attributes;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// The first StringValue text ends with a colon and the second does not.
    /// </summary>
    public enum DniTypeEnum
    {
        [StringValue("DNI/NIF/NIE:")]
        Dni = 0,
        [StringValue("Pasaporte")]
        Passport = 1,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Unknown = 2,
    }
}
