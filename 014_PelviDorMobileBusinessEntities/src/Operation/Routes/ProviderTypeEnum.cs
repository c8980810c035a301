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

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        None = 83,
        NetworkEmployed = 84,
        NetworkEmployedOutsider = 85,
    }
}
