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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        TackerVersionExpired = VersionObsolete,
        NotWorkingTime = 7,
        NotAuthorized = 8,
        NotRegistered = 9,
        DataIncomplete = 10,
        DeviceNotFound = 11,
        VehicleNotAssigned = 12,
        ESNNotValid = 13,
        LoginAsUnregistereDevice = 14,
        VersionToleranceOut = VersionExpiring,
        VersionOut = VersionObsolete,
        Validated = Valid,
        ForceUpdate = VersionObsolete,
        Invalid = 19,
    }
}
