/*
 * Lets a hosted fragment ask its activity to update the toolbar animation.
 */
namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public interface IFragmentActivityHost
    {
        void UpdateToolbarAnimationOnFragmentChanged(PelviDorHostedFragmentView hostedFragmentView);
    }
}
