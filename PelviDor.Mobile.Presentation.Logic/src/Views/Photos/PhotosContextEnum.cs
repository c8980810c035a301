namespace PelviDor.Mobile.Presentation.Logic.Views.Photos {
    /// <summary>
    /// Execution is 0, the default context.
    /// </summary>
    public enum PhotosContextEnum {
        Execution = 0,
        Assignment = 1,
        Manifest = 2,
        Anomaly = 3,
        // Contexts the screens use besides the ones above; a delivery's incident keeps its photos
        // as the anomaly's.
        FreeCapture = 4,
        DeliveriesAnomaly = Anomaly,
        MarkServicesAnomaly = 6,
    }
}
