/*
 * The same two token fields as the response model, without the success flag.
 */
namespace Pelrovex.Authorization.Models
{
    public class RefreshAccessTokenRequestModel
    {
        public string JsonWebToken { get; set; }
        public string RefreshToken { get; set; }
    }
}
