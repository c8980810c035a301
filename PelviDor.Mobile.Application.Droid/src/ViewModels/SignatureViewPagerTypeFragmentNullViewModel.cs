using MvvmCross.ViewModels;

namespace PelviDor.Mobile.Application.Droid.ViewModels
{
    /// <summary>
    /// Placeholder view model for the signature view pager fragment.
    /// </summary>
    public class SignatureViewPagerTypeFragmentNullViewModel : MvxNullViewModel
    {
    }
}
