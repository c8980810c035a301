/*
 * Platform-neutral visibility states; Collapsed maps to ViewStates.Gone on Android.
 */
namespace JalvaNex.Plugins.Converters.Core.Visibility.Enums
{
    public enum VisibilityTypeEnum : byte
    {
        Visible = 0x00,
        Collapsed
    }
}
