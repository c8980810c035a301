// Stand-in for Xamarin.Essentials written for this project: the exception callers catch when a
// feature has no implementation on the platform.
using System;

namespace Xamarin.Essentials
{
    public class NotImplementedInReferenceAssemblyException : NotImplementedException
    {
        public NotImplementedInReferenceAssemblyException()
            : base("This functionality is not implemented in the portable version of this assembly.")
        {
        }
    }
}
