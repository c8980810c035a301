/*
 * Maps a TextAlignmentEnum to a platform alignment object; the Android implementation returns
 * GravityFlags.
 */
using JalvaNex.Plugins.Converters.Core.TextAlignment.Enums;

namespace JalvaNex.Plugins.Converters.Core.TextAlignment.Interfaces
{
    public interface INativeTextAlignment
    {
        object ToNative(TextAlignmentEnum textAlignment);
    }
}
