/*
 * Exposes one lazily created INormalizerGeocoderPlugin through Current, while IsSupported reports
 * whether creating it produced a non-null value.
 */
using System;
using Plugin.NormalizerGeocoder.Abstractions;

namespace Plugin.NormalizerGeocoder
{
    /// <summary>
    /// Cross platform NormalizerGeocoder implemenations
    /// </summary>
    public static class CrossNormalizerGeocoderPlugin
    {
        /// <summary>
        /// PublicationOnly lets racing first calls each run the factory, but only one result is
        /// stored and every caller sees it; a thrown exception is not cached, so a later access
        /// tries again.
        /// </summary>
        static Lazy<INormalizerGeocoderPlugin> implementation = new Lazy<INormalizerGeocoderPlugin>(() => CreateNormalizerGeocoderPlugin(), System.Threading.LazyThreadSafetyMode.PublicationOnly);

        public static bool IsSupported {
			get {
				return implementation.Value == null ? false : true;
			}
		}

        public static INormalizerGeocoderPlugin Current {
			get {
				var ret = implementation.Value;
				if (ret == null) {
					// Reached only when the factory yields null.
					throw NotImplementedInReferenceAssembly ();
				}
				return ret;
			}
		}

		static INormalizerGeocoderPlugin CreateNormalizerGeocoderPlugin()
		{
            return new NormalizerGeocoderPluginImplementation();
		}

		internal static Exception NotImplementedInReferenceAssembly()
		{
			return new NotImplementedException("This functionality is not implemented in the portable version of this assembly.  You should reference the NuGet package from your main application project in order to reference the platform-specific implementation.");
		}
    }
}
