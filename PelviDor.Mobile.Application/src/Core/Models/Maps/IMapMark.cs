namespace PelviDor.Mobile.Application.Core.Models.Maps
{
    /// <summary>
    /// An abstract interface for a point in a map
    /// </summary>
    public interface IMapMark
    {
        /// <summary>
        /// Mark latitud
        /// </summary>
        double? Latitud { get; set; }

        /// <summary>
        /// Mark longitud
        /// </summary>
        double? Longitud { get; set; }
    }
}
