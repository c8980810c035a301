/*
 * Persists the courier token and its absolute expiry time in the app's Preferences store and reads
 * them back. An absent token reads as an empty string and an absent expiry as the current time.
 * The validator treats these as missing and expired.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public class TokenHolder : ITokenHolder
    {
        public Task<(string Token, DateTime ExpiresAt)> GetTokenAsync(
            CancellationToken cancellationToken = default)
        {
            var token     = Preferences.Get("CourierToken", string.Empty);
            var expiresAt = Preferences.Get("CourierTokenExpiresIn", DateTime.Now);
            return Task.FromResult((Token: token, ExpiresAt: expiresAt));
        }

        public Task SetTokenAsync(string token, int expiresIn,
            CancellationToken cancellationToken = default)
        {
            Preferences.Set("CourierToken", token);
            Preferences.Set("CourierTokenExpiresIn", DateTime.Now.AddSeconds(expiresIn));
            return Task.FromResult(true);
        }
    }
}
