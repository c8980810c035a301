/*
 * Contextual menu view model whose menu is initialized on navigation; the type finder maps the
 * host activity view closed over it to a placeholder view model.
 */
using JalvaNex.Libraries.Core.Services;
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;


namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public class v : ContextualMenuViewModel
    {
        public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode
            => ContextualMenuInitializationModeEnum.OnNavigation;
    }
}
