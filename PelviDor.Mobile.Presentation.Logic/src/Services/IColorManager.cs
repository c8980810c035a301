/*
 * Looks up a color configuration by its key string.
 */
namespace PelviDor.Mobile.Presentation.Logic.Services {
    public interface IColorManager {
        Common.ColorConfiguration GetColorConfiguration(string configurationKey);
    }
}
