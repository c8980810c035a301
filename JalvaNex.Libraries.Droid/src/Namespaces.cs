// JalvaNex.Libraries.Droid, written for this project: namespaces that the app imports but from which
// it uses no type (the library's other classes there are not called by this project). A namespace
// only exists in an assembly through a type, so each holds an internal marker.
namespace JalvaNex.Libraries.Droid.Messages
{
    internal static class NamespaceMarker
    {
    }
}

namespace JalvaNex.Libraries.Droid.Mappings
{
    internal static class NamespaceMarker
    {
    }
}

namespace JalvaNex.Libraries.Droid.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace JalvaNex.Libraries.Droid.Text.Style
{
    internal static class NamespaceMarker
    {
    }
}

namespace JalvaNex.Libraries.Droid.Support.V7.Services.BarcodeOutputActivity
{
    internal static class NamespaceMarker
    {
    }
}

namespace JalvaNex.Libraries.Droid.Support.V7.Components.Attributes.ItemTemplateSelectors.Validation
{
    internal static class NamespaceMarker
    {
    }
}
