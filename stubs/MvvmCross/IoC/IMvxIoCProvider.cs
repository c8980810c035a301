// Replacement for MvvmCross written for this project: the IoC container's contract.
using System;
using System.Collections.Generic;

namespace MvvmCross.IoC
{
    /// <summary>
    /// Registers and resolves the app's services: types built on every resolve, singletons given
    /// as instances, and lazy singletons built once, on their first resolve, through constructor
    /// injection.
    /// </summary>
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>();

        bool CanResolve(Type type);

        T Resolve<T>();

        object Resolve(Type type);

        bool TryResolve<T>(out T resolved);

        bool TryResolve(Type type, out object resolved);

        T Create<T>();

        object Create(Type type);

        T GetSingleton<T>();

        object GetSingleton(Type type);

        void RegisterType<TFrom, TTo>()
            where TTo : TFrom;

        void RegisterType<TInterface>(Func<TInterface> constructor);

        void RegisterType(Type t, Func<object> constructor);

        void RegisterType(Type tFrom, Type tTo);

        void RegisterType<TType>();

        void RegisterSingleton<TInterface>(TInterface theObject);

        void RegisterSingleton(Type tInterface, object theObject);

        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor);

        void RegisterSingleton(Type tInterface, Func<object> theConstructor);

        void ConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface;

        void LazyConstructAndRegisterSingleton<TInterface, TType>()
            where TType : TInterface;

        void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor);

        void LazyConstructAndRegisterSingleton(Type tInterface, Type tType);

        T IoCConstruct<T>();

        T IoCConstruct<T>(IDictionary<string, object> arguments);

        T IoCConstruct<T>(object arguments);

        T IoCConstruct<T>(params object[] arguments);

        object IoCConstruct(Type type);

        object IoCConstruct(Type type, IDictionary<string, object> arguments);

        object IoCConstruct(Type type, object arguments);

        object IoCConstruct(Type type, params object[] arguments);

        void CallbackWhenRegistered<T>(Action action);

        void CallbackWhenRegistered(Type type, Action action);

        IMvxIoCProvider CreateChildContainer();
    }
}
