/*
 * Checks the signed login tokens. LoginToken.Create builds a token from a user id, a Unix
 * timestamp in seconds and a secret. MiniTokenValidator.Validate returns whether the token is
 * valid and outputs its user id. The tests cover acceptance, a wrong secret, age and payload
 * shape.
 */
using System;
using System.Text;
using Xunit;

public class MiniTokenValidatorTests
{
    /// <summary>
    /// The secret is internal so that the server and sign-in tests sign and check with the same
    /// value.
    /// </summary>
    internal const string Secret = "c2LidsB2DPMjcx07CHH0ko7sgmb3UFKhMqU2BSA1GSu=";

    internal static string MakeToken(string userId, long timestamp, string secret = Secret) => LoginToken.Create(userId, timestamp, secret);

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
        // A token signed with a different secret is refused, and the out user id is null.
        Assert.False(MiniTokenValidator.Validate(MakeToken("alice", Now, other), Secret, out string userId));
        Assert.Null(userId);
    }

    [Fact]
    public void RefusesATokenOlderThanFiveMinutes()
    {
        // A token 290 seconds old passes and one 310 seconds old fails, so the limit lies between
        // them, at the five minutes in the test's name.
        Assert.True(MiniTokenValidator.Validate(MakeToken("alice", Now - 290), Secret, out _));
        Assert.False(MiniTokenValidator.Validate(MakeToken("alice", Now - 310), Secret, out _));
    }

    [Fact]
    public void RefusesAPayloadThatIsNotThreeParts()
    {
        // A dot in the user id makes four parts.
        Assert.False(MiniTokenValidator.Validate(MakeToken("al.ice", Now), Secret, out _));
        // Plain Base64 of a dot-separated text with no signature part is refused as well.
        Assert.False(MiniTokenValidator.Validate(Convert.ToBase64String(Encoding.UTF8.GetBytes("alice.123")), Secret, out _));
    }
}
