// Replacement for MvvmCross written for this project: plugins and their configuration.
using System;

namespace MvvmCross.Plugin
{
    public interface IMvxPlugin
    {
        void Load();
    }

    public interface IMvxPluginConfiguration
    {
    }

    /// <summary>
    /// A plugin that takes a configuration (given by the setup's GetPluginConfiguration) before
    /// it is loaded.
    /// </summary>
    public interface IMvxConfigurablePlugin : IMvxPlugin
    {
        void Configure(IMvxPluginConfiguration configuration);
    }

    /// <summary>
    /// Marks a plugin class; the setup loads each marked class of the app's assemblies.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class MvxPluginAttribute : Attribute
    {
    }
}
