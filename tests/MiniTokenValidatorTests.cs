using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

public class MiniTokenValidatorTests
{
    internal const string Secret = "c2VjcmV0LWZvci10ZXN0cy1vbmx5LTAxMjM0NTY3ODk=";

    private static string Base64Url(byte[] bytes) => Convert.ToBase64String(bytes).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    /// <summary>
    /// A token in the validator's form: base64url of "user.timestamp.signature".
    /// </summary>
    internal static string MakeToken(string userId, long timestamp, string secret = Secret)
    {
        string message = userId + "." + timestamp;
        using var hmac = new HMACSHA256(Convert.FromBase64String(secret));
        string signature = Base64Url(hmac.ComputeHash(Encoding.UTF8.GetBytes(message)));
        return Base64Url(Encoding.UTF8.GetBytes(message + "." + signature));
    }

    private static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    [Fact]
    public void AcceptsAFreshTokenAndGivesItsUser()
    {
        Assert.True(MiniTokenValidator.Validate(MakeToken("alice", Now), Secret, out string userId));
        Assert.Equal("alice", userId);
    }

    [Fact]
    public void RefusesATokenSignedWithAnotherSecret()
    {
        string other = Convert.ToBase64String(Encoding.UTF8.GetBytes("another-secret-entirely-000000"));
        Assert.False(MiniTokenValidator.Validate(MakeToken("alice", Now, other), Secret, out string userId));
        Assert.Null(userId);
    }

    [Fact]
    public void RefusesATokenOlderThanFiveMinutes()
    {
        Assert.True(MiniTokenValidator.Validate(MakeToken("alice", Now - 290), Secret, out _));
        Assert.False(MiniTokenValidator.Validate(MakeToken("alice", Now - 310), Secret, out _));
    }

    [Fact]
    public void RefusesAPayloadThatIsNotThreeParts()
    {
        // A dot in the user id makes four parts.
        Assert.False(MiniTokenValidator.Validate(MakeToken("al.ice", Now), Secret, out _));
        Assert.False(MiniTokenValidator.Validate(Base64Url(Encoding.UTF8.GetBytes("alice.123")), Secret, out _));
    }
}
