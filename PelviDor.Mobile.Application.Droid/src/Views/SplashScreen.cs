/*
 * Launcher activity shown at app start: an MvvmCross splash screen with SplashScreeLayout, fixed
 * to portrait. NoHistory keeps it out of the back stack once the app moves on.
 */
using Android.App;
using Android.Content.PM;
using Android.Views;
using MvvmCross.Platforms.Android.Views;

namespace PelviDor.Mobile.Application.Droid.Views
{
    [Activity(
        MainLauncher = true
        , Icon = "@drawable/PelviDor"
        , Theme = "@style/Theme.Splash"
        , NoHistory = true
        , Name = "pelvidor.mobile.application.droid.views.SplashScreen"
        , ScreenOrientation = ScreenOrientation.Portrait)]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public SplashScreen()
           : base(Resource.Layout.SplashScreeLayout)
        {
        }
    }
}
