/*
 * Checks a signed login token and yields its user id only when the token passes. The token is
 * Base64Url text that decodes to "userId.timestamp.signature". The timestamp must parse as a whole
 * number of Unix seconds no more than 300 seconds in the past. The signature must equal the
 * Base64Url form of the HMAC-SHA256 of "userId.timestamp", keyed with the decoded secret.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class MiniTokenValidator
{
    public static bool Validate(string token, string base64Secret, out string userId)
    {
        // userId stays null on every rejection, and any exception, such as bad Base64 in the token
        // or the secret, also returns false.
        userId = null;

        try
        {
            byte[] rawBytes = Base64UrlDecode(token);
            string payload = Encoding.UTF8.GetString(rawBytes);

            // payload = userId.timestamp.signature
            string[] parts = payload.Split('.');
            if (parts.Length != 3)
                return false;

            string uid = parts[0];
            string ts = parts[1];
            string sig = parts[2];

            // Timestamp cek
            if (!long.TryParse(ts, out long t))
                return false;

            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            const int tolerance = 300; // 5 dk

            // Example: a token stamped 1000 is accepted at now 1300, since 1300 < 1300 is false,
            // and rejected at 1301.
            if (t + tolerance < now)
                return false;

            // HMAC doğrulama
            byte[] secretBytes = Convert.FromBase64String(base64Secret);

            string message = uid + "." + ts;

            using var hmac = new HMACSHA256(secretBytes);

            string expected = Base64UrlEncode(
                hmac.ComputeHash(Encoding.UTF8.GetBytes(message))
            );

            if (expected != sig)
                return false;

            userId = uid;
            return true;
        }
        catch
        {
            return false;
        }
    }

    // --- Helpers ---

    static string Base64UrlEncode(byte[] bytes)
    {
        return Convert.ToBase64String(bytes)
            .TrimEnd('=')
            .Replace('+', '-')
            .Replace('/', '_');
    }

    static byte[] Base64UrlDecode(string str)
    {
        string s = str.Replace('-', '+').Replace('_', '/');

        // Restores the padding the encoder drops: a length of 2 mod 4 gets "==" and 3 gets "="; a
        // remainder of 1 reaches FromBase64String unchanged and throws.
        switch (s.Length % 4)
        {
            case 2: s += "=="; break;
            case 3: s += "="; break;
        }

        return Convert.FromBase64String(s);
    }
}
