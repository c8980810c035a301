// Stand-in for Plugin.Media written for this project: where the camera keeps its picture.
namespace Plugin.Media.Abstractions
{
    public class StoreCameraMediaOptions
    {
        /// <summary>
        /// Folder under the pictures folder; none keeps the picture in the pictures folder.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// File name; none gives IMG_yyyyMMdd_HHmmss.jpg.
        /// </summary>
        public string Name { get; set; }
    }
}
