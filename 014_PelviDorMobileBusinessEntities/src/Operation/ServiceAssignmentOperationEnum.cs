namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are fixed integers from 0 to 2.
    /// </summary>
    public enum ServiceAssignmentOperationEnum
    {
        Add = 0,
        Refuse = 1,
        Delete = 2,
    }
}
