// Stand-in for Plugin.CurrentActivity written for this project. The parts import the namespace
// (using Plugin.CurrentActivity) but call none of its members; they find the current activity
// through MvvmCross's IMvxAndroidCurrentTopActivity. This class only gives the namespace its
// entry point.
namespace Plugin.CurrentActivity
{
    public static class CrossCurrentActivity
    {
    }
}
