// Replacement for MvvmCross written for this project: loading plugins by their type.
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Exceptions;
using MvvmCross.IoC;

namespace MvvmCross.Plugin
{
    public interface IMvxPluginManager
    {
        Func<Type, IMvxPluginConfiguration> ConfigurationSource { get; }

        IEnumerable<Type> LoadedPlugins { get; }

        bool IsPluginLoaded<T>() where T : IMvxPlugin;

        bool IsPluginLoaded(Type type);

        void EnsurePluginLoaded<TType>(bool forceLoad = false);

        void EnsurePluginLoaded(Type type, bool forceLoad = false);

        bool TryEnsurePluginLoaded<TType>(bool forceLoad = false);

        bool TryEnsurePluginLoaded(Type type, bool forceLoad = false);
    }

    /// <summary>
    /// Builds a plugin class (through the IoC when there is one), configures it when it is
    /// configurable, and loads it, once unless forced.
    /// </summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private readonly object _lock = new object();
        private readonly List<Type> _loadedPlugins = new List<Type>();

        public MvxPluginManager(Func<Type, IMvxPluginConfiguration> configurationSource)
        {
            ConfigurationSource = configurationSource ?? (_ => null);
        }

        public Func<Type, IMvxPluginConfiguration> ConfigurationSource { get; }

        public IEnumerable<Type> LoadedPlugins
        {
            get
            {
                lock (_lock)
                {
                    return _loadedPlugins.ToList();
                }
            }
        }

        public bool IsPluginLoaded<T>() where T : IMvxPlugin => IsPluginLoaded(typeof(T));

        public bool IsPluginLoaded(Type type)
        {
            lock (_lock)
            {
                return _loadedPlugins.Contains(type);
            }
        }

        public void EnsurePluginLoaded<TType>(bool forceLoad = false) => EnsurePluginLoaded(typeof(TType), forceLoad);

        public void EnsurePluginLoaded(Type type, bool forceLoad = false)
        {
            if (!typeof(IMvxPlugin).IsAssignableFrom(type))
            {
                throw new MvxException("Type {0} is not an IMvxPlugin", type.FullName);
            }

            lock (_lock)
            {
                if (!forceLoad && _loadedPlugins.Contains(type))
                {
                    return;
                }
            }

            var plugin = CreatePlugin(type);
            if (plugin is IMvxConfigurablePlugin configurable)
            {
                configurable.Configure(ConfigurationSource(type));
            }

            plugin.Load();

            lock (_lock)
            {
                if (!_loadedPlugins.Contains(type))
                {
                    _loadedPlugins.Add(type);
                }
            }
        }

        public bool TryEnsurePluginLoaded<TType>(bool forceLoad = false) => TryEnsurePluginLoaded(typeof(TType), forceLoad);

        public bool TryEnsurePluginLoaded(Type type, bool forceLoad = false)
        {
            try
            {
                EnsurePluginLoaded(type, forceLoad);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        protected virtual IMvxPlugin CreatePlugin(Type type)
        {
            // With no IoC provider, this stub builds the plugin through its parameterless
            // constructor with Activator; MvvmCross constructs plugins through the IoC provider.
            var ioc = Mvx.IoCProvider;
            return ioc != null
                ? (IMvxPlugin)ioc.IoCConstruct(type)
                : (IMvxPlugin)Activator.CreateInstance(type);
        }
    }
}
