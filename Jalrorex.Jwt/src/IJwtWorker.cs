/*
 * Contract for finding how long a JWT token stays valid.
 */
using System;

namespace Jalrorex.Jwt
{
    public interface IJwtWorker
    {
        TimeSpan GetJsonWebTokenLiveTime(string token);
    }
}
