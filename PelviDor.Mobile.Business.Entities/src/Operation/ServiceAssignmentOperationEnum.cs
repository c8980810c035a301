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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Remove = 3,
        None = 4,
        Update = 5,
        Refused = 6,
        Modify = 7,
        NotDelivered = 8,
        Delivered = 9,
        DeletedRecord = 10,
        Assign = Add,
        Accepted = Add,
        ServiceRefused = 13,
        CreateAssignment = 14,
        New = 15,
        Normal = Add,
        ReopenDelivery = Add,
        Service = Add,
    }
}
