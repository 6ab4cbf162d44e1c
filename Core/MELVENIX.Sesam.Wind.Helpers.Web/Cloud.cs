using System;
using System.Text;
using Newtonsoft.Json.Linq;

namespace MELVENIX.Sesam.Wind.Helpers.Web
{
    /// <summary>
    /// Reads the claims of a sign-in access token (a JWT: header.payload.signature, base64url JSON).
    /// </summary>
    public static class Cloud
    {
        public static string UserNameFromToken(string accessToken)
        {
            var claims = Claims(accessToken);
            return (string)(claims["name"] ?? claims["upn"] ?? claims["unique_name"] ?? claims["preferred_username"]);
        }

        /// <summary>
        /// The token's expiry ("exp", seconds since 1970) in UTC.
        /// </summary>
        public static DateTime ValidToDateFromToken(string accessToken)
        {
            return DateTimeOffset.FromUnixTimeSeconds((long)Claims(accessToken)["exp"]).UtcDateTime;
        }

        private static JObject Claims(string accessToken)
        {
            var payload = accessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }
    }
}
