/*
 * Declares classifying a token and its expiry time as valid, expired or absent.
 */
using System;

namespace PelviDor.Mobile.Plugins.Courier.Authorization
{
    public interface ITokenValidator
    {
        TokenStateEnum ValidateToken(string token, DateTime expiresAt);
    }

    public enum TokenStateEnum
    {
        Valid,
        IsExpired,
        DoesNotExist
    }
}
