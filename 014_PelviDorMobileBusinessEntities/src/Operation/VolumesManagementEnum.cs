namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are fixed at 0 and 1.
    /// </summary>
    public enum VolumesManagementEnum
    {
        PerService = 0,
        PerVolume = 1
    }
}
