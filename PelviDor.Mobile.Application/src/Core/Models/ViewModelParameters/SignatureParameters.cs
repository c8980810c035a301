/*
 * Wraps one signature navigation object, which stays null until the caller assigns it.
 */
using PelviDor.Mobile.Application.ViewModels.Signatures;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class SignatureParameters
    {
        public SignatureViewModelNavigation SignatureViewNavigation { get; set; }
    }
}
