// Stand-in for Mono.Android written for this project: the platform's own resource ids (android.R).
namespace Android
{
    /// <summary>The platform's own resource ids (android.R).</summary>
    public static partial class Resource
    {
        public static class Id
        {
            public const int Home = 16908332;
            public const int Content = 16908290;
            public const int Text1 = 16908308;
            public const int Text2 = 16908309;
            public const int List = 16908298;
            public const int Empty = 16908292;
            public const int Message = 16908299;
            public const int Title = 16908310;
        }

        public static class Layout
        {
            public const int SimpleListItem1 = 17367043;
            public const int SimpleListItem2 = 17367044;
            public const int SimpleSpinnerItem = 17367048;
            public const int SimpleSpinnerDropDownItem = 17367049;
            public const int SimpleDropDownItem1Line = 17367050;
            public const int SimpleListItemSingleChoice = 17367055;
            public const int SimpleListItemMultipleChoice = 17367056;
            public const int SelectDialogItem = 17367057;
        }

        public static class Attribute
        {
            public const int SelectableItemBackground = 16843534;
            public const int ActionBarSize = 16843499;
        }

        public static class Style
        {
            public const int ThemeMaterialLightDialog = 16974393;
        }

        public static class Color
        {
            public const int White = 17170443;
            public const int Black = 17170444;
            public const int Transparent = 17170445;
        }

        public static class Drawable
        {
            public const int IcDialogAlert = 17301543;
            public const int IcDialogInfo = 17301659;
            public const int IcMenuSearch = 17301583;
        }
    }
}
