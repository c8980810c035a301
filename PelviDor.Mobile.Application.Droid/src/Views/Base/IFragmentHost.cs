/*
 * Lets a host supply the view model for a fragment, given its integer id.
 */
using JalvaNex.Libraries.Core.ViewModels;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public interface IFragmentHost
    {
        ViewModel GetFragmentViewModel(int fragmentId);
    }
}
