// Replacement for MvvmCross written for this project: the IoC container (registrations,
// constructor injection, lazy singletons, callbacks when a type gets registered).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using MvvmCross.Base;

namespace MvvmCross.IoC
{
    /// <summary>
    /// The process-wide container behind <see cref="Mvx.IoCProvider"/>; created by
    /// <see cref="Initialize"/>.
    /// </summary>
    public class MvxIoCProvider : MvxSingleton<IMvxIoCProvider>, IMvxIoCProvider
    {
        private readonly MvxIoCContainer _container;

        public static IMvxIoCProvider Initialize(IMvxIocOptions options = null)
        {
            if (Instance != null)
            {
                return Instance;
            }

            // The constructor sets Instance.
            var provider = new MvxIoCProvider(options);
            return Instance;
        }

        protected MvxIoCProvider(IMvxIocOptions options)
        {
            _container = new MvxIoCContainer(options);
            // The container registers itself; the singleton is the one callers should get.
            _container.RegisterSingleton<IMvxIoCProvider>(this);
        }

        public bool CanResolve<T>() => _container.CanResolve<T>();

        public bool CanResolve(Type type) => _container.CanResolve(type);

        public T Resolve<T>() => _container.Resolve<T>();

        public object Resolve(Type type) => _container.Resolve(type);

        public bool TryResolve<T>(out T resolved) => _container.TryResolve(out resolved);

        public bool TryResolve(Type type, out object resolved) => _container.TryResolve(type, out resolved);

        public T Create<T>() => _container.Create<T>();

        public object Create(Type type) => _container.Create(type);

        public T GetSingleton<T>() => _container.GetSingleton<T>();

        public object GetSingleton(Type type) => _container.GetSingleton(type);

        public void RegisterType<TFrom, TTo>()
            where TTo : TFrom => _container.RegisterType<TFrom, TTo>();

        public void RegisterType<TInterface>(Func<TInterface> constructor) => _container.RegisterType(constructor);

        public void RegisterType(Type t, Func<object> constructor) => _container.RegisterType(t, constructor);

        public void RegisterType(Type tFrom, Type tTo) => _container.RegisterType(tFrom, tTo);

        public void RegisterType<TType>() => _container.RegisterType<TType>();

        public void RegisterSingleton<TInterface>(TInterface theObject) => _container.RegisterSingleton(theObject);

        public void RegisterSingleton(Type tInterface, object theObject) => _container.RegisterSingleton(tInterface, theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) => _container.RegisterSingleton(theConstructor);

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor) => _container.RegisterSingleton(tInterface, theConstructor);

        public void ConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface => _container.ConstructAndRegisterSingleton<TInterface, TType>();

