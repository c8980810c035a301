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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        ServerConnectionError = 8,
        Profile = 9,
        UserNotExists = InvalidUser,
        Invalid = InvalidUser,
        NotFoundError = InvalidUser,
        PasswordError = InvalidPassword,
        Valid = UserValidated,
        Success = UserValidated,
        Error = ServerConnectionError,
        DatabaseError = ErrorValidating,
        RemoteDataAccessError = ErrorValidating,
        Forbidden = InvalidTerminal,
        ForbiddenUpdateDate = InvalidCurrentDate,
        InvalidTerminalDate = InvalidCurrentDate,
        UserBlocked = ExcludedUser,
        UserBlockedError = ExcludedUser,
    }
}
