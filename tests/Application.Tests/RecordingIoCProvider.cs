/*
 * Wraps the MvvmCross IoC container so that, while Recording is true, each registration made
 * through the IMvxIoCProvider interface first appends its registered type to Registered and is
 * then passed on to the inherited container. Calls made on the class type rather than through the
 * interface go straight to the inherited methods and are never recorded.
 */
using System;
using System.Collections.Generic;
using MvvmCross.IoC;

namespace Application.Tests
{
    /// <summary>
    /// The IoC container, keeping the types registered while <see cref="Recording"/> is on (the
    /// app's own registrations).
    /// </summary>
    internal sealed class RecordingIoCProvider : MvxIoCProvider, IMvxIoCProvider
    {
        public RecordingIoCProvider() : base(null)
        {
        }

        /// <summary>
        /// Off by default; registrations made while it is false are still passed on, just not
        /// recorded.
        /// </summary>
        public bool Recording { get; set; }

        /// <summary>
        /// One entry per call, in call order, so a type registered twice appears twice; it holds
        /// TFrom or TInterface, never the implementation type.
        /// </summary>
        public List<Type> Registered { get; } = new List<Type>();

        void IMvxIoCProvider.RegisterType<TFrom, TTo>()
        {
            Record(typeof(TFrom));
            // Resolves to the inherited public method, not this explicit interface implementation,
            // so the call does not recurse.
            RegisterType<TFrom, TTo>();
        }

        void IMvxIoCProvider.RegisterSingleton<TInterface>(TInterface theObject)
        {
            Record(typeof(TInterface));
            RegisterSingleton(theObject);
        }

        void IMvxIoCProvider.LazyConstructAndRegisterSingleton<TInterface, TType>()
        {
            Record(typeof(TInterface));
            LazyConstructAndRegisterSingleton<TInterface, TType>();
        }

        void IMvxIoCProvider.LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor)
        {
            Record(typeof(TInterface));
            LazyConstructAndRegisterSingleton(constructor);
        }

        private void Record(Type type)
        {
            if (Recording)
            {
                Registered.Add(type);
            }
        }
    }
}
