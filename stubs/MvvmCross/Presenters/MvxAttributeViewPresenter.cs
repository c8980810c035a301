// Replacement for MvvmCross written for this project: a presenter that shows each view model's
// view by the presentation attribute on the view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Presenters
{
    public interface IMvxAttributeViewPresenter : IMvxViewPresenter
    {
        IMvxViewModelTypeFinder ViewModelTypeFinder { get; set; }

        IMvxViewsContainer ViewsContainer { get; set; }

        IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary { get; }

        void RegisterAttributeTypes();

        MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request);

        MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType);

        MvxBasePresentationAttribute GetOverridePresentationAttribute(MvxViewModelRequest request, Type viewType);
    }

    /// <summary>
    /// The show and close actions of one kind of presentation attribute.
    /// </summary>
    public class MvxPresentationAttributeAction
    {
        public Func<Type, IMvxPresentationAttribute, MvxViewModelRequest, Task<bool>> ShowAction { get; set; }

        public Func<IMvxViewModel, IMvxPresentationAttribute, Task<bool>> CloseAction { get; set; }
    }

    /// <summary>
    /// For a request: finds the view of the view model (views container), its presentation
    /// attribute (an override from the view, else the attribute on the view, else a default the
    /// platform creates) and runs the action registered for that attribute's type.
    /// </summary>
    public abstract class MvxAttributeViewPresenter : MvxViewPresenter, IMvxAttributeViewPresenter
    {
        private IMvxViewModelTypeFinder _viewModelTypeFinder;
        private IMvxViewsContainer _viewsContainer;
        private Dictionary<Type, MvxPresentationAttributeAction> _attributeTypesActionsDictionary;

        public virtual IMvxViewModelTypeFinder ViewModelTypeFinder
        {
            get => _viewModelTypeFinder ?? (_viewModelTypeFinder = Mvx.IoCProvider.Resolve<IMvxViewModelTypeFinder>());
            set => _viewModelTypeFinder = value;
        }

        public virtual IMvxViewsContainer ViewsContainer
        {
            get => _viewsContainer ?? (_viewsContainer = Mvx.IoCProvider.Resolve<IMvxViewsContainer>());
            set => _viewsContainer = value;
        }

        public virtual IDictionary<Type, MvxPresentationAttributeAction> AttributeTypesToActionsDictionary
        {
            get
            {
                if (_attributeTypesActionsDictionary == null)
                {
                    _attributeTypesActionsDictionary = new Dictionary<Type, MvxPresentationAttributeAction>();
                    RegisterAttributeTypes();
                }

                return _attributeTypesActionsDictionary;
            }
        }

        public abstract void RegisterAttributeTypes();

        public abstract MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType);

        /// <summary>
        /// A view that implements <see cref="IMvxOverridePresentationAttribute"/> picks its
        /// attribute per request; it's asked on a bare instance of the view type.
        /// </summary>
        public virtual MvxBasePresentationAttribute GetOverridePresentationAttribute(MvxViewModelRequest request, Type viewType)
        {
            if (viewType == null || !typeof(IMvxOverridePresentationAttribute).IsAssignableFrom(viewType))
            {
                return null;
            }

            var constructor = viewType.GetConstructor(Type.EmptyTypes);
            if (constructor == null)
            {
                return null;
            }

            var view = (IMvxOverridePresentationAttribute)constructor.Invoke(null);
            var attribute = view.PresentationAttribute(request);
            if (attribute != null)
            {
                attribute.ViewType = attribute.ViewType ?? viewType;
                attribute.ViewModelType = attribute.ViewModelType ?? request.ViewModelType;
            }

            return attribute;
        }

        public virtual MvxBasePresentationAttribute GetPresentationAttribute(MvxViewModelRequest request)
        {
            var viewType = ViewsContainer.GetViewType(request.ViewModelType);

            var overrideAttribute = GetOverridePresentationAttribute(request, viewType);
            if (overrideAttribute != null)
            {
                return overrideAttribute;
            }

            var attributes = viewType.GetCustomAttributes(typeof(MvxBasePresentationAttribute), true)
                .OfType<MvxBasePresentationAttribute>()
                .ToList();
            if (attributes.Count > 0)
            {
                // With several attributes, the one made for this view model wins.
                var attribute = attributes.FirstOrDefault(a => a.ViewModelType == request.ViewModelType)
                                ?? attributes.FirstOrDefault(a => a.ViewModelType == null)
                                ?? attributes.First();
                attribute.ViewType = viewType;
                attribute.ViewModelType = attribute.ViewModelType ?? request.ViewModelType;
                return attribute;
            }

            return CreatePresentationAttribute(request.ViewModelType, viewType);
        }

        protected virtual MvxPresentationAttributeAction GetPresentationAttributeAction(MvxViewModelRequest request, out MvxBasePresentationAttribute attribute)
        {
            attribute = GetPresentationAttribute(request);
            attribute.ViewModelType = attribute.ViewModelType ?? request.ViewModelType;

            // Unlike MvvmCross, which looks up only the attribute's exact type and throws
            // KeyNotFoundException otherwise, this stub also tries each base type in turn, so an
            // attribute derived from a registered one gets the actions of its nearest registered
            // base.
            for (var type = attribute.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (AttributeTypesToActionsDictionary.TryGetValue(type, out var action))
                {
                    if (action.ShowAction == null)
                    {
                        throw new NullReferenceException($"ShowAction of the presentation attribute {type.Name} is null");
                    }

                    if (action.CloseAction == null)
                    {
                        throw new NullReferenceException($"CloseAction of the presentation attribute {type.Name} is null");
                    }

                    return action;
                }
            }

            throw new KeyNotFoundException($"The type {attribute.GetType().Name} is not configured in the presenter dictionary");
        }

        public override async Task<bool> ChangePresentation(MvxPresentationHint hint)
        {
            if (await HandlePresentationChange(hint).ConfigureAwait(true))
            {
                return true;
            }

            if (hint is MvxClosePresentationHint closeHint)
            {
                return await Close(closeHint.ViewModelToClose).ConfigureAwait(true);
            }

            return false;
        }

        public override Task<bool> Close(IMvxViewModel viewModel)
        {
            var action = GetPresentationAttributeAction(new MvxViewModelInstanceRequest(viewModel), out var attribute);
            return action.CloseAction.Invoke(viewModel, attribute);
        }

        public override Task<bool> Show(MvxViewModelRequest request)
        {
            var action = GetPresentationAttributeAction(request, out var attribute);
            return action.ShowAction.Invoke(attribute.ViewType, attribute, request);
        }

        /// <summary>
        /// The view model type a view shows (through the type finder), null when none.
        /// </summary>
        protected Type GetAssociatedViewModelType(Type fromViewType)
        {
            return ViewModelTypeFinder.FindTypeOrNull(fromViewType);
        }
    }
}
