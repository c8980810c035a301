namespace PelviDor.Mobile.Application.Droid
{
    /// <summary>
    /// Presentation constants the views read as Constants.Presentation.*; no part holds them.
    /// </summary>
    public static class Constants
    {
        public static class Presentation
        {
            /// <summary>
            /// Message contexts (channels) the views subscribe on.
            /// </summary>
            public static class ContextType
            {
                /// <summary>
                /// The channel messages are published on when no other is named.
                /// </summary>
                public const string Default = "DEFAULT";
            }

            /// <summary>
            /// The pages MainView shows in its list container, by the FragmentId of their fragments.
            /// </summary>
            public enum MainViewPageType
            {
                Filtered = 0,
                DragSort = 3
            }
        }
    }
}
