using System;

namespace PelviDor.Mobile.Libraries.Interfaces.Resources.Remote
{
    /// <summary>
    /// The server answered 401: the request's credentials were refused.
    /// </summary>
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException(string message) : base(message)
        {
        }
    }
}
