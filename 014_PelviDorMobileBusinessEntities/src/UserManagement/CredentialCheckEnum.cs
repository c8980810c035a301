namespace PelviDor.Mobile.Business.Entities.UserManagement
{
    /// <summary>
    /// Numbered implicitly from 0, so ErrorValidating is the default value and is also what an
    /// unset result reads as. Only UserValidated means the check passed.
    /// </summary>
    public enum CredentialCheckEnum
    {
        ErrorValidating,
        InvalidUser,
        InvalidPassword,
        UserValidated,
        InvalidInput,
        InvalidTerminal,
        InvalidCurrentDate,
        ExcludedUser,

        // Names the other parts use for this enum: a name that only differs in spelling
        // from a member above stands for that member; the rest follow on.
        Success = 8,
        ServerConnectionError = 9,
        UserBlockedError = 10,
        RemoteDataAccessError = 11,
        NotFoundError = 12,
        InvalidTerminalDate = 13,
        UserNotExists = 14,
        PasswordError = 15,
        Valid = 16,
        DatabaseError = 17,
        Error = 18,
        ForbiddenUpdateDate = 19,
        Forbidden = 20,
        Invalid = 21,
        UserBlocked = 22,
        Profile = 23,
    }
}
