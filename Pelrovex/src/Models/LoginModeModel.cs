/*
 * Logs a user in by authorizing the ticket's credentials through the application's auth provider
 * and then impersonating that user. The returned object is the shared current application with its
 * Ticket set.
 */
using System.Net;
using System.Threading.Tasks;
using Pelrovex.AppContext;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Authorization.Tickets;
using Pelrovex.Options;

namespace Pelrovex.Models
{
    public class LoginModeModel : ILoginModeModel
    {
        private readonly IUserImpersonator _userImpersonator;

        public LoginModeModel(IUserImpersonator userImpersonator)
        {
            _userImpersonator = userImpersonator;
        }

        public async Task<IApplication> Login(ServiceType serviceType, ITicket ticket)
        {
            var application = CurrentContext.Application;
            application.Ticket = await application.AuthProvider.Authorize(serviceType, application.GlobalSettings,
                new NetworkCredential(ticket.UserName, ticket.Password));
            // Ticket is already stored when Impersonate runs, and any failure clears it before
            // rethrowing, so a half-finished login leaves no ticket behind. If Authorize itself
            // throws, Ticket keeps its previous value.
            try
            {
                await _userImpersonator.Impersonate();
            }
            catch
            {
                // Без данных пользователя вход не состоялся
                application.Ticket = null;
                throw;
            }

            return application;
        }
    }
}
