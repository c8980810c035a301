/*
 * Volume scanning for self-assigned anomalies, which records scans in the shared
 * ServiceAssignmentList and PresentationContainer.Assignment state rather than in
 * CurrentExecution. ServiceBarcodeLogic splits each barcode into a service number and a volume
 * number. The barcode is then stored in the matching assignment's Barcodes, and the presentation's
 * VolumesRead and totals are updated. Deleting and listing re-parse the stored barcodes to recover
 * volume numbers, so Barcodes is the record of which volumes were read. Saving does nothing
 * because the shared objects already hold the state.
 */
using PelviDor.Mobile.Application.Core.Models.VolumesReceived;
using PelviDor.Mobile.Application.Core.Models.ViewModelParameters;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Logic.Operation;
using PelviDor.Mobile.Presentation.Logic.Common;
using JalvaNex.Libraries.Utilities.Extensions;
using JalvaNex.Plugins.Device.Core;
using JalvaNex.Plugins.Notification.Messages.OneWay;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Presentation.Logic.Views.Assign;

namespace PelviDor.Mobile.Application.Core.ViewModels.VolumesReceived.Execution
{
    internal class VolumesReceivedAnomalySelfAssignExecution : VolumesReceivedAnomalyExecution
    {
        public VolumesReceivedAnomalySelfAssignExecution(VolumesReceivedParameters navParameters)
            : base(navParameters) { }

        public override async Task<(bool Success, string ServiceNumber, int VolumeNumber)> AddVolumeAsync(string barcode)
        {
            // Get the volume
            string serviceNumber = ServiceBarcodeLogic.Instance.GetServiceNumber(barcode);
            // Get assignment
            ServiceAssignment assignment =
                ServiceAssignmentList.Instance.Assignments?.Values.SafeFirstOrDefault(s => s.ServiceNumber == serviceNumber);

            // An unknown service is rejected, but the parsed service number is still returned,
            // whereas the base class returns an empty string on failure.
            if (assignment == null)
            {
                Device.PlaySound(SoundTypeEnum.Reject);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Message_InvalidCode"), barcode)), "DEFAULT", true);
                return (false, serviceNumber, -1);
            }

            // int.Parse throws if the volume part of the barcode is not numeric.
            int volumeNumber = int.Parse(ServiceBarcodeLogic.Instance.GetVolumes(barcode));

            // The volume counts as already read only when the barcode exactly matches a stored
            // barcode, ignoring case.
            bool isBarcodeCorrect = assignment.Barcodes.SafeAny(b => b.Equals(barcode, StringComparison.OrdinalIgnoreCase));

            if (!isBarcodeCorrect) 
            { 
                // VolumesRead grows by whatever GetVolumesToAdd returns for the current assignment
                // type, not by a fixed 1. The indexer needs serviceNumber to be a key of
                // Assignments.
                PresentationContainer.Assignment.Assignments[serviceNumber].VolumesRead +=
                    ServiceAssignmentList.Instance.GetVolumesToAdd(
                        serviceNumber,
                        barcode,
                        PresentationContainer.Assignment.CurrentAssignmentType.AssignmentTypeManager.AssignmentType);
                // Storing the barcode here makes a second scan of the same barcode take the
                // repeated-volume branch below.
                ServiceAssignmentList.Instance.Add(assignment, barcode);

                // Totals are recomputed after both counts have changed, so they include this scan.
                PresentationContainer.Assignment.SetTotalsInfo(false);

                Device.PlaySound(SoundTypeEnum.Correct);
                await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, TextSource.GetText("Common_Notification_BarcodeCorrect")), "DEFAULT", true);

                return (true, serviceNumber, volumeNumber);
            }

            // A repeated scan warns and returns failure without changing any count.
            Device.PlaySound(SoundTypeEnum.Warning);
            await NotificationManager.DelayedPublishAsync(new NotificationGenericMessage(this, string.Format(TextSource.GetText("Label_Page_title_VolumesRepeated"), barcode)), "DEFAULT", true);
            return (false, serviceNumber, -1);
        }

        public override Task DeleteVolumesAsync(IEnumerable<VolumeReceived> selectedVolumes)
        {
            foreach (VolumeReceived vol in selectedVolumes)
            {
                // Get the assignment
                ServiceAssignment assignment =
                ServiceAssignmentList.Instance.Assignments?.Values.SafeFirstOrDefault(a => a.ServiceNumber == vol.ServiceNumber);

                // Volumes whose service has no assignment are skipped without any message.
                if (assignment != null)
                {
                    //Delete the volume
                    //Delete the barcode
                    List<string> barcodesToRemove = new List<string>();
                    // Matching barcodes are collected first and removed after the loop, so
                    // Barcodes is not changed while it is being enumerated.
                    foreach (string barcode in assignment.Barcodes)
                    {
                        string volumeFromBarcode = ServiceBarcodeLogic.Instance.GetVolumes(barcode);

                        // Barcodes with an empty volume part are kept. Example: a vol.Number of 3
                        // marks every stored barcode whose volume part converts to 3.
                        if (!volumeFromBarcode.IsNullOrEmpty() && vol.Number == Convert.ToInt32(volumeFromBarcode))
                            barcodesToRemove.Add(barcode);
                    }
                    assignment.Barcodes.SafeRemoveAll(b => barcodesToRemove.Contains(b));
                    // AssignedVolumes and VolumesRead each drop by one per removed barcode.
                    assignment.AssignedVolumes -= barcodesToRemove.Count;

                    IAssignmentPresentation assignmentPresentationSet =
                        PresentationContainer.Assignment.Assignments?.Values.SafeFirstOrDefault(a => a.ServiceNumber == assignment.ServiceNumber);
                    if (assignmentPresentationSet != null)
                        assignmentPresentationSet.VolumesRead -= barcodesToRemove.Count;

                    //Update totals
                    PresentationContainer.Assignment.SetTotalsInfo(false);
                }
            }
            return Task.FromResult(true);
        }

        public override string GetGroupVolumeInfo(string serviceNumber)
        {
            ServiceAssignment assignment =
                ServiceAssignmentList.Instance.Assignments?.Values.SafeFirstOrDefault(a => a.ServiceNumber == serviceNumber);
            // A TotalVolumes of -1 sets the third argument to true.
            return GetGroupVolumeInfo(assignment.AssignedVolumes, assignment.TotalVolumes, assignment.TotalVolumes == -1);
        }

        public override IEnumerable<VolumeReceived> GetVolumesReceived(string serviceNumber)
        {
            // Unlike AddVolumeAsync, this lookup ignores case.
            ServiceAssignment assignment = ServiceAssignmentList.Instance.Assignments?.Values.SafeFirstOrDefault(a => a.ServiceNumber.Equals(serviceNumber, StringComparison.OrdinalIgnoreCase));
            List<VolumeReceived> volumes = new List<VolumeReceived>();

            // Yields one entry per stored barcode with a non-empty volume part, in Barcodes order,
            // each with an empty reference.
            foreach (string barcode in assignment.Barcodes)
            {
                string volumeFromBarcode = ServiceBarcodeLogic.Instance.GetVolumes(barcode);
                if (!volumeFromBarcode.IsNullOrEmpty())
                {
                    VolumeReceived volume = GetVolume(
                        serviceNumber,
                        Convert.ToInt32(volumeFromBarcode), "");
                    volumes.Add(volume);
                }
            }

            return volumes;
        }

        public override Task SaveExecutionAsync()
        {
            // Nothing is persisted; an already completed task is returned.
            return Task.FromResult(true);
        }
    }
}
