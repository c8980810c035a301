namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are fixed at 0 and 1.
    /// </summary>
    public enum VolumesManagementEnum
    {
        PerService = 0,
        PerVolume = 1,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        Total = 2,
        AllBarcodes = 3,
        Active = 4,
        Multiple = 5,
        IndividualReading = 6,
        NoVolumes = 7,
        SelectVolumes = 8,
        PickedUp = 9,
        None = 10,
        VolumeCapture = 11,
        AllVolumesMustBeRead = 12,
        Collections = 13,
        VolumesNeeded = 14,
        VolumeOnEveryStage = 15,
        VolumeHandling = 16,
    }
}
