namespace PelviDor.Mobile.Application.ViewModels
{
    /// <summary>
    /// Keys of the app's texts (TextResources) that the screens name through this type.
    /// </summary>
    public static class Resources
    {
        public const string Common_ContinuousRead = "Common_ContinuousRead";

        public const string Common_NormalRead = "Common_NormalRead";

        public const string Message_Busy_Loading = "Message_Busy_Loading";

        public const string Message_Error_InvalidBarcode = "Message_Error_InvalidBarcode";

        public const string ServiceDetailsView_MsgBox_ViewDeliveriesList = "ServiceDetailsView_MsgBox_ViewDeliveriesList";

        public const string ServiceDetailsView_MsgBox_ViewPickingsList = "ServiceDetailsView_MsgBox_ViewPickingsList";
    }

    /// <summary>
    /// Keys of the service detail's texts (TextResources).
    /// </summary>
    public static class ServiceDetailResources
    {
        public const string Label_Item_ServiceDetails_BarcodeLabel = "Label_Item_ServiceDetails_BarcodeLabel";
    }
}
