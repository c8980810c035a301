using System;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    /// <summary>
    /// Checks presence and expiry only, with no margin before expiry.
    /// </summary>
    public class TokenValidator: ITokenValidator
    {
        /// <summary>
        /// Validates a token based on if it is expired or doesn't exists
        /// </summary>
        /// <param name="token">Token to validate</param>
        /// <param name="expiresAt">Time when the token expires</param>
        /// <returns>Token state</returns>
        public TokenStateEnum ValidateToken(string token, DateTime expiresAt)
        {
            // Whitespace counts as missing, the same as the empty default from TokenHolder.
            if (string.IsNullOrWhiteSpace(token))
            {
                return TokenStateEnum.DoesNotExist;
            }
            // Equality counts as expired, so a token expiring at exactly this moment is refreshed.
            if (DateTime.Now >= expiresAt)
            {
                return TokenStateEnum.IsExpired;
            }
            return TokenStateEnum.Valid;
        }
    }
}
