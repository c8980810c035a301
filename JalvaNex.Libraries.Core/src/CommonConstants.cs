namespace JalvaNex.Libraries.Core
{
    /// <summary>
    /// Constants shared by the library and the applications built on it.
    /// </summary>
    public static class CommonConstants
    {
        /// <summary>
        /// Tag of an application context whose view shows several pages.
        /// </summary>
        public const string TAG_MULTIPAGE = "TAG_MULTIPAGE";
    }
}
