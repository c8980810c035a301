// Replacement for MvvmCross written for this project: the base of the presentation attributes
// that the platform half defines (activity, fragment, dialog...).
using System;
using MvvmCross.ViewModels;

namespace MvvmCross.Presenters.Attributes
{
    public interface IMvxPresentationAttribute
    {
        Type ViewModelType { get; set; }

        Type ViewType { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public abstract class MvxBasePresentationAttribute : Attribute, IMvxPresentationAttribute
    {
        /// <summary>
        /// The view model this attribute is for (when a view serves several).
        /// </summary>
        public Type ViewModelType { get; set; }

        /// <summary>
        /// The view type, set by the presenter.
        /// </summary>
        public Type ViewType { get; set; }
    }

    /// <summary>
    /// A view that picks its presentation attribute per request.
    /// </summary>
    public interface IMvxOverridePresentationAttribute
    {
        MvxBasePresentationAttribute PresentationAttribute(MvxViewModelRequest request);
    }
}
