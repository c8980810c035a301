/*
 * Checks the visibility converters: loading the Android converters plugin makes "Bool2Visibility"
 * findable in the value converter registry, and converting to ViewStates gives Visible or Gone.
 * The second test calls the shared converters directly and reads the platform-neutral
 * VisibilityTypeEnum they produce for booleans, strings and list counts.
 */
using System.Collections.Generic;
using System.Globalization;
using Android.Views;
using JalvaNex.Plugins.Converters.Core.Visibility;
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;
using MvvmCross;
using MvvmCross.Base;
using MvvmCross.Converters;
using MvvmCross.IoC;
using MvvmCross.Plugin;
using Xunit;

namespace Plugins.Tests
{
    [Collection("Mvx")]
    public class VisibilityConverterTests
    {
        [Fact]
        public void Loaded_plugin_registers_the_shared_converters_that_map_to_android_visibility()
        {
            MvxSingleton.ClearAllSingletons();
            MvxIoCProvider.Initialize();
            // The registry is registered only after the plugin has loaded, yet the converter is
            // still found in it below, so the plugin's registration also reaches a registry that
            // appears later.
            new MvxPluginManager(null).EnsurePluginLoaded<JalvaNex.Plugins.Converters.Droid.Plugin>();
            var registry = new MvxValueConverterRegistry();
            Mvx.IoCProvider.RegisterSingleton<IMvxValueConverterRegistry>(registry);

            var converter = registry.Find("Bool2Visibility");
            Assert.IsType<Bool2VisibilityValueConverter>(converter);
            Assert.Equal(ViewStates.Visible, converter.Convert(true, typeof(ViewStates), null, CultureInfo.InvariantCulture));
            // False maps to Gone, which removes the view from layout, rather than to Invisible.
            Assert.Equal(ViewStates.Gone, converter.Convert(false, typeof(ViewStates), null, CultureInfo.InvariantCulture));
        }

        [Fact]
        public void Visibility_follows_the_bound_value()
        {
            // A string value collapses even when it reads "true", because this converter does not
            // treat a string as a boolean.
            Assert.Equal(VisibilityTypeEnum.Collapsed, new Bool2VisibilityValueConverter().ConvertToVisibility("true", null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new Bool2InvertedVisibilityValueConverter().ConvertToVisibility(true, null, CultureInfo.InvariantCulture));
            // A string holding only a space still counts as content and stays visible; only the
            // empty string on the next line collapses.
            Assert.Equal(VisibilityTypeEnum.Visible, new String2VisibilityValueConverter().ConvertToVisibility(" ", null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new String2VisibilityValueConverter().ConvertToVisibility("", null, CultureInfo.InvariantCulture));
            // An empty list collapses, while the inverter on the next line collapses a list that
            // has one item.
            Assert.Equal(VisibilityTypeEnum.Collapsed, new ListCount2VisibilityValueConverter().ConvertToVisibility(new List<int>(), null, CultureInfo.InvariantCulture));
            Assert.Equal(VisibilityTypeEnum.Collapsed, new ListCount2VisibilityInverterValueConverter().ConvertToVisibility(new List<int> { 1 }, null, CultureInfo.InvariantCulture));
        }
    }
}
