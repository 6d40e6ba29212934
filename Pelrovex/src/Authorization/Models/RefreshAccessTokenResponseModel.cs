/*
 * The same token pair as the request model, plus an IsSuccess flag.
 */
namespace Pelrovex.Authorization.Models
{
    public sealed class RefreshAccessTokenResponseModel
    {
        public string JsonWebToken { get; set; }
        public string RefreshToken { get; set; }
        public bool IsSuccess { get; set; }
    }
}
