/*
 * Keeps derived values of a notifying object in step with what they depend on. The constructor
 * takes the owner's attribute map, which is built once per runtime type by reflection and shared
 * through a static cache. It then subscribes to the owner's own change events and to the current
 * values of marked collection properties. Each owner change first re-attaches any collection or
 * source object whose property was replaced, then raises dependent properties, runs dependent
 * methods and, if asked, refreshes command CanExecute states. Changes on a source object come back
 * as dotted names such as "Parent.Title", and a guard set stops a name from being handled while it
 * is already being handled.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using JalvaNex.Libraries.Core.Attributes;
using MvvmCross.Commands;

namespace JalvaNex.Libraries.Core.Models
{
    /// <summary>
    /// Applies <see cref="DependsOnAttribute"/> and <see cref="PropagateCollectionChangeAttribute"/>
    /// to an object that notifies its property changes: when a property changes, the properties
    /// that depend on it are raised again and the methods that depend on it are run; content
    /// changes of marked collections are raised as changes of their property.
    /// </summary>
    internal sealed class PropertyDependencyManager
    {
        #region Nested types

        /// <summary>
        /// A member that depends on a property.
        /// </summary>
        private sealed class Dependent
        {
            /// <summary>
            /// Set for a dependent property, which is raised again by name; Method is set instead
            /// for a dependent method, which is invoked on the owner. BuildMap fills only one of
            /// the two.
            /// </summary>
            public PropertyInfo Property { get; set; }

            public MethodInfo Method { get; set; }

            /// <summary>
            /// Taken from the attribute; if any dependent of a changed name has it, all command
            /// properties are refreshed once, after the dependents have run.
            /// </summary>
            public bool IncludeCommands { get; set; }
        }

        /// <summary>
        /// What is known about a type: its dependents by property name (dotted paths keep their
        /// full text), its marked collection properties and its command properties.
        /// </summary>
        private sealed class TypeMap
        {
            /// <summary>
            /// Keyed by the name in the attribute: "Title" for a property of the owner,
            /// "Parent.Title" for a property of the object held in the owner's Parent property.
            /// </summary>
            public Dictionary<string, List<Dependent>> Dependents { get; } = new Dictionary<string, List<Dependent>>();

            public HashSet<string> CollectionProperties { get; } = new HashSet<string>();

            /// <summary>
            /// ICommand properties without index parameters, one per name; the most derived
            /// declaration is kept because BuildMap visits derived types first.
            /// </summary>
            public List<PropertyInfo> CommandProperties { get; } = new List<PropertyInfo>();

            /// <summary>
            /// The part before the first dot of each dotted key: the owner properties whose values
            /// are followed for changes.
            /// </summary>
            public HashSet<string> SourceProperties { get; } = new HashSet<string>();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Shared by every manager; a type is reflected only on its first use, and later owners of
        /// the same runtime type reuse its map.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, TypeMap> _typeMaps = new ConcurrentDictionary<Type, TypeMap>();

        private readonly INotifyPropertyChanged _owner;
        private readonly Action<string> _raisePropertyChanged;
        private readonly TypeMap _map;
        /// <summary>
        /// The collection each marked property held when last hooked, so its handler can be
        /// detached when the property gets a new value.
        /// </summary>
        private readonly Dictionary<string, INotifyCollectionChanged> _collections = new Dictionary<string, INotifyCollectionChanged>();
        /// <summary>
        /// The source object each name in SourceProperties held when last hooked; the next field
        /// keeps the handler attached to it, per name, so the same delegate can be removed later.
        /// </summary>
        private readonly Dictionary<string, INotifyPropertyChanged> _sources = new Dictionary<string, INotifyPropertyChanged>();
        private readonly Dictionary<string, PropertyChangedEventHandler> _sourceHandlers = new Dictionary<string, PropertyChangedEventHandler>();
        /// <summary>
        /// Names whose dependents are being handled right now; see OnDependencyChanged.
        /// </summary>
        private readonly HashSet<string> _inProgress = new HashSet<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Starts applying the attributes of the owner's type.
        /// </summary>
        /// <param name="owner">Object whose property changes are followed.</param>
        /// <param name="raisePropertyChanged">Raises a property change on the owner.</param>
        public PropertyDependencyManager(INotifyPropertyChanged owner, Action<string> raisePropertyChanged)
        {
            _owner = owner ?? throw new ArgumentNullException(nameof(owner));
            _raisePropertyChanged = raisePropertyChanged ?? throw new ArgumentNullException(nameof(raisePropertyChanged));
            // GetOrAdd calls BuildMap only when the type has no map yet.
            _map = _typeMaps.GetOrAdd(owner.GetType(), BuildMap);

            // An owner with neither dependents nor marked collections needs no subscription;
            // SourceProperties entries only come from dependents, so the first test covers them.
            if (_map.Dependents.Count > 0 || _map.CollectionProperties.Count > 0)
            {
                _owner.PropertyChanged += OnOwnerPropertyChanged;
            }

            // Collections already set at construction are hooked here, but sources are not. Dotted
            // dependents on a value set before this point react only after RefreshSources or a
            // later change of the source property.
            foreach (var name in _map.CollectionProperties)
            {
                HookCollection(name);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Follows again the objects that dotted dependencies start from (for example the parent
        /// of a child view model, once it is set).
        /// </summary>
        public void RefreshSources()
        {
            // Re-hooks each source even when its value is unchanged; HookSource detaches the old
            // handler first, so repeated calls leave one subscription per name.
            foreach (var name in _map.SourceProperties)
            {
                HookSource(name);
            }
        }

        #endregion

        #region Private methods

        private static TypeMap BuildMap(Type type)
        {
            var map = new TypeMap();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

            // Walks from the runtime type up the base chain and stops before object. DeclaredOnly
            // with NonPublic on each level is what finds private members declared in base types,
            // which a lookup on the derived type alone does not return.
            for (var current = type; current != null && current != typeof(object); current = current.BaseType)
            {
                foreach (var property in current.GetProperties(flags | BindingFlags.DeclaredOnly))
                {
                    // The same member can be found on several levels when it is overridden;
                    // AddDependent keeps one entry per name.
                    foreach (DependsOnAttribute attribute in property.GetCustomAttributes(typeof(DependsOnAttribute), true))
                    {
                        AddDependent(map, attribute, new Dependent { Property = property, IncludeCommands = attribute.IncludeCommands });
                    }

                    if (property.IsDefined(typeof(PropagateCollectionChangeAttribute), true))
                    {
                        map.CollectionProperties.Add(property.Name);
                    }

                    // Indexers are skipped because RefreshCommands reads values without index
                    // arguments; the name test keeps the derived override found first.
                    if (typeof(ICommand).IsAssignableFrom(property.PropertyType) && property.GetIndexParameters().Length == 0
                        && map.CommandProperties.All(p => p.Name != property.Name))
                    {
                        map.CommandProperties.Add(property);
                    }
                }

                foreach (var method in current.GetMethods(flags | BindingFlags.DeclaredOnly))
                {
                    // Only parameterless methods can be dependents, since Run invokes them with no
                    // arguments.
                    if (method.GetParameters().Length != 0)
                    {
                        continue;
                    }

                    foreach (DependsOnAttribute attribute in method.GetCustomAttributes(typeof(DependsOnAttribute), true))
                    {
                        AddDependent(map, attribute, new Dependent { Method = method, IncludeCommands = attribute.IncludeCommands });
                    }
                }
            }

            return map;
        }

        private static void AddDependent(TypeMap map, DependsOnAttribute attribute, Dependent dependent)
        {
            // Null or empty names in the attribute are ignored. Every other name gets its own
            // list, so one member may depend on several names.
            foreach (var name in attribute.PropertyNames.Where(n => !string.IsNullOrEmpty(n)))
            {
                if (!map.Dependents.TryGetValue(name, out var list))
                {
                    list = new List<Dependent>();
                    map.Dependents.Add(name, list);
                }

                // A member overridden in a derived type is found once per declaring type; keep one.
                if (!list.Any(d => SameMember(d, dependent)))
                {
                    list.Add(dependent);
                }

                // For "Parent.Title" the dot is at 6, so "Parent" becomes a source property; a
                // name without a dot, or one starting with a dot (dot 0), adds no source.
                var dot = name.IndexOf('.');
                if (dot > 0)
                {
                    map.SourceProperties.Add(name.Substring(0, dot));
                }
            }
        }

        /// <summary>
        /// Two dependents match only by kind and name: a property and a method with the same name
        /// never match, so both are kept.
        /// </summary>
        private static bool SameMember(Dependent a, Dependent b)
        {
            if (a.Property != null && b.Property != null)
            {
                return a.Property.Name == b.Property.Name;
            }

            return a.Method != null && b.Method != null && a.Method.Name == b.Method.Name;
        }

        private void OnOwnerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var name = e.PropertyName;
            // A null or empty name, which by convention means all properties changed, triggers
            // nothing here.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            // A marked collection property that got a new value is re-hooked before its dependents
            // run, so later content changes come from the new collection.
            if (_map.CollectionProperties.Contains(name))
            {
                HookCollection(name);
            }

            // Likewise, a replaced source object is followed from now on and its old one is
            // released.
            if (_map.SourceProperties.Contains(name))
            {
                HookSource(name);
            }

            // Dependents keyed by the plain name run last. This includes collection content
            // changes, which CollectionHandler raises as a property change of the collection's
            // name.
            OnDependencyChanged(name);
        }

        private void OnDependencyChanged(string name)
        {
            // Returns when nothing depends on the name, or when Add fails because the name is
            // already in progress. Example: A depends on B and B depends on A, and B changes, so A
            // is raised. If raising comes back into this handler during the call, A's handling
            // raises B, and the nested call for B stops here instead of looping.
            if (!_map.Dependents.TryGetValue(name, out var dependents) || !_inProgress.Add(name))
            {
                return;
            }

            try
            {
                var refreshCommands = false;
                foreach (var dependent in dependents)
                {
                    // Dependents run in the order BuildMap found them; commands are refreshed once
                    // after all of them if any one asked for it.
                    refreshCommands |= dependent.IncludeCommands;
                    if (dependent.Property != null)
                    {
                        _raisePropertyChanged(dependent.Property.Name);
                    }
                    else
                    {
                        Run(dependent.Method);
                    }
                }

                if (refreshCommands)
                {
                    RefreshCommands();
                }
            }
            finally
            {
                // Runs even when a dependent throws, so the name can be handled again on its next
                // change.
                _inProgress.Remove(name);
            }
        }

        private void Run(MethodInfo method)
        {
            // Called with no arguments, matching the parameterless check in BuildMap. An exception
            // thrown by the method itself comes out wrapped in TargetInvocationException and ends
            // the handling of this change's remaining dependents.
            var result = method.Invoke(_owner, null);
            // A Task result is not awaited: the dependent's asynchronous part goes on by itself
            // and the next dependent starts at once.
            if (result is Task task)
            {
                // Observe a failure of an asynchronous dependent so it is not lost silently.
                task.ContinueWith(t => System.Diagnostics.Debug.WriteLine($"{method.Name} failed: {t.Exception}"), TaskContinuationOptions.OnlyOnFaulted);
            }
        }

        private void RefreshCommands()
        {
            foreach (var property in _map.CommandProperties)
            {
                // A getter that throws is skipped and the remaining commands are still refreshed.
                // Only values that are IMvxCommand get RaiseCanExecuteChanged; null values and
                // other ICommand types are passed over.
                object value;
                try
                {
                    value = property.GetValue(_owner);
                }
                catch (TargetInvocationException)
                {
                    continue;
                }

                (value as IMvxCommand)?.RaiseCanExecuteChanged();
            }
        }

        private void HookCollection(string name)
        {
            // Detaches from the collection hooked before; CollectionHandler returns the very
            // delegate instance that was attached, which removal requires.
            if (_collections.TryGetValue(name, out var previous))
            {
                previous.CollectionChanged -= CollectionHandler(name);
                _collections.Remove(name);
            }

            // A null value, or one that is not INotifyCollectionChanged, leaves nothing hooked for
            // the name until the property changes again.
            if (ReadProperty(name) is INotifyCollectionChanged collection)
            {
                collection.CollectionChanged += CollectionHandler(name);
                _collections[name] = collection;
            }
        }

        private readonly Dictionary<string, NotifyCollectionChangedEventHandler> _collectionHandlers = new Dictionary<string, NotifyCollectionChangedEventHandler>();

        /// <summary>
        /// One delegate per name, made on first need and reused for every attach and detach. It
        /// raises a change of the collection's property, so the owner's own handler then re-hooks
        /// the same collection and runs its dependents.
        /// </summary>
        private NotifyCollectionChangedEventHandler CollectionHandler(string name)
        {
            if (!_collectionHandlers.TryGetValue(name, out var handler))
            {
                handler = (s, e) => _raisePropertyChanged(name);
                _collectionHandlers.Add(name, handler);
            }

            return handler;
        }

        private void HookSource(string name)
        {
            if (_sources.TryGetValue(name, out var previous))
            {
                // The handler stored for a name is the one attached to the source kept under that
                // name, so indexing here finds it.
                previous.PropertyChanged -= _sourceHandlers[name];
                _sources.Remove(name);
            }

            // With no notifying object in the property the name stays unhooked, but its cached
            // handler is kept for a later value.
            if (!(ReadProperty(name) is INotifyPropertyChanged source))
            {
                return;
            }

            if (!_sourceHandlers.TryGetValue(name, out var handler))
            {
                // Only the source's own change names are prefixed: when Parent raises "Title", the
                // dependents keyed "Parent.Title" run.
                var prefix = name + ".";
                handler = (s, e) =>
                {
                    if (!string.IsNullOrEmpty(e.PropertyName))
                    {
                        OnDependencyChanged(prefix + e.PropertyName);
                    }
                };
                _sourceHandlers.Add(name, handler);
            }

            source.PropertyChanged += handler;
            _sources[name] = source;
        }

        private object ReadProperty(string name)
        {
            PropertyInfo property = null;
            // Looks from the most derived type upward so private properties of base types are
            // found, just as BuildMap finds them.
            for (var type = _owner.GetType(); type != null && property == null; type = type.BaseType)
            {
                // Declared-only lookups: the most derived declaration wins when one hides another.
                property = type.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(p => p.Name == name && p.GetIndexParameters().Length == 0);
            }

            // An unknown name reads as null, which the hooking methods treat as nothing to follow.
            if (property == null)
            {
                return null;
            }

            try
            {
                return property.GetValue(_owner);
            }
            catch (TargetInvocationException)
            {
                // The object may not be fully built yet; it is hooked on its next change.
                return null;
            }
        }

        #endregion
    }
}
