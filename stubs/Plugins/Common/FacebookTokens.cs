// Stand-in helper shared by the Facebook and Cognito stand-ins (no vendor of its own): the access tokens that the
// Facebook stand-in issues name the user they were issued to, so the Cognito stand-in can tell which Facebook user
// a login token stands for (as the real Cognito service asks Facebook).
using System;
using System.Text;

namespace PluginStandIns
{
    internal static class FacebookTokens
    {
        const string Prefix = "EAAStandIn";

        internal static string Issue(string userId)
        {
            string user = Convert.ToBase64String(Encoding.UTF8.GetBytes(userId)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            return Prefix + "." + user + "." + Guid.NewGuid().ToString("N");
        }

        // The user id behind a token this stand-in issued, or null for any other string.
        internal static string UserIdOf(string token)
        {
            if (string.IsNullOrEmpty(token)) return null;
            string[] parts = token.Split('.');
            if (parts.Length != 3 || parts[0] != Prefix || parts[2].Length != 32) return null;
            string b64 = parts[1].Replace('-', '+').Replace('_', '/');
            b64 = b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '=');
            try
            {
                string id = Encoding.UTF8.GetString(Convert.FromBase64String(b64));
                return id.Length > 0 ? id : null;
            }
            catch (FormatException) { return null; }
        }
    }
}
