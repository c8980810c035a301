// Replacement for MvvmCross written for this project: the marker values of bindings (the
// binding engine itself is in the platform half).
namespace MvvmCross.Binding
{
    public static class MvxBindingConstant
    {
        /// <summary>
        /// Returned by a converter to leave the target as it is.
        /// </summary>
        public static readonly object DoNothing = new object();

        /// <summary>
        /// Returned by a converter that has no value for the input (the binding uses its fallback).
        /// </summary>
        public static readonly object UnsetValue = new object();
    }
}
