/*
 * Carries a photo path and a photo content stream. Both start null and nothing here requires
 * either one.
 */
using System.IO;

namespace PelviDor.Mobile.Application.Core.Models.ViewModelParameters
{
    public class NotificationPhotoPreviewParameters
    {
        public string PhotoPath { get; set; }

        public Stream PhotoContent { get; set; }
    }
}
