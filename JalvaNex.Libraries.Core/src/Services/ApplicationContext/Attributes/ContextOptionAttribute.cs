using System;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Attributes
{
    /// <summary>
    /// Declares an option that a view model offers in its application context: its identifier,
    /// the key of its text and its image.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ContextOptionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextOptionAttribute"/> class.
        /// </summary>
        /// <param name="id">Identifier of the option.</param>
        /// <param name="resourceKey">Key of the option's text.</param>
        /// <param name="imageId">Identifier of the option's image.</param>
        public ContextOptionAttribute(string id, string resourceKey, string imageId = null)
        {
            Id = id;
            ResourceKey = resourceKey;
            ImageId = imageId;
        }

        /// <summary>
        /// Identifier of the option.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Key of the option's text.
        /// </summary>
        public string ResourceKey { get; }

        /// <summary>
        /// Identifier of the option's image.
        /// </summary>
        public string ImageId { get; }
    }
}
