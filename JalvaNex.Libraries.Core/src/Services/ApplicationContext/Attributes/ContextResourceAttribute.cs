using System;

namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Attributes
{
    /// <summary>
    /// Declares a resource of a view model's application context (for example its title): its
    /// identifier and the key of its text.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class ContextResourceAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContextResourceAttribute"/> class.
        /// </summary>
        /// <param name="id">Identifier of the resource.</param>
        /// <param name="resourceKey">Key of the resource's text.</param>
        public ContextResourceAttribute(string id, string resourceKey)
        {
            Id = id;
            ResourceKey = resourceKey;
        }

        /// <summary>
        /// Identifier of the resource.
        /// </summary>
        public string Id { get; }

        /// <summary>
        /// Key of the resource's text.
        /// </summary>
        public string ResourceKey { get; }
    }
}
