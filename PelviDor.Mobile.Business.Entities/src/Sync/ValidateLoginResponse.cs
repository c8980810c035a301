using System;

namespace PelviDor.Mobile.Business.Entities.Sync
{
    /// <summary>
    /// Whether the credentials are valid and the terminal may be used.
    /// </summary>
    public class ValidateLoginResponse
    {
        public bool ValidCredentials { get; set; }
        public TerminalValidationEnum TerminalValidation { get; set; }
    }
}
