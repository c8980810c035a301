namespace JalvaNex.Libraries.Core.Services.ApplicationContext.Model.Interfaces
{
    /// <summary>
    /// An option that knows its owner and whether it belongs to the current application context.
    /// </summary>
    public interface ITrackedOption : IOption
    {
        /// <summary>
        /// Identifier of the owner of the option.
        /// </summary>
        string OwnerId { get; }

        /// <summary>
        /// Whether the option belongs to the current application context.
        /// </summary>
        bool BelongsToCurrentContext { get; set; }
    }
}
