namespace PelviDor.Mobile.Library.Extensions
{
    /// <summary>
    /// Keys of the app's texts (TextResources) that code names through this type.
    /// </summary>
    public static class I18N
    {
        public const string Message_Busy_Loading = "Message_Busy_Loading";

        public const string Message_Error_Obligatory = "Message_Error_Obligatory";

        public const string Message_Question_Accept = "Message_Question_Accept";
    }
}
