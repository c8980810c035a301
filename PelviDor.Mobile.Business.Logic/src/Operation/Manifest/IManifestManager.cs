/*
 * Declares asynchronous creation of a manifest from delivery entries, notes, a date and time, one
 * photo path and a user ID.
 */
using PelviDor.Mobile.Business.Entities.Operation.Manifest;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Business.Logic.Operation.Manifest
{
    public interface IManifestManager
    {
        Task CreateManifestAsync(IEnumerable<ManifestDelivery> manifestDeliveries, string notes, DateTime dateTime, string manifestPhotoPath, string userID);
    }
}
