// JalvaNex.Libraries.Droid, written for this project from its callers: the base of the apps' Setup.
using MvvmCross.Platforms.Android.Core;

namespace JalvaNex.Libraries.Droid.Setup
{
    /// <summary>
    /// Base of an app's Android setup: MvvmCross's setup sequence, with the app's own overrides.
    /// </summary>
    public abstract class AndroidSetup : MvxAndroidSetup
    {
    }
}
