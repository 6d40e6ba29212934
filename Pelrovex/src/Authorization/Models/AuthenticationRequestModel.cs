/*
 * Carries a username and password, matching ITicket's credential fields.
 */
namespace Pelrovex.Authorization.Models
{
    public sealed class AuthenticationRequestModel
    {
        public string Username { get; set; }
        public string Password { get; set; }
    }
}
