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
    }
}