        public void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface => _container.LazyConstructAndRegisterSingleton<TInterface, TType>();

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) => _container.LazyConstructAndRegisterSingleton(constructor);

        public void LazyConstructAndRegisterSingleton(Type tInterface, Type tType) => _container.LazyConstructAndRegisterSingleton(tInterface, tType);

        public T IoCConstruct<T>() => _container.IoCConstruct<T>();

        public T IoCConstruct<T>(IDictionary<string, object> arguments) => _container.IoCConstruct<T>(arguments);

        public T IoCConstruct<T>(object arguments) => _container.IoCConstruct<T>(arguments);

        public T IoCConstruct<T>(params object[] arguments) => _container.IoCConstruct<T>(arguments);

        public object IoCConstruct(Type type) => _container.IoCConstruct(type);

        public object IoCConstruct(Type type, IDictionary<string, object> arguments) => _container.IoCConstruct(type, arguments);

        public object IoCConstruct(Type type, object arguments) => _container.IoCConstruct(type, arguments);

        public object IoCConstruct(Type type, params object[] arguments) => _container.IoCConstruct(type, arguments);

        public void CallbackWhenRegistered<T>(Action action) => _container.CallbackWhenRegistered<T>(action);

        public void CallbackWhenRegistered(Type type, Action action) => _container.CallbackWhenRegistered(type, action);

        public IMvxIoCProvider CreateChildContainer() => _container.CreateChildContainer();
    }

    /// <summary>
    /// The container itself. A child container resolves from its own registrations first, then
    /// from its parent's.
    /// </summary>
    public class MvxIoCContainer : IMvxIoCProvider
    {
        #region Resolvers

        private interface IResolver
        {
            object Resolve();

            bool IsSingleton { get; }
        }

        /// <summary>
        /// Builds a new instance of a type, through constructor injection, on every resolve.
        /// </summary>
        private sealed class ConstructingResolver : IResolver
        {
            private readonly Type _type;
            private readonly MvxIoCContainer _container;

            public ConstructingResolver(Type type, MvxIoCContainer container)
            {
                _type = type;
                _container = container;
            }

            public bool IsSingleton => false;

            public object Resolve() => _container.IoCConstruct(_type);
        }

        private sealed class FuncResolver : IResolver
        {
            private readonly Func<object> _constructor;

            public FuncResolver(Func<object> constructor)
            {
                _constructor = constructor;
            }

            public bool IsSingleton => false;

            public object Resolve() => _constructor();
        }

        private sealed class SingletonResolver : IResolver
        {
            private readonly object _theObject;

            public SingletonResolver(object theObject)
            {
                _theObject = theObject;
            }

            public bool IsSingleton => true;

            public object Resolve() => _theObject;
        }

        /// <summary>
        /// Builds its object once, on the first resolve, and hands out that same object after.
        /// </summary>
        private sealed class ConstructingSingletonResolver : IResolver
        {
            private readonly object _lock = new object();
            private readonly Func<object> _constructor;
            private object _theObject;

            public ConstructingSingletonResolver(Func<object> constructor)
            {
                _constructor = constructor;
            }

            public bool IsSingleton => true;

            public object Resolve()
            {
                if (_theObject != null)
                {
                    return _theObject;
                }

                lock (_lock)
                {
                    if (_theObject == null)
                    {
                        _theObject = _constructor();
                    }

                    return _theObject;
                }
            }
        }

        #endregion

        private readonly Dictionary<Type, IResolver> _resolvers = new Dictionary<Type, IResolver>();
        private readonly Dictionary<Type, List<Action>> _waiters = new Dictionary<Type, List<Action>>();
        private readonly object _lockObject = new object();
        private readonly IMvxIocOptions _options;
        private readonly MvxIoCContainer _parentProvider;

        [ThreadStatic]
        private static Stack<Type> _beingResolved;

        public MvxIoCContainer(IMvxIocOptions options = null, MvxIoCContainer parentProvider = null)
        {
            _options = options ?? new MvxIocOptions();
            _parentProvider = parentProvider;
        }

        public MvxIoCContainer(MvxIoCContainer parentProvider)
            : this(parentProvider?._options, parentProvider)
        {
        }

        #region Resolve

        public bool CanResolve<T>() => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_lockObject)
            {
                if (FindResolver(type) != null)
                {
                    return true;
                }
            }

            return _parentProvider?.CanResolve(type) ?? false;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
            {
                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            }

            return resolved;
        }

        public bool TryResolve<T>(out T resolved)
        {
            if (TryResolve(typeof(T), out var item))
            {
                resolved = (T)item;
                return true;
            }

            resolved = default(T);
            return false;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            IResolver resolver;
            lock (_lockObject)
            {
                resolver = FindResolver(type);
            }

            if (resolver == null)
            {
                if (_parentProvider != null)
                {
                    return _parentProvider.TryResolve(type, out resolved);
                }

                resolved = null;
                return false;
            }

            resolved = ResolveWith(type, resolver);
            return true;
        }

        public T GetSingleton<T>() => (T)GetSingleton(typeof(T));

        public object GetSingleton(Type type)
        {
            IResolver resolver;
            lock (_lockObject)
            {
                resolver = FindResolver(type);
            }

            if (resolver == null)
            {
                if (_parentProvider != null)
                {
                    return _parentProvider.GetSingleton(type);
                }

                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            }

            if (!resolver.IsSingleton)
            {
                throw new MvxIoCResolveException("Type {0} is registered, but not as a singleton", type.FullName);
            }

            return ResolveWith(type, resolver);
        }

        public T Create<T>() => (T)Create(typeof(T));

        public object Create(Type type)
        {
            IResolver resolver;
            lock (_lockObject)
            {
                resolver = FindResolver(type);
            }

            if (resolver == null)
            {
                if (_parentProvider != null)
                {
                    return _parentProvider.Create(type);
                }

                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            }

            if (resolver.IsSingleton)
            {
                throw new MvxIoCResolveException("Type {0} is registered as a singleton, Create builds no singleton", type.FullName);
            }

            return ResolveWith(type, resolver);
        }

        /// <summary>
        /// Runs the resolver, and throws when the type is asked for again while it is being built
        /// (a circular reference between constructors).
        /// </summary>
        private object ResolveWith(Type type, IResolver resolver)
        {
            var detect = resolver.IsSingleton
                ? _options.TryToDetectSingletonCircularReferences
                : _options.TryToDetectDynamicCircularReferences;

            if (!detect || resolver is SingletonResolver)
            {
                return resolver.Resolve();
            }

            var stack = _beingResolved ?? (_beingResolved = new Stack<Type>());
            if (stack.Contains(type))
            {
                var chain = string.Join(" -> ", stack.Reverse().Select(t => t.Name).Concat(new[] { type.Name }));
                throw new MvxIoCResolveException("Circular reference detected while resolving {0}: {1}", type.FullName, chain);
            }

            stack.Push(type);
            try
            {
                return resolver.Resolve();
            }
            finally
            {
                stack.Pop();
            }
        }

        /// <summary>
        /// The registration of the type, or for a closed generic type a registration of its open
        /// form (registered with RegisterType(typeof(IFoo&lt;&gt;), typeof(Foo&lt;&gt;))).
        /// </summary>
        private IResolver FindResolver(Type type)
        {
            if (_resolvers.TryGetValue(type, out var resolver))
            {
                return resolver;
            }

            if (type.IsGenericType && !type.IsGenericTypeDefinition
                && _resolvers.TryGetValue(type.GetGenericTypeDefinition(), out var openResolver)
                && openResolver is OpenGenericResolver open)
            {
                var closedType = open.Implementation.MakeGenericType(type.GetGenericArguments());
                return new ConstructingResolver(closedType, this);
            }

            return null;
        }

        private sealed class OpenGenericResolver : IResolver
        {
            public OpenGenericResolver(Type implementation)
            {
                Implementation = implementation;
            }

            public Type Implementation { get; }

            public bool IsSingleton => false;

            public object Resolve()
            {
                throw new MvxIoCResolveException("Cannot build the open generic type {0}", Implementation.FullName);
            }
        }

        #endregion

        #region Register

        public void RegisterType<TFrom, TTo>()
            where TTo : TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo));
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor)
        {
            InternalSetResolver(typeof(TInterface), new FuncResolver(() => constructor()));
        }

        public void RegisterType(Type t, Func<object> constructor)
        {
            InternalSetResolver(t, new FuncResolver(constructor));
        }

        public void RegisterType(Type tFrom, Type tTo)
        {
            if (tFrom.IsGenericTypeDefinition && tTo.IsGenericTypeDefinition)
            {
                InternalSetResolver(tFrom, new OpenGenericResolver(tTo));
                return;
            }

            InternalSetResolver(tFrom, new ConstructingResolver(tTo, this));
        }

        public void RegisterType<TType>()
        {
            RegisterType(typeof(TType), typeof(TType));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject)
        {
            RegisterSingleton(typeof(TInterface), theObject);
        }

        public void RegisterSingleton(Type tInterface, object theObject)
        {
            InternalSetResolver(tInterface, new SingletonResolver(theObject));
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor)
        {
            InternalSetResolver(typeof(TInterface), new ConstructingSingletonResolver(() => theConstructor()));
        }

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            InternalSetResolver(tInterface, new ConstructingSingletonResolver(theConstructor));
        }

        public void ConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface
        {
            var instance = IoCConstruct(typeof(TType));
            RegisterSingleton(typeof(TInterface), instance);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface
        {
            LazyConstructAndRegisterSingleton(typeof(TInterface), typeof(TType));
        }

        public void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor)
        {
            RegisterSingleton(constructor);
        }

        public void LazyConstructAndRegisterSingleton(Type tInterface, Type tType)
        {
            RegisterSingleton(tInterface, () => IoCConstruct(tType));
        }

        /// <summary>
        /// Replaces any earlier registration of the type, then runs the callbacks that waited for
        /// it.
        /// </summary>
        private void InternalSetResolver(Type interfaceType, IResolver resolver)
        {
            List<Action> actions;
            lock (_lockObject)
            {
                _resolvers[interfaceType] = resolver;
                if (_waiters.TryGetValue(interfaceType, out actions))
                {
                    _waiters.Remove(interfaceType);
                }
            }

            if (actions != null)
            {
                foreach (var action in actions)
                {
                    action();
                }
            }
        }

        public void CallbackWhenRegistered<T>(Action action)
        {
            CallbackWhenRegistered(typeof(T), action);
        }

        public void CallbackWhenRegistered(Type type, Action action)
        {
            lock (_lockObject)
            {
                if (!_resolvers.ContainsKey(type))
                {
                    if (!_waiters.TryGetValue(type, out var actions))
                    {
                        actions = new List<Action>();
                        _waiters[type] = actions;
                    }

                    actions.Add(action);
                    return;
                }
            }

            action();
        }

        public IMvxIoCProvider CreateChildContainer()
        {
            return new MvxIoCContainer(this);
        }

        #endregion

        #region IoCConstruct

        public T IoCConstruct<T>() => (T)IoCConstruct(typeof(T));

        public T IoCConstruct<T>(IDictionary<string, object> arguments) => (T)IoCConstruct(typeof(T), arguments);

        public T IoCConstruct<T>(object arguments) => (T)IoCConstruct(typeof(T), arguments);

        public T IoCConstruct<T>(params object[] arguments) => (T)IoCConstruct(typeof(T), arguments);

        public object IoCConstruct(Type type) => IoCConstruct(type, (IDictionary<string, object>)null);

        /// <summary>
        /// Arguments given as an object: each public property is an argument by name.
        /// </summary>
        public object IoCConstruct(Type type, object arguments)
        {
            if (arguments == null)
            {
                return IoCConstruct(type, (IDictionary<string, object>)null);
            }

            if (arguments is IDictionary<string, object> dictionary)
            {
                return IoCConstruct(type, dictionary);
            }

            var named = arguments.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .ToDictionary(p => p.Name, p => p.GetValue(arguments));
            return IoCConstruct(type, named);
        }

        /// <summary>
        /// Arguments given by position: each is used for the first parameter its type fits.
        /// </summary>
        public object IoCConstruct(Type type, params object[] arguments)
        {
            if (arguments == null || arguments.Length == 0)
            {
                return IoCConstruct(type, (IDictionary<string, object>)null);
            }

            foreach (var constructor in OrderedConstructors(type))
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var used = new bool[arguments.Length];
                var ok = true;
                for (var i = 0; i < parameters.Length && ok; i++)
                {
                    var index = Array.FindIndex(arguments, a => a != null && parameters[i].ParameterType.IsInstanceOfType(a));
                    while (index >= 0 && used[index])
                    {
                        var next = index + 1;
                        index = next < arguments.Length
                            ? Array.FindIndex(arguments, next, a => a != null && parameters[i].ParameterType.IsInstanceOfType(a))
                            : -1;
                    }

                    if (index >= 0)
                    {
                        used[index] = true;
                        values[i] = arguments[index];
                    }
                    else
                    {
                        ok = TryGetParameterValue(parameters[i], null, out values[i], resolve: false);
                    }
                }

                if (ok && used.All(u => u))
                {
                    FillResolvedValues(parameters, values, arguments: null, skipFilled: true);
                    return Invoke(type, constructor, values);
                }
            }

            throw new MvxIoCResolveException("Failed to construct {0}: no public constructor takes the given arguments", type.FullName);
        }

        /// <summary>
        /// Constructor injection: tries the public constructors from the most parameters to the
        /// fewest and uses the first whose parameters can all be had (given by name, registered in
        /// the container, or optional).
        /// </summary>
        public object IoCConstruct(Type type, IDictionary<string, object> arguments)
        {
            var constructors = OrderedConstructors(type);
            if (constructors.Count == 0)
            {
                throw new MvxIoCResolveException("Failed to find a public constructor for type {0}", type.FullName);
            }

            string missing = null;
            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                var values = new object[parameters.Length];
                var ok = true;
                foreach (var parameter in parameters)
                {
                    if (!TryGetParameterValue(parameter, arguments, out _, resolve: false))
                    {
                        missing = missing ?? $"parameter {parameter.Name} of type {parameter.ParameterType.Name}";
                        ok = false;
                        break;
                    }
                }

                if (!ok)
                {
                    continue;
                }

                FillResolvedValues(parameters, values, arguments, skipFilled: false);
                return Invoke(type, constructor, values);
            }

            throw new MvxIoCResolveException("Failed to resolve {0} when creating {1}", missing, type.FullName);
        }

        private static List<ConstructorInfo> OrderedConstructors(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
            {
                throw new MvxIoCResolveException("Cannot construct the abstract type or interface {0}", type.FullName);
            }

            return type.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                .OrderByDescending(c => c.GetParameters().Length)
                .ToList();
        }

        private void FillResolvedValues(ParameterInfo[] parameters, object[] values, IDictionary<string, object> arguments, bool skipFilled)
        {
            for (var i = 0; i < parameters.Length; i++)
            {
                if (skipFilled && values[i] != null)
                {
                    continue;
                }

                if (!TryGetParameterValue(parameters[i], arguments, out values[i], resolve: true))
                {
                    throw new MvxIoCResolveException("Failed to resolve parameter {0} of type {1}", parameters[i].Name, parameters[i].ParameterType.Name);
                }
            }
        }

        /// <summary>
        /// With resolve false only checks that a value can be had, building nothing.
        /// </summary>
        private bool TryGetParameterValue(ParameterInfo parameter, IDictionary<string, object> arguments, out object value, bool resolve)
        {
            if (arguments != null && arguments.TryGetValue(parameter.Name, out value)
                && (value == null || parameter.ParameterType.IsInstanceOfType(value)))
            {
                return true;
            }

            if (resolve)
            {
                if (TryResolve(parameter.ParameterType, out value))
                {
                    return true;
                }
            }
            else if (CanResolve(parameter.ParameterType))
            {
                value = null;
                return true;
            }

            if (parameter.IsOptional)
            {
                value = parameter.HasDefaultValue ? parameter.DefaultValue : null;
                return true;
            }

            value = null;
            return false;
        }

        /// <summary>
        /// Unlike MvvmCross, which wraps a TargetInvocationException thrown by the constructor in
        /// an MvxIoCResolveException, this stub rethrows the constructor's own exception unwrapped.
        /// </summary>
        private static object Invoke(Type type, ConstructorInfo constructor, object[] values)
        {
            try
            {
                return constructor.Invoke(values);
            }
            catch (TargetInvocationException invocation) when (invocation.InnerException != null)
            {
                // The constructor's own exception reaches the caller, as a direct call would give it.
                ExceptionDispatchInfo.Capture(invocation.InnerException).Throw();
                throw;
            }
        }

        #endregion
    }
}
