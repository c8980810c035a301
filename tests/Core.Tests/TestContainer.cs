using MvvmCross.Base;
using MvvmCross.IoC;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Gives each test a fresh IoC container, as the app's setup would.
    /// </summary>
    internal static class TestContainer
    {
        public static void Reset()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
        }
    }
}
