/*
 * Declares a settable Photos list and an asynchronous ClearAsync for manifest photos.
 */
using PelviDor.Mobile.Business.Entities.Common;
using System.Threading.Tasks;
using static PelviDor.Mobile.Business.Entities.Operation.Manifest.ManifestDelivery;

namespace PelviDor.Mobile.Business.Logic.Operation
{
    public interface IManifestPhotoService
    {
        PhotosList Photos { get; set; }

        Task ClearAsync();
    }
}
