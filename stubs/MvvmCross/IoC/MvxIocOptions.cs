// Replacement for MvvmCross written for this project: options of the IoC container.
namespace MvvmCross.IoC
{
    public interface IMvxIocOptions
    {
        bool TryToDetectSingletonCircularReferences { get; }

        bool TryToDetectDynamicCircularReferences { get; }
    }

    public class MvxIocOptions : IMvxIocOptions
    {
        public MvxIocOptions()
        {
            TryToDetectSingletonCircularReferences = true;
            TryToDetectDynamicCircularReferences = true;
        }

        public bool TryToDetectSingletonCircularReferences { get; set; }

        public bool TryToDetectDynamicCircularReferences { get; set; }
    }
}
