/*
 * Host view model without a contextual menu that passes the back action to the hosted view model's
 * BackCommand. It does nothing when no view model is hosted.
 */
using JalvaNex.Libraries.Core.Services.ApplicationContext.Model;
using JalvaNex.Libraries.Core.ViewModels.ContextualMenu;

namespace PelviDor.Mobile.Application.Droid.ViewModels
{
  public class SimpleHostViewModel : ContextualMenuHostViewModel
  {
    public override ContextualMenuInitializationModeEnum ContextualMenuInitializationMode => ContextualMenuInitializationModeEnum.None;

    protected override void OnBack()
    {
      HostedViewModel?.BackCommand.Execute(null);
    }
  }
}
