/*
 * Holds a layout id constant for the drawer's content frame, set to int.MinValue.
 */
namespace PelviDor.Mobile.Application.Droid
{
    public static class AndroidConstants
    {
        public const int DRAWER_CONTENT_FRAME_LAYOUT_ID = int.MinValue;
    }
}
