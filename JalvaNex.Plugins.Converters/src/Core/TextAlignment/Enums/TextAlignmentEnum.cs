/*
 * Platform-neutral text alignments that INativeTextAlignment implementations map to native values.
 */
namespace JalvaNex.Plugins.Converters.Core.TextAlignment.Enums
{
    public enum TextAlignmentEnum : byte
    {
        Left = 0x00,
        Right,
        Center,
        Justify
    }
}
