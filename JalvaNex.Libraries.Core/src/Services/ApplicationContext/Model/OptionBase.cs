namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model
{
    /// <summary>
    /// Definition of an option: its identifier, the key of its text in the text resources and its
    /// image.
    /// </summary>
    public class OptionBase
    {
        #region Properties

        /// <summary>
        /// Identifier of the option.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Key of the option's text in the text resources.
        /// </summary>
        public string ResourceKey { get; }

        /// <summary>
        /// Identifier of the option's image.
        /// </summary>
        public string ImageId { get; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OptionBase"/> class.
        /// </summary>
        /// <param name="id">Identifier of the option.</param>
        /// <param name="resourceKey">Key of the option's text.</param>
        /// <param name="imageId">Identifier of the option's image.</param>
        public OptionBase(string id, string resourceKey, string imageId = null)
        {
            Id = id;
            ResourceKey = resourceKey;
            ImageId = imageId;
        }

        #endregion
    }
}
