namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Implicit values from 0 follow declaration order, so insert new members at the end.
    /// </summary>
    public enum AllowedFieldsEnum
    {
        MymoidAllowed,
        Capture1IsOptional,
        Capture2IsOptional,
        Capture3IsOptional,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ServiceModuleDePagamentoBitField = MymoidAllowed,
        AllowsIncomingPackageCapture = 5,
        AllowsDeliveryCapture = 6,
        AllowsPickingCapture = 7,
        AllowsDeliveryWithOnlyOnePicking = 8,
    }
}
