namespace JalvaNex.Plugins.Media.Core.Model
{
    /// <summary>
    /// Passed to the camera as the target folder and file name. Null leaves the choice to the media
    /// plugin.
    /// </summary>
    public abstract class StoreMediaOptions
    {
        /// <summary>
        /// The folder were the photo will be stored to.
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// The name of the photo when saved.
        /// Include the extension to save it in the correct format, for instance, an extension of ".png" will save it as a png.
        /// </summary>
        public string Name { get; set; }
    }
}
