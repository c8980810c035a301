/*
 * Carries an initialize mode together with a user name and password, both held as strings.
 */
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class FileUploadParameters
    {
        public InitializeModeEnum Mode { get; set; }

        public string User { get; set; }

        public string Password { get; set; }
    }
}
