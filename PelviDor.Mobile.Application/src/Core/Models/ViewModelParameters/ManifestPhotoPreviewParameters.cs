/*
 * Holds one photo path string, which is null until the caller assigns it.
 */
namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class ManifestPhotoPreviewParameters
    {
        public string PhotoPath { get; set; }
    }
}
