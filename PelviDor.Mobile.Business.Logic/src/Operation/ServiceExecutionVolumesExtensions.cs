/*
 * Extension methods that keep a ServiceExecution's Volumes list in step with its VolumesProcessed
 * and VolumesTotal counters, and that sum or check these across a dictionary of executions keyed
 * by service number. New volumes are built from barcodes that ServiceBarcodeLogic.Instance
 * validates and parses. Each volume's DepositState drives the deposit queries and the state
 * changes. FillInitialVolumes seeds an execution, the Add and Remove methods then change it one
 * volume at a time, and the dictionary helpers read the resulting counters, so any path that edits
 * Volumes without updating VolumesProcessed leaves the sums out of step.
 */
using JalvaNex.Libraries.Utilities.Extensions;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Operation.Volumes;
using PelviDor.Mobile.Libraries.Interfaces.UserManagement;
using PelviDor.Mobile.Libraries.Utilities;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    /// <summary>
    /// This is a temporal class, to not affect too much the actual code structure.
    /// Ideally, future changes in Service Executions.Volumes should be refactored to a 
    /// new class ServiceExecutionVolumeList, that will extend List with some specific
    /// methods.
    /// Until this, we'll work with original SE class, using the extension methods of this
    /// class to act with volumes.
    /// </summary>
    public static class ServiceExecutionVolumesExtensions
    {
        /// <summary>
        /// Returns true only when the non-confirm branch finds that VolumesTotal differs from
        /// service.GetVolumesToDeliver(). The confirm branch always returns false. The confirm
        /// branch runs only with confirmServiceContext set, non-null barcodes and a documented
        /// service.
        /// </summary>
        internal static async Task<bool> FillInitialVolumes(this ServiceExecution serviceExecution, ServiceEntity service,
            ILoggedUser loggedUser, IEnumerable<string> barcodes = null, bool confirmServiceContext = false)
        {
            var amountsChanged = false;

            if (confirmServiceContext && barcodes != null && !service.IsNonDocumented())
            {
                foreach (var barcode in barcodes)
                {
                    if (ServiceBarcodeLogic.Instance.IsVolumeBarcode(barcode))
                    {
                        // Each volume barcode in the input is added, so a barcode scanned twice is
                        // added twice.
                        serviceExecution.AddVolume(barcode, loggedUser.User.UserID);
                    }
                }

                // Processed counts the whole Volumes list, while the total comes from the parent
                // service, so the two can differ.
                serviceExecution.VolumesProcessed = serviceExecution.Volumes.Count();
                serviceExecution.VolumesTotal = serviceExecution.Parent.NumberOfVolumes;
            }
            else
            {
                // Outside confirm context, only the first barcode matters and the total is
                // recalculated from the service.
                var volumesTotal = service.GetVolumesToDeliver();

                // amountsChanged starts false and is only set here, so it records whether the
                // recalculated total moved.
                amountsChanged |= volumesTotal != serviceExecution.VolumesTotal;
                serviceExecution.VolumesTotal = volumesTotal;

                var barcode = barcodes.SafeFirstOrDefault();


                if (ServiceBarcodeLogic.Instance.IsVolumeBarcode(barcode))
                {
                    serviceExecution.AddVolume(barcode, loggedUser.User.UserID);
                    // Example: with a volumesTotal of 3 and a volume barcode, processed becomes 1
                    // when unread volumes are not allowed; otherwise it becomes 3. With no volume
                    // barcode, processed becomes 0 or 3 instead.
                    serviceExecution.VolumesProcessed = await service.ServiceWithUnreadVolumesNotAllowed() ? 1 : volumesTotal;
                }
                else
                {
                    serviceExecution.VolumesProcessed = await service.ServiceWithUnreadVolumesNotAllowed() ? 0 : volumesTotal;
                }
            }

            return amountsChanged;
        }

        /// <summary>
        /// Each delegate is invoked only on the branch that needs it.
        /// </summary>
        public static void SetVolumesFromDetailsSelection(this ServiceExecution serviceExecution, 
            System.Func<List<Volume>> getNonDocumentedVolumes,
            System.Func<List<int>> getPickedVolumesIds)
        {
            // For a non-documented parent, the list is replaced wholesale and the processed count
            // follows it.
            if (serviceExecution.Parent.IsNonDocumented())
            {
                serviceExecution.Volumes = getNonDocumentedVolumes();
                serviceExecution.VolumesProcessed = serviceExecution.Volumes.Count;
                return;
            }

            // For documented parents, only PickedUp management changes anything; any other mode
            // leaves the execution untouched.
            if (serviceExecution.VolumeManagement == VolumesManagementEnum.PickedUp)
            {
                var volumesIds = getPickedVolumesIds();
                // Keeps the parent's volumes whose Number is among the picked ids, so an id with
                // no matching volume is dropped silently.
                serviceExecution.Volumes = serviceExecution.Parent.VolumesList.Where(v => volumesIds.Contains(v.Number)).ToList();
                serviceExecution.VolumesProcessed = serviceExecution.Volumes.Count();
            }
        }


        public static void AddVolume(this ServiceExecution serviceExecution, string barcode, string userId)
        {
            // The volume number is parsed from the barcode. This overload leaves VolumesProcessed
            // unchanged.
            int volumeNumber = System.Convert.ToInt32(ServiceBarcodeLogic.Instance.GetVolumes(barcode));
            serviceExecution.AddVolume(barcode, volumeNumber, userId);
        }

        public static void AddVolume(this ServiceExecution serviceExecution, string barcode, int volumeNumber, string userId)
        {
            // A non-volume barcode is a silent no-op. Callers that recount afterwards therefore
            // see an unchanged list.
            if (!ServiceBarcodeLogic.Instance.IsVolumeBarcode(barcode))
            {
                return;
            }

            // No check for an existing Number is made, so adding the same number again yields a
            // second entry.
            var processedVolume = new Volume
            {
                ServiceNumber = serviceExecution.ServiceNumber,
                Number = volumeNumber,
                Messenger = userId,
                Franchise = ServiceBarcodeLogic.Instance.GetSourceFranchise(barcode)
            };

            serviceExecution.Volumes.Add(processedVolume);
        }

        public static void AddVolumeAndUpdateProcessedCount(this ServiceExecution serviceExecution, int volumeNumber, string barcode, ILoggedUser loggedUser)
        {
            serviceExecution.AddVolume(barcode, volumeNumber, loggedUser.User.UserID);
            // Processed is set to the list count instead of being incremented, so it matches the
            // list even if it had drifted.
            serviceExecution.VolumesProcessed = serviceExecution.Volumes.Count();
        }

        public static async Task<bool> IsAddVolumeNotAllowed(this ServiceExecution serviceExecution, bool isAnomalyContext)
        {
            var partialServiceNotAllowed = await serviceExecution.Parent.PartialServiceNotAllowed();

            // Adding is refused only when all three conditions hold. Example: total 2, processed
            // 2, partial service not allowed, not an anomaly context gives true. An anomaly
            // context always allows adding.
            return serviceExecution.VolumesTotal == serviceExecution.VolumesProcessed
                && partialServiceNotAllowed
                && !isAnomalyContext;
        }

        public static void RemoveVolume(this Dictionary<string, ServiceExecution> servicesExecutions, string serviceNumber, int volumeNumber)
        {
            // Comparing to true treats a null dictionary the same as a missing key: both return
            // without change.
            if (servicesExecutions?.ContainsKey(serviceNumber) != true)
            {
                return;
            }

            servicesExecutions[serviceNumber].RemoveVolume(volumeNumber);
        }

        public static void RemoveVolume(this ServiceExecution serviceExecution, int volumeNumber, bool updateProcessedVolumes = true)
        {
            // Only the first volume with that number is removed.
            var volumeToRemove = serviceExecution?.Volumes?.FirstOrDefault(a => a.Number == volumeNumber);

            if (volumeToRemove != null)
            {
                serviceExecution.Volumes.Remove(volumeToRemove);
                if (updateProcessedVolumes)
                {
                    // The counter is decremented by one rather than recounted from the list.
                    // Passing false leaves it as it was.
                    serviceExecution.VolumesProcessed--;
                }
            }
        }

        public static int GetProcessedVolumesSum(this Dictionary<string, ServiceExecution> servicesExecutions)
        {
            if (servicesExecutions == null)
            {
                return 0;
            }

            // Sums the stored counters, not the lengths of the Volumes lists.
            return servicesExecutions.Sum(s => s.Value.VolumesProcessed);
        }

        public static int GetTotalVolumesSum(this Dictionary<string, ServiceExecution> servicesExecutions)
        {
            if (servicesExecutions == null)
            {
                return 0;
            }

            return servicesExecutions.Sum(s => s.Value.VolumesTotal);
        }

        /// <summary>
        /// Compares the two sums only. Processed values of 3 and 2 against totals of 2 and 3 both
        /// sum to 5, which counts as all processed. A null dictionary gives 0 == 0, which is true.
        /// </summary>
        public static bool AllVolumesAreProcessed(this Dictionary<string, ServiceExecution> servicesExecutions)
            => servicesExecutions.GetProcessedVolumesSum() == servicesExecutions.GetTotalVolumesSum();

        public static bool VolumeExists(this ServiceExecution serviceExecution, int volumeNumber)
            => serviceExecution?.Volumes?.Any(v => v.Number == volumeNumber) ?? false;

        public static List<int> GetVolumeIds(this ServiceExecution serviceExecution)
        {
            if (serviceExecution == null || serviceExecution.Volumes.IsNullOrEmpty())
            {
                return new List<int>();
            }

            return serviceExecution.Volumes.Select(v => v.Number).ToList();
        }

        public static bool HasMinVolumesRead(this Dictionary<string, ServiceExecution> servicesExecutions, int minVolumes)
        {
            if (servicesExecutions == null)
            {
                return false;
            }

            // An execution with null Volumes gives a null count, which fails the comparison. An
            // empty dictionary returns true.
            return servicesExecutions.All(s => s.Value.Volumes?.Count() >= minVolumes);
        }

        public static bool AllVolumesAreRead(this Dictionary<string, ServiceExecution> servicesExecutions, int minVolumes)
        {
            // True if every execution has read at least its own total, or if every execution has
            // read at least minVolumes.
            return servicesExecutions.All(s => s.Value.Volumes?.Count() >= s.Value.VolumesTotal) || servicesExecutions.HasMinVolumesRead(minVolumes);
        }

        public static byte[] GetVolumesForSerialization(this ServiceExecution serviceExecution)
        {
            if (serviceExecution == null || serviceExecution.Volumes == null)
            {
                return null;
            }

            var depositedVolumes = serviceExecution.Volumes
                .Where(v => v.DepositState == VolumeDepositStateEnum.Deposited)
                .ToList();

            // Serialises only the Deposited volumes when there are any. Otherwise it serialises
            // the full list, even if that list is empty.
            return depositedVolumes.Any()
                ? depositedVolumes.GetBytes()
                : serviceExecution.Volumes.GetBytes();
        }
        public static void ChangeVolumesState(this ServiceExecution serviceExecution, ServiceStateTypeEnum newState)
        {
            if (serviceExecution is null || serviceExecution.Volumes is null)
            {
                return;
            }

            // Volumes already past NotDeposited are the ones to restamp. When none are, every
            // volume gets the new state code.
            var alreadyChangedVolumes = serviceExecution.Volumes
                .Where(v => v.DepositState != VolumeDepositStateEnum.NotDeposited)
                ?.ToList() ?? new List<Volume>();

            var volumesToChange = alreadyChangedVolumes.Any()
                ? alreadyChangedVolumes
                : serviceExecution.Volumes;

            foreach (var volume in volumesToChange)
            {
                volume.State = newState.GetCode();
            }
        }

        public static bool AllowCitiboxAffectedVolumes(this ServiceExecution serviceExecution)
        {
            if (serviceExecution == null)
            {
                return false;
            }

            // Allowed only for more than one volume in total; a null execution is refused.
            return serviceExecution.VolumesTotal > 1;
        }

        public static int CountDepositedVolumes(this ServiceExecution serviceExecution)
        {
            if (serviceExecution == null)
            {
                return 0;
            }

            // Counts every state other than NotDeposited, not only Deposited.
            return serviceExecution.Volumes.Count(a => a.DepositState != VolumeDepositStateEnum.NotDeposited);
        }

        public static bool IsDepositingPartialVolumes(this Dictionary<string, ServiceExecution> servicesExecutions)
        {
            // Both deposit checks apply only to a dictionary with at most one execution. With more
            // than one, they return false.
            if (servicesExecutions.Count > 1)
            {
                return false;
            }

            var serviceExecution = servicesExecutions.FirstOrDefault().Value;

            // Example: 3 processed but only 2 volumes out of NotDeposited gives true.
            return serviceExecution.VolumesProcessed != serviceExecution.Volumes.Count(v => v.DepositState != VolumeDepositStateEnum.NotDeposited);
        }

        public static bool VolumesToDepositExist(this Dictionary<string, ServiceExecution> servicesExecutions)
        {
            if (servicesExecutions.Count > 1)
            {
                return false;
            }

            // True if any volume in the single execution is still NotDeposited.
            return servicesExecutions.FirstOrDefault().Value.Volumes.Any(v => v.DepositState == VolumeDepositStateEnum.NotDeposited);
        }

        public static IEnumerable<Volume> GetVolumesToDeposit(this ServiceExecution serviceExecution)
        {
            // Volumes still NotDeposited are pending deposit. A null execution or null list yields
            // an empty sequence rather than null.
            return serviceExecution?.Volumes?.Where(a => a.DepositState == VolumeDepositStateEnum.NotDeposited)
                ?? Enumerable.Empty<Volume>();
        }

        public static IEnumerable<Volume> GetVolumesToFinalizeDeposit(this ServiceExecution serviceExecution)
        {
            // Deposited volumes are those awaiting finalisation, with the same null handling as
            // above.
            return serviceExecution?.Volumes?.Where(a => a.DepositState == VolumeDepositStateEnum.Deposited)
                ?? Enumerable.Empty<Volume>();
        }

        public static void SetVolumeDepositState(this ServiceExecution serviceExecution, int volumeId, VolumeDepositStateEnum depositStateEnum)
        {
            // Only the first volume with that number is changed. An unknown number or a null
            // execution does nothing.
            var volume = serviceExecution?.Volumes?.FirstOrDefault(v => v.Number == volumeId);

            if (volume == null)
            {
                return;
            }

            volume.DepositState = depositStateEnum;
        }

        public static bool VolumeIsNotDepositedAndWasAddedInCourierContext(this ServiceExecution serviceExecution, int volumeId)
        {
            // Requires the volume to exist, to be still NotDeposited and to have
            // IsAddedOutsideCourierContext false. Any null along the way returns false.
            return serviceExecution?.Volumes?.Any(a => a.Number == volumeId && !a.IsAddedOutsideCourierContext && a.DepositState == VolumeDepositStateEnum.NotDeposited) ?? false;
        }
    }
}
