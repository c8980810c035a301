/*
 * Keeps a per-service record of local edits (state, issue details, volumes, delivered count,
 * messenger, franchise, completion tries), cached in a dictionary keyed by service number and
 * mirrored to the LocalChanges store. LoadAsync must run first, because every other member reads
 * the dictionary it builds. Each Change method looks up or creates the record via GetChange, sets
 * fields and a timestamp, updates the matching ServiceEntity's UpToDate properties, and writes the
 * record back. MorphChanges and MorphVolumes then overlay stored changes onto service entities,
 * merging volume lists stored as JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using PelviDor.Mobile.Business.Entities.Operation;
using PelviDor.Mobile.Business.Entities.Sync.Anomalies;
using PelviDor.Mobile.Libraries.Interfaces.Common;
using PelviDor.Mobile.Libraries.Utilities;
using PelviDor.Mobile.Resources.Local;
using JalvaNex.Libraries.Utilities.Extensions;
using Newtonsoft.Json;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public class AllServiceLocalChanges : IAllServiceLocalChanges, IAsyncLoadable
    {
        /// <summary>
        /// Maps string codes to ServiceStateTypeEnum values; AddServiceIssueAsync indexes it by
        /// States.Result, so an unmapped code throws KeyNotFoundException there.
        /// </summary>
        private readonly Dictionary<string, Enum> _options;

        /// <summary>
        /// Stays null until LoadAsync runs; each key equals its record's ServiceNumber.
        /// </summary>
        private Dictionary<string, ServiceLocalChange> _localChanges;
        private readonly Store _dataAccess;

        public AllServiceLocalChanges(Store dataAccess)
        {
            this._options = EnumExtensions.GetAttributeCodeKeyDictionary(default(ServiceStateTypeEnum));
            this._dataAccess = dataAccess ?? throw new ArgumentNullException(nameof(dataAccess));
        }

        public async Task LoadAsync()
        {
            var localChanges = await _dataAccess.LocalChanges.SelectAsync();
            // ToDictionary throws ArgumentException if two stored records share a ServiceNumber.
            _localChanges = localChanges.ToDictionary(s => s.ServiceNumber, v => v);
        }

        public List<ServiceLocalChange> GetChanges()
        {
            return _localChanges.Values.ToList();
        }

        /// <summary>
        /// Applies only the parts of a stored change whose Check/Changed flags report a change, so
        /// unchanged fields keep their server values.
        /// </summary>
        public ServiceEntity MorphChanges(ServiceEntity service)
        {
            if (!string.IsNullOrEmpty(service.FinalState))
            {
                service.FinalState = service.FinalState.Trim();
            }

            // Testing the key before calling GetChange keeps this method from creating a new empty
            // record for services that have no local edits.
            if (_localChanges.ContainsKey(service.Number))
            {
                var localChange = GetChange(service.Number);

                if (localChange.ServiceStateChanged())
                {
                    service.UpToDateState = localChange.NewState;
                }

                if (localChange.CheckDeliveredVolumesChanged())
                {
                    service.UpToDateDeliveredVolumes = localChange.DeliveredVolumes;
                }

                if (localChange.CheckVolumesChanged())
                {
                    service.UpToDateVolumes = MorphVolumes(service, localChange);
                }

                if (localChange.CheckCompletionTriesChanged())
                {
                    service.UpToDateCompletionTries = localChange.CompletionTries;
                }
            }

            return service;
        }

        /// <summary>
        /// On a miss, the new record is added to the cache and inserted in the store before it is
        /// returned. Callers can therefore set fields and call UpdateAsync without first checking
        /// that the record exists.
        /// </summary>
        public ServiceLocalChange GetChange(string serviceNumber)
        {
            ServiceLocalChange localChange;

            if (_localChanges.ContainsKey(serviceNumber))
            {
                localChange = _localChanges[serviceNumber];
            }
            else
            {
                localChange = new ServiceLocalChange()
                {
                    ServiceNumber = serviceNumber
                };
                _localChanges.Add(serviceNumber, localChange);
                _dataAccess.LocalChanges.InsertAsync(localChange);
            }

            return localChange;
        }

        public bool ChangeExists(string serviceNumber)
        {
            return _localChanges.ContainsKey(serviceNumber);
        }

        /// <summary>
        /// Order matters: issue fields, messenger and volumes are set on the record and persisted
        /// before the in-memory service takes the new state. ChangeServiceCompletionTriesAsync then
        /// fetches the same record again and saves it a second time.
        /// </summary>
        public async Task AddServiceIssueAsync(
            string serviceNumber, States currentState, string issueNotes, List<Volume> volumes, string userId, IAllServices allServices,
            bool updateCompletionTries = true)
        {
            var change = GetChange(serviceNumber);
            change.IssueTypeId = currentState.G3Code;
            change.IssueTypeDescription = currentState.Name;
            change.NewState = (ServiceStateTypeEnum)_options[currentState.Result];
            change.IssueNotes = issueNotes;
            change.LastChangeTime = DateTime.Now.GetCurrentDateTime();

            var service = await allServices.GetServiceAsync(serviceNumber);
            // The messenger is replaced by userId only when the service's current messenger ID
            // equals this literal; any other value is kept.
            if (service.UpToDateMessengerID == "00000")
            {
                change.NewMessenger = userId;
                service.UpToDateMessengerID = userId;
            }

            AddVolumesIssue(change, volumes, currentState);
            await _dataAccess.LocalChanges.UpdateAsync(change);

            service.UpToDateState = change.NewState;

            if (updateCompletionTries)
            {
                // Counts one more try from the service's current value, e.g. 2 becomes 3, which is
                // stored on both the record and the service.
                await ChangeServiceCompletionTriesAsync(serviceNumber, service.UpToDateCompletionTries + 1, allServices);
            }
        }

        public Task AddServiceIssueAsync(string serviceNumber, States currentState, string issueNotes, string userId, IAllServices allServices,
            bool updateCompletionTries = true)
        {
            // Passing an empty list makes AddVolumesIssue return without touching the stored
            // volumes.
            return AddServiceIssueAsync(serviceNumber, currentState, issueNotes, new List<Volume>(), userId, allServices, updateCompletionTries);
        }

        /// <summary>
        /// Changes the caller's Volume objects in place, setting their Receptor and State from the
        /// state, before merging them into the record's JSON volume list.
        /// </summary>
        private void AddVolumesIssue(ServiceLocalChange localChange, List<Volume> volumesToChange, States currentState)
        {
            if (volumesToChange.Count == 0)
            {
                return;
            }

            foreach (var volume in volumesToChange)
            {
                volume.Receptor = currentState.G3Code;
                volume.State = currentState.Result;
            }

            // Earlier volume edits are parsed back from JSON so the merge keeps them alongside the
            // new ones.
            var previousVolumes = VolumesParser.Parse(localChange.Volumes);
            var mergedVolumes = previousVolumes.Merge(volumesToChange, true);
            localChange.Volumes = JsonConvert.SerializeObject(mergedVolumes);
        }

        public async Task ChangeServiceStateAsync(ServiceEntity service, ServiceStateTypeEnum newState)
        {
            var change = GetChange(service.Number);
            // Clearing the issue fields keeps a plain state change from carrying over notes or an
            // issue type left by an earlier AddServiceIssueAsync.
            change.IssueNotes = "";
            change.IssueTypeDescription = "";
            change.IssueTypeId = "";

            change.NewState = newState;
            change.LastChangeTime = DateTime.Now.GetCurrentDateTime();

            service.UpToDateState = newState;
            // Unlike the other Change methods, this one also saves the service entity itself
            // through the Services store, not just the local-change record.
            await ((IResourceAccess<ServiceEntity>)_dataAccess.Services).UpdateAsync(service);
            await _dataAccess.LocalChanges.UpdateAsync(change);
        }

        public async Task ChangeVolumesStateAsync(ServiceExecution serviceExecution, ServiceStateTypeEnum newState)
        {
            serviceExecution.ChangeVolumesState(newState);

            var change = GetChange(serviceExecution.ServiceNumber);
            var previousVolumes = VolumesParser.Parse(change.Volumes);
            var mergedVolumes = previousVolumes.Merge(serviceExecution.Volumes, true);
            // Serialization runs on a thread-pool task.
            change.Volumes = await Task.Run(() => JsonConvert.SerializeObject(mergedVolumes));

            await _dataAccess.LocalChanges.UpdateAsync(change);
        }

        /// <summary>
        /// Adds this execution's processed volumes to the service's running delivered count.
        /// </summary>
        public async Task ChangeServiceDeliveredVolumesAsync(ServiceEntity service, ServiceExecution serviceExecution)
        {
            var tmpTotalVolumesProcessed = serviceExecution.VolumesProcessed;
            var volumesToFinalizeDeposit = serviceExecution.GetVolumesToFinalizeDeposit();

            if (volumesToFinalizeDeposit.Count() > 0)
            {
                // When there are volumes waiting to finalize a deposit, their count replaces
                // VolumesProcessed. Example: UpToDateDeliveredVolumes 3, VolumesProcessed 2, four
                // deposit volumes gives 3 + 4 = 7; with no deposit volumes it gives 3 + 2 = 5.
                tmpTotalVolumesProcessed = volumesToFinalizeDeposit.Count();
            }

            var totalVolumesProcessed = service.UpToDateDeliveredVolumes + tmpTotalVolumesProcessed;

            var volumes = serviceExecution.Volumes;

            var localChange = GetChange(service.Number);
            localChange.LastChangeTime = DateTime.Now.GetCurrentDateTime();
            localChange.DeliveredVolumes = totalVolumesProcessed;

            if (volumes.Count > 0)
            {
                var mergedVolumes = VolumesParser.Parse(localChange.Volumes).Merge(volumes, true);
                localChange.Volumes = JsonConvert.SerializeObject(mergedVolumes);
            }

            service.UpToDateDeliveredVolumes = totalVolumesProcessed;
            // The volumes are merged into the record before this call, so the service's
            // UpToDateVolumes reflects the volumes just processed.
            service.UpToDateVolumes = MorphVolumes(service, localChange);

            await _dataAccess.LocalChanges.UpdateAsync(localChange);
        }

        public async Task ChangeServiceMessengerAsync(string serviceNumber, string messenger, IAllServices allServices)
        {
            var change = GetChange(serviceNumber);
            change.NewMessenger = messenger;
            change.LastChangeTime = DateTime.Now.GetCurrentDateTime();

            // Only the cached service object from allServices is updated here; the change record
            // is the only thing written to the store.
            var service = await allServices.GetServiceAsync(serviceNumber);
            service.UpToDateMessengerID = messenger;

            await _dataAccess.LocalChanges.UpdateAsync(change);
        }

        public async Task ChangeServiceFranchiseAsync(string serviceNumber, string franchise, string messenger, IAllServices allServices)
        {
            var change = GetChange(serviceNumber);
            change.NewFranchise = franchise;
            change.NewMessenger = messenger;
            change.LastChangeTime = DateTime.Now.GetCurrentDateTime();

            var service = await allServices.GetServiceAsync(serviceNumber);
            service.UpToDateFranchiseID = franchise;
            service.UpToDateMessengerID = messenger;

            await _dataAccess.LocalChanges.UpdateAsync(change);
        }

        private async Task ChangeServiceCompletionTriesAsync(string serviceNumber, int completionTries,
            IAllServices allServices)
        {
            var change = GetChange(serviceNumber);
            change.CompletionTries = completionTries;
            change.LastChangeTime = DateTime.Now.GetCurrentDateTime();

            var service = await allServices.GetServiceAsync(serviceNumber);
            service.UpToDateCompletionTries = completionTries;

            await _dataAccess.LocalChanges.UpdateAsync(change);
        }

        /// <summary>
        /// Drops the record from both the store and the cache; unknown numbers are ignored.
        /// </summary>
        public void RemoveService(string serviceNumber)
        {
            if (_localChanges.ContainsKey(serviceNumber))
            {
                var change = _localChanges[serviceNumber];
                _dataAccess.LocalChanges.DeleteAsync(change);
                _localChanges.Remove(serviceNumber);
            }
        }

        public void RemoveListOfServices(List<string> serviceNumbers)
        {
            // The join collects the records to delete from the store. A number listed twice in
            // serviceNumbers produces that record twice in deletionList.
            var deletionList = _localChanges.Values.Join(serviceNumbers, change => change.ServiceNumber, number => number,
                (change, number) => change).ToList();

            // Copying the pairs with ToList before removing keys means the dictionary is not
            // changed while it is being enumerated.
            _localChanges.ToList().Where(pair => serviceNumbers.Contains(pair.Value.ServiceNumber)).ToList()
                .ForEach(pair => _localChanges.Remove(pair.Key));

            _dataAccess.LocalChanges.DeleteAsync(deletionList);
        }

        public void RemoveAllServices()
        {
            _localChanges.Clear();
            // The parameterless DeleteAsync overload is called after the cache is emptied.
            _dataAccess.LocalChanges.DeleteAsync();
        }

        /// <summary>
        /// With no stored volume edits the service's own JSON is returned unchanged; otherwise the
        /// edited volumes are merged over the service's volumes and serialized again.
        /// </summary>
        private string MorphVolumes(ServiceEntity service, ServiceLocalChange localChange)
        {
            if (string.IsNullOrEmpty(localChange.Volumes))
            {
                return service.Volumes;
            }

            var changedVolumes = VolumesParser.Parse(localChange.Volumes);
            var localVolumes = VolumesParser.Parse(service.Volumes);
            var mergedVolumes = localVolumes.Merge(changedVolumes);

            return JsonConvert.SerializeObject(mergedVolumes);
        }

        public bool VolumeExists(string serviceNumber, int volumeNumber)
        {
            // Checking first means a lookup for an unknown service returns false instead of
            // creating a record through GetChange.
            if (!this.ChangeExists(serviceNumber))
            {
                return false;
            }

            var change = this.GetChange(serviceNumber);
            var volumes = VolumesParser.Parse(change.Volumes);

            return volumes.Any(v => v.Number == volumeNumber);
        }
    }
}
