/*
 * Pairs a VibrationTypeEnum value with a description string.
 */
using PelviDor.Mobile.Business.Entities.Common;

namespace PelviDor.Mobile.Business.Entities.Configuration
{
    public class VibrationOption
    {
        public VibrationTypeEnum VibrateType { get; set; }
        public string Description { get; set; }
    }
}
