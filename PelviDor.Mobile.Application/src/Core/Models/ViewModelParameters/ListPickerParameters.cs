/*
 * Carries an initialize mode, the available options as one JSON string, a title and a context
 * string, with no parsing or checks here.
 */
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ListPickerParameters
    {
        public InitializeModeEnum Mode { get; set; }

        public string JsonAvailOptions { get; set; }

        public string Title { get; set; }
        
        public string Context { get; set; }
    }
}
