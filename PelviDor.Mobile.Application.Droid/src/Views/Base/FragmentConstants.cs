/*
 * Fixed integer ids from 0 to 5 for fragments such as services, menus, drag-sorted services, photo
 * capture and photos list.
 */
namespace PelviDor.Mobile.Application.Droid.Views.Base
{
    public static class FragmentConstants
    {
        public const int FRAGMENT_SERVICES = 0;
        public const int FRAGMENT_MAINMENU = 1;
        public const int FRAGMENT_SUBMAINMENU = 2;
        public const int FRAGMENT_DRAG_SORT_SERVICES = 3;
        public const int FRAGMENT_CAPTURE_PHOTO = 4;
        public const int FRAGMENT_PHOTOS_LIST = 5;
    }
}
