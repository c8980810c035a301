/*
 * Carries an initialize mode and a photos context. Both default to their enum's zero value when
 * not set.
 */
using PelviDor.Mobile.Presentation.Logic.Common;
using PelviDor.Mobile.Presentation.Logic.Views.Photos;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class PhotoFreeCaptureParameters
    {
        public InitializeModeEnum Mode { get; set; }

        public PhotosContextEnum PhotosContext { get; set; }
    }
}
