namespace JalvaNex.Libraries.Utilities.Constants
{
    /// <summary>
    /// Ids of the common context menu options.
    /// </summary>
    public static class MenuOptions
    {
        public const string MENUITEMID_ADVANCE = "MENUITEMID_ADVANCE";
        public const string MENUITEMID_CONFIRM = "MENUITEMID_CONFIRM";
        public const string MENUITEMID_BARCODE = "MENUITEMID_BARCODE";
    }
}
