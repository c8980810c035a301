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
        Capture3IsOptional
    }
}
