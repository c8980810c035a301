using System;

namespace PelviDor.Mobile.Business.Entities.Operation
{
    /// <summary>
    /// Values are bits, so Success and the path errors can be combined in one value.
    /// </summary>
    [Flags]
    public enum ImageSaveEnum
    {
        Success = 1,
        ErrorDefaultPath = 2,
        ErrorAlternativePath = 4,

        // Names the other parts use for this enum: a name set to another member stands for
        // that member (the callers set and read it under both names); the rest follow on.
        OK = Success,
        AllImagesSavedCorrectly = Success,
        NoPhotos = 0x20,
        NoResultSave = 0x40,
        Ok = Success,
        Error = 0x100,
        NotEnoughSpace = 0x200,
        DiskFull = 0x400,
        NoPathsAvailable = 0x800,
        UsingAlternativeSignaturePath = 0x1000,
        UsingAlternativeDestPath = 0x2000,
        PhotoCompleteWriteError = 0x4000,
        AllError = 0x8000,
        PartialError = 0x10000,
    }
}
