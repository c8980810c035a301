/*
 * String keys that name notification contexts for collection changes; each one is a fixed
 * lowercase literal.
 */
namespace PelviDor.Mobile.Libraries.Interfaces.Common.CollectionChanges
{
    public static class NotificationCollectionChangedContexts
    {
        public const string AllServices = "allservices";
        public const string Credentials = "credentials";
        public const string Citibox = "citibox";
    }
}
