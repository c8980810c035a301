using Android.Content;
using MvvmCross.Platforms.Android.Views;

namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    /// <summary>
    /// The app's views container: which view shows which view model. The setup fills it with the
    /// views of the view assemblies, each under the view model ALVIVOViewModelTypeFinder gives it.
    /// </summary>
    public class ALVIVOViewsContainer : MvxAndroidViewsContainer
    {
        public ALVIVOViewsContainer(Context applicationContext)
            : base(applicationContext)
        {
        }
    }
}
