// Replacement for MvvmCross written for this project: finding the view model type of a view
// type (by its ViewModel property, else by name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Views;

namespace MvvmCross.ViewModels
{
    public interface IMvxViewModelTypeFinder
    {
        Type FindTypeOrNull(Type candidateType);
    }

    public interface IMvxNameMapping
    {
        string Map(string inputName);
    }

    /// <summary>
    /// "LoginView", "LoginActivity" or "LoginFragment" → "LoginViewModel": the first postfix that
    /// ends the name is cut, then "ViewModel" is added.
    /// </summary>
    public class MvxPostfixAwareViewToViewModelNameMapping : IMvxNameMapping
    {
        private readonly string[] _postfixes;

        public MvxPostfixAwareViewToViewModelNameMapping(params string[] postfixes)
        {
            _postfixes = postfixes ?? new string[0];
        }

        public virtual string Map(string inputName)
        {
            foreach (var postfix in _postfixes)
            {
                if (inputName.Length > postfix.Length && inputName.EndsWith(postfix, StringComparison.Ordinal))
                {
                    return inputName.Substring(0, inputName.Length - postfix.Length) + "ViewModel";
                }
            }

            return inputName + "ViewModel";
        }
    }

    public interface IMvxViewModelByNameLookup
    {
        bool TryLookupByName(string name, out Type viewModelType);

        bool TryLookupByFullName(string name, out Type viewModelType);
    }

    public interface IMvxViewModelByNameRegistry
    {
        void Add(Type viewModelType);

        void Add<TViewModel>() where TViewModel : IMvxViewModel;

        void AddAll(Assembly assembly);
    }

    /// <summary>
    /// The view model types of the app's assemblies, by short and by full name.
    /// </summary>
    public class MvxViewModelByNameLookup : IMvxViewModelByNameLookup, IMvxViewModelByNameRegistry
    {
        private readonly Dictionary<string, Type> _availableViewModelsByName = new Dictionary<string, Type>();
        private readonly Dictionary<string, Type> _availableViewModelsByFullName = new Dictionary<string, Type>();

        public bool TryLookupByName(string name, out Type viewModelType)
        {
            return _availableViewModelsByName.TryGetValue(name, out viewModelType);
        }

        public bool TryLookupByFullName(string name, out Type viewModelType)
        {
            return _availableViewModelsByFullName.TryGetValue(name, out viewModelType);
        }

        public void Add(Type viewModelType)
        {
            _availableViewModelsByName[viewModelType.Name] = viewModelType;
            _availableViewModelsByFullName[viewModelType.FullName] = viewModelType;
        }

        public void Add<TViewModel>() where TViewModel : IMvxViewModel
        {
            Add(typeof(TViewModel));
        }

        public void AddAll(Assembly assembly)
        {
            foreach (var type in SafeGetTypes(assembly)
                         .Where(t => !t.IsAbstract && !t.IsInterface && !t.IsGenericTypeDefinition && typeof(IMvxViewModel).IsAssignableFrom(t)))
            {
                Add(type);
            }
        }

        private static IEnumerable<Type> SafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }
    }

    public class MvxViewModelViewTypeFinder : IMvxViewModelTypeFinder
    {
        private readonly IMvxViewModelByNameLookup _viewModelByNameLookup;
        private readonly IMvxNameMapping _viewToViewModelNameMapping;

        public MvxViewModelViewTypeFinder(IMvxViewModelByNameLookup viewModelByNameLookup, IMvxNameMapping viewToViewModelNameMapping)
        {
            _viewModelByNameLookup = viewModelByNameLookup;
            _viewToViewModelNameMapping = viewToViewModelNameMapping;
        }

        /// <summary>
        /// Null when the type is no view, or no view model is associated with it.
        /// </summary>
        public virtual Type FindTypeOrNull(Type candidateType)
        {
            // Unlike MvvmCross, whose finder also skips views marked unconventional and first
            // takes the view model named by an MvxViewFor attribute on the view, this stub reads
            // no attributes: it goes straight to the ViewModel property and then to the name.
            if (!CheckCandidateTypeIsAView(candidateType))
            {
                return null;
            }

            var typeByAssociation = LookupAssociatedConcreteViewModelType(candidateType);
            if (typeByAssociation != null)
            {
                return typeByAssociation;
            }

            return LookupNamedViewModelType(candidateType);
        }

        /// <summary>
        /// The type of the view's ViewModel property, when it is a concrete view model type.
        /// </summary>
        protected virtual Type LookupAssociatedConcreteViewModelType(Type candidateType)
        {
            var viewModelProperty = candidateType.GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.Name == "ViewModel" && !p.PropertyType.IsInterface && !p.PropertyType.IsAbstract
                            && typeof(IMvxViewModel).IsAssignableFrom(p.PropertyType))
                .OrderByDescending(p => Depth(p.DeclaringType))
                .FirstOrDefault();
            return viewModelProperty?.PropertyType;
        }

        protected virtual Type LookupNamedViewModelType(Type candidateType)
        {
            var viewName = candidateType.Name;
            var tick = viewName.IndexOf('`');
            if (tick > 0)
            {
                viewName = viewName.Substring(0, tick);
            }

            var viewModelName = _viewToViewModelNameMapping.Map(viewName);
            _viewModelByNameLookup.TryLookupByName(viewModelName, out var toReturn);
            return toReturn;
        }

        protected virtual bool CheckCandidateTypeIsAView(Type candidateType)
        {
            if (candidateType == null || candidateType.IsAbstract)
            {
                return false;
            }

            return typeof(IMvxView).IsAssignableFrom(candidateType);
        }

        private static int Depth(Type type)
        {
            var depth = 0;
            while (type != null)
            {
                depth++;
                type = type.BaseType;
            }

            return depth;
        }
    }
}
