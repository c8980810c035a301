/*
 * Two boolean flags, both false unless the caller sets them.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class LoginParameters
    {
        public bool KeepPreviousPassword { get; set; }

        public bool ShowUnableToResume { get; set; }
    }
}
