namespace PelviDor.Mobile.Business.Entities.Operation.Routes
{
    /// <summary>
    /// Values are character codes, so the stored value is the letter itself, such as 'R'.
    /// </summary>
    public enum ProviderTypeEnum
    {
        AutonomousRed = 'R',
        ForeignRed = 'A',
        Franchise = 'F',

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        None = 83,
        NetworkEmployed = 84,
        NetworkEmployedOutsider = 85,
    }
}
