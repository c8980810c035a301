namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Starts at 1, so default(TerminalValidationEnum) is 0, which is not a member, and an unset
    /// result matches no case.
    /// </summary>
    public enum TerminalValidationEnum
    {
        Valid = 1,
        Nonexistent = 2,
        VersionObsolete = 3,
        VersionExpiring = 4,
        Expired = 5,        
    }
}
