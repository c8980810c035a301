using System;

namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Remote
{
    /// <summary>
    /// The server answered 403: the user may not do what the request asks.
    /// </summary>
    public class ForbiddenException : Exception
    {
        public ForbiddenException(string message) : base(message)
        {
        }
    }
}
