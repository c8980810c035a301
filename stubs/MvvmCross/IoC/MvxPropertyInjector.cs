// Replacement for MvvmCross written for this project: the property injector type (the app names
// it only to keep it from the linker; the container here injects through constructors).
namespace MvvmCross.IoC
{
    public class MvxPropertyInjector
    {
    }
}
