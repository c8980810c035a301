/*
 * Holds a photo's file path together with its thumbnail path.
 */
namespace PelviDor.Mobile.Business.Entities.Common
{
    public class PhotoInfo
    {
        public string Path { get; set; }
        public string ThumbnailPath { get; set; }
    }
}
