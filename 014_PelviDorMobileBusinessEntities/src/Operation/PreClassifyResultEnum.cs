namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Unloaded is 0, so it is the default value of an unset field.
    /// </summary>
    public enum PreClassifyResultEnum
    {
        Unloaded, // No se ha actualizado nada todavia
        Correct, // La mercancia es correcta
        Relabel, // La mercancia necesita etiquetado
        PassThroughPlatform, // Se ha marcado cambio CP/Plataforma
    }
}
