namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are fixed integers from 0 to 3.
    /// </summary>
    public enum ExecutionModeEnum
    {
        Default = 0, // No hay empty porque ya tengo la propiedad AllowMancipio
        Online = 1,
        Confirmation = 2,
        UndocumentedAllowed = 3
    }
}
