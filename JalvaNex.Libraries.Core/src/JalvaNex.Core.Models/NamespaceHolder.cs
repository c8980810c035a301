namespace JalvaNex.Core.Models
{
    /// <summary>
    /// Written for this project: callers import this namespace (using directives of the first
    /// commit) but use nothing from it; this type only makes the namespace exist.
    /// </summary>
    internal static class NamespaceHolder
    {
    }
}
