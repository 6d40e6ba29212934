/*
 * String prefix kept as a const, so referencing assemblies compile its value into themselves.
 */
namespace Cysabex.WebSocketCommands
{
    public static class WebSocketConstants
    {
        public const string InternalSystemTokenWithLoginPrefix = "system_token_with_login_";
    }
}
