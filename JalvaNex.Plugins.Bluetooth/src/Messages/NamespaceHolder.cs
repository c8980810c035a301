namespace JalvaNex.Plugins.Bluetooth.Messages
{
    /// <summary>
    /// Written for this project: callers import this namespace (using directives of the first
    /// commit, 013 Views/SimpleHostView.cs) but use nothing from it; this type only makes the
    /// namespace exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
