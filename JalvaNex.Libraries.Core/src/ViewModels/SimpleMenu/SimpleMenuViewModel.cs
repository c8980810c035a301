using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;

namespace JalvaNex.Libraries.Core.ViewModels.SimpleMenu
{
    /// <summary>
    /// A view model whose view shows a simple menu: the options of its own application context.
    /// </summary>
    public abstract class SimpleMenuViewModel : ContextualMenuViewModel
    {
    }
}
