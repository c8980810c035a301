using MvvmCross.Localization;

namespace JalvaNex.Libraries.Core.Services.LanguageBinder
{
    /// <summary>
    /// Gives the texts of the application's text resources by their key.
    /// </summary>
    public interface ITextLanguageBinder : IMvxLanguageBinder
    {
    }
}
