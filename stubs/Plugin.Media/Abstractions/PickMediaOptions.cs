// Stand-in for Plugin.Media written for this project: options of a pick from the gallery.
namespace Plugin.Media.Abstractions
{
    public class PickMediaOptions
    {
    }
}
