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

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        NO_CARGADO = 4,
        CORRECTO = 5,
        REETIQUETAR = 6,
        PASO_POR_PLATAFORMA = 7,
        FranchiseNotAllowed = 8,
        ImportOutsideLaunchScan = 9,
        WrongDestination = 10,
        Ok = 11,
        NotExists = 12,
        Error = 13,
    }
}
