/*
 * Gathers mode, service ids as JSON text, execution mode, pick type, last selected id, barcode
 * read type, an online flag and anomaly options. Unlike most holders here it sets defaults:
 * NavigateFromMain starts true and both anomaly messages start as empty strings, so callers set
 * them only to change them.
 */
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Libraries.Interfaces.Device;
using PelviDor.Mobile.Presentation.Logic.Common;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ServicesDetailParameters
    {
        public InitializeModeEnum Mode { get; set; }

        public string JsonServicesId { get; set; }

        public bool NavigateFromMain { get; set; } = true;

        public ExecutionModeEnum ExecutionMode { get; set; }

        public ServicePickTypeEnum ServicePickType { get; set; }

        public string LastSelectedServiceId { get; set; }

        public BarcodeReadTypeEnum BarcodeReadType { get; set; }

        public bool IsOnline { get; set; }

        public bool AnomalyKeepSelectedServices { get; set; }

        public string AnomalyKeepSelectedServicesEntryMessage { get; set; } = "";

        public string AnomalyKeepSelectedServicesExitMessage { get; set; } = "";
    }
}
