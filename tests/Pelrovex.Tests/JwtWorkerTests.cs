/*
 * Checks that JwtWorker measures a token's lifetime as its expiry minus its not-before time, and
 * that null or unparsable input yields TimeSpan.Zero instead of an exception.
 */
using System.IdentityModel.Tokens.Jwt;
using Jalrorex.Jwt;
using Xunit;

namespace Pelrovex.Tests;

public class JwtWorkerTests
{
    [Fact]
    public void LiveTimeIsExpiryLessNotBefore()
    {
        var notBefore = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);
        // The token is unsigned; only its nbf and exp claims matter here.
        var token = new JwtSecurityTokenHandler().WriteToken(
            new JwtSecurityToken(notBefore: notBefore, expires: notBefore.AddMinutes(15)));

        Assert.Equal(TimeSpan.FromMinutes(15), new JwtWorker().GetJsonWebTokenLiveTime(token));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("not-a-token")]
    public void UnreadableTokenHasZeroLiveTime(string? token)
    {
        Assert.Equal(TimeSpan.Zero, new JwtWorker().GetJsonWebTokenLiveTime(token));
    }
}
