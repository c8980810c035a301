/*
 * Declares storage of a token and its expiry: setting takes an integer lifetime, while reading
 * returns an absolute expiry time, so implementations convert between them.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public interface ITokenHolder
    {
        Task<(string Token, DateTime ExpiresAt)> GetTokenAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task SetTokenAsync(string token, int expiresIn, CancellationToken cancellationToken = default(CancellationToken));
    }
}
