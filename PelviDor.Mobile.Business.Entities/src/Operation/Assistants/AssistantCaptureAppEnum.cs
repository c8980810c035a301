namespace PelviDor.Mobile.Business.Entities.Operation.Assistants
{
    /// <summary>
    /// Values start at 0 and follow declaration order.
    /// </summary>
    public enum AssistantCaptureAppEnum
    {
        Photo, // Arranca camara (es una capturada de imagen)
        OCR, // Ocr
        NFC, // Procesa orden NFC
        FDA, // Documentalistica por MRWMPParcelScanSample

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Other = Photo,
        None = Photo,
        AppPhoto = Photo,
        NONE = None,
        FDA_CAPTURE = FDA,
        OcrCirfa = OCR,
        Camera = Photo,
        Operation = 11,
    }
}
