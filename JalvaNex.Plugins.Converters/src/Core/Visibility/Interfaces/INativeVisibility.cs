/*
 * Maps a VisibilityTypeEnum to a platform visibility object; the Android implementation returns
 * ViewStates values.
 */
using JalvaNex.Plugins.Converters.Core.Visibility.Enums;

namespace JalvaNex.Plugins.Converters.Core.Visibility.Interfaces
{
    public interface INativeVisibility
    {
        object ToNative(VisibilityTypeEnum visibility);
    }
}
