/*
 * Carries only an initialize mode, which defaults to the enum's zero value.
 */
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ServicesConfirmationParameters
    {
        public InitializeModeEnum Mode { get; set; }
    }
}
