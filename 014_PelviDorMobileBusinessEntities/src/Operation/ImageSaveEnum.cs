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
        ErrorAlternativePath = 4
    }
}
