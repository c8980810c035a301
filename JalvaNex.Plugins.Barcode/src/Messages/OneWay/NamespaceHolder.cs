namespace JalvaNex.Plugins.Barcode.Messages.OneWay
{
    /// <summary>
    /// Written for this project: callers import this namespace (using directives of the first
    /// commit, 013 Views/Base/PelviDorActivityView.cs) but use nothing from it; this type only makes
    /// the namespace exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
