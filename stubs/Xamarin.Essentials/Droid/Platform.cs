// Stand-in for Xamarin.Essentials written for this project: Platform.Init takes the activity
// the app starts with. Its files folder becomes FileSystem.AppDataDirectory, as on a phone.
using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        public static void Init(Activity activity, Bundle bundle)
        {
            FileSystem.AppDataDirectory = activity.FilesDir.AbsolutePath;
        }
    }
}
