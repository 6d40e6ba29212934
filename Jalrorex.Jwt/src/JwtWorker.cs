/*
 * Parses a JWT token without checking its signature and returns the span between its valid-from
 * and valid-to times.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
namespace Jalrorex.Jwt
{
    public class JwtWorker : IJwtWorker
    {
        public TimeSpan GetJsonWebTokenLiveTime(string token)
        {
            var handler = new JwtSecurityTokenHandler();
            try
            {
                var jwtSecurityToken = handler.ReadJwtToken(token);
                return jwtSecurityToken.ValidTo - jwtSecurityToken.ValidFrom;
            }
            catch
            {
                // Any read failure, such as a null or malformed token, gives a zero span instead
                // of an exception.
                return TimeSpan.Zero;
            }
        }
    }
}
