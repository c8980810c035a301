/*
 * Default strategy for the volumes-received screen, working on the shared CurrentExecution
 * singleton. A scan maps the barcode to a service execution. It is refused when the volume-limit
 * check fails or the volume already exists, and added otherwise; each outcome plays a sound and
 * publishes a notification. Deleting, listing and counting use the same ServicesExecution
 * collection. SaveExecutionAsync serializes that collection, so changes reach storage only when
 * the caller saves.
 */
using PelviDor.Mobile.Application.Core.Models.VolumesReceived;
using PelviDor.Mobile.Business.Logic.Operation;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution
{
    public class VolumesReceivedCurrentExecution : VolumesReceivedExecutionBase
    {
        public VolumesReceivedCurrentExecution(Models.ViewModelParameters.VolumesReceivedParameters navParameters)
            : base(navParameters) { }

        public override async Task<(bool Success, string ServiceNumber, int VolumeNumber)> AddVolumeAsync(string barcode)
        {
            //Get the volume
            var execution = CurrentExecution.Instance;

            string serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);

            // The service number is matched exactly and case-sensitively. A barcode whose service
            // is absent goes to the invalid-code branch.
            var serviceExecution = execution.Execution.ServicesExecution.Values.FirstOrDefault(s => s.ServiceNumber == serviceNumber);

            if (serviceExecution != null)
            {
                //if is not anomaly (added and serialize each volume), we must not cross the limit of volumes read
                if (await serviceExecution.IsAddVolumeNotAllowed(NavParameters.IsAnomalyContext))
                {
                    // The message key depends on whether the parent is a delivery type.
                    var errorType = serviceExecution.Parent.IsDeliveryType() ? "Message_Info_Delivery_CannotReadMoreThanTotalVolumes"
                                                                             : "Message_Info_Picking_CannotReadMoreThanTotalVolumes";
                    // This error is published instantly, while the other outcomes use delayed
                    // publishing.
                    await NotificationManager.PublishErrorNotificationAsync(TextSource.GetText(errorType), NotificationModeEnum.Instant, "DEFAULT");
                    Device.PlaySound(SoundTypeEnum.Reject);
                }
                else
                {
                    // int.Parse throws if the volume part of the barcode is not numeric.
                    int volumeNumber = int.Parse(ServiceBarcodeLogic.Instance.GetVolumes(barcode));

                    // A volume number the service already holds is reported as repeated and
                    // nothing is added.
                    if (!serviceExecution.VolumeExists(volumeNumber))
                    {
                        //Add the volume
                        serviceExecution.AddVolumeAndUpdateProcessedCount(volumeNumber, barcode, LoggedUser);

                        Device.PlaySound(SoundTypeEnum.Correct);
                        await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")), "DEFAULT", true);

                        return (true, serviceNumber, volumeNumber);
                    }

                    Device.PlaySound(SoundTypeEnum.Warning);
                    await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Page_title_VolumesRepeated"), barcode)), "DEFAULT", true);
                }
            }
            else
            {
                Device.PlaySound(SoundTypeEnum.Reject);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcode)), "DEFAULT", true);
            }

            // Every failure path ends here with an empty service number and -1.
            return (false, "", -1);
        }

        public override Task DeleteVolumesAsync(System.Collections.Generic.IEnumerable<VolumeReceived> selectedVolumes)
        {
            var executions = CurrentExecution.Instance.Execution.ServicesExecution;

            foreach (var item in selectedVolumes)
            {
                // Each selected volume is removed by service number and volume number. Nothing is
                // written until SaveExecutionAsync runs.
                executions.RemoveVolume(item.ServiceNumber, item.Number);
            }
            return Task.FromResult(true);
        }

        public override string GetGroupVolumeInfo(string serviceNumber)
        {
            // The indexer needs serviceNumber to be an existing key. A null Volumes counts as 0
            // read.
            var execution = CurrentExecution.Instance.Execution.ServicesExecution[serviceNumber];
            return GetGroupVolumeInfo(execution.Volumes?.Count() ?? 0, execution.VolumesTotal, execution.Parent.IsNonDocumented());

        }

        public override string GetHint()
        {
            return TextSource.GetText("Label_Message_VolumesReceivedHint");
        }

        public override string GetPageTitle()
        {
            // Delivery screens get one title; every other type gets the picking title.
            if (this.NavParameters.IsDeliveryType)
                return TextSource.GetText("Label_Page_title_VolumesReceived");
            return TextSource.GetText("Label_Page_title_VolumesReceived_Picking");

        }

        public override System.Collections.Generic.IEnumerable<VolumeReceived> GetVolumesReceived(string serviceNumber)
        {
            // This lookup ignores case, unlike the exact match in AddVolumeAsync.
            var execution = CurrentExecution.Instance.Execution.ServicesExecution.FirstOrDefault(se => se.Value.ServiceNumber.Equals(serviceNumber, System.StringComparison.OrdinalIgnoreCase));
            // Each volume keeps its stored reference, whereas the self-assign variant passes an
            // empty one.
            var volumes = execution.Value.Volumes.Select(v => GetVolume(execution.Value.ServiceNumber, v.Number, v.Reference)).ToList();

            return volumes;
        }

        public override Task SaveExecutionAsync()
        {
            // Persists the in-memory execution, including the adds and deletes made since the last
            // save.
            return CurrentExecution.Instance.SerializeAsync();
        }

        public override bool ValidateBarcode(string barcode)
        {
            // An empty barcode fails without calling ServiceBarcodeLogic.
            if (barcode.IsNullOrEmpty())
                return false;
            else
                return ServiceBarcodeLogic.Instance.ValidateVolumesBarcode(barcode);
        }
    }
}
