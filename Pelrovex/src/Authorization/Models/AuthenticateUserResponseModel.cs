/*
 * Carries a JWT and refresh token, the pair ITicket also stores.
 */
namespace Pelrovex.Authorization.Models
{
    public sealed class AuthenticateUserResponseModel
    {
        public string JsonWebToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
