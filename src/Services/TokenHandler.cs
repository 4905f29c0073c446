using System;
using System.Text;
using Models;
using SimpleJSON;

namespace Services
{
    /// <summary>
    /// Reads the user out of the backend's JWT (header.payload.signature, base64url). The
    /// signature is the server's business and is not checked here.
    /// </summary>
    public static class TokenHandler
    {
        /// <summary>
        /// The user the payload's claims describe (email, fullName, role, publicOrg, exp), with
        /// the token itself; null when the token is not a JWT with a JSON object payload.
        /// </summary>
        public static User TokenToUser(string token)
        {
            if (string.IsNullOrEmpty(token))
            {
                return null;
            }
            string[] parts = token.Split('.');
            if (parts.Length != 3)
            {
                return null;
            }
            JSONNode claims;
            try
            {
                claims = JSON.Parse(DecodeBase64Url(parts[1]));
            }
            catch (Exception)
            {
                return null;
            }
            if (claims == null || claims.AsObject == null)
            {
                return null;
            }
            return new User
            {
                token = token,
                email = claims["email"].Value,
                fullName = claims["fullName"].Value,
                role = claims["role"].Value,
                publicOrg = claims["publicOrg"],
                exp = (long)(double)claims["exp"]
            };
        }

        /// <summary>
        /// True for a user with a token that has not expired yet.
        /// </summary>
        public static bool IsAuthenticated(User user)
        {
            return user != null
                && !string.IsNullOrEmpty(user.token)
                && user.exp > DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        private static string DecodeBase64Url(string text)
        {
            string base64 = text.Replace('-', '+').Replace('_', '/');
            base64 = base64.PadRight(base64.Length + (4 - base64.Length % 4) % 4, '=');
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64));
        }
    }
}
