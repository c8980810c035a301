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
        ExcludedUser
    }
}
