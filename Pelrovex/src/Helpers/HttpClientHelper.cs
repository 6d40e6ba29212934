/*
 * Sends requests to the cloud services through one shared HttpClient and returns either the raw
 * body or a model read from XML. Each public method hands SendAsync a factory rather than a
 * request, because a request message cannot be sent twice: after a Client-mode 401, SendAsync
 * refreshes the token once and builds a new request for the retry. Authorize chooses the header
 * from the mode and the current ticket, and BuildUri appends escaped query arguments. An XML body
 * with an Error root is read by ReadError; ReadSuccessBody turns it into an exception, while
 * GetAsync returns it in HttpResponseResult.Error.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Cysabex.WebSocketCommands;
using Pelrovex.AppContext;
using Pelrovex.Common.Enums;
using Pelrovex.Common.Helpers;
using Pelrovex.DataContracts.Data;
using Pelrovex.Exceptions;

namespace Pelrovex.Helpers
{
    /// <summary>
    /// Ответ сервиса: модель при успехе, иначе ошибка
    /// </summary>
    public class HttpResponseResult<T>
    {
        /// <summary>
        /// GetAsync sets exactly one of Model and Error; the other stays at its default.
        /// </summary>
        public T Model { get; set; }

        public ErrorStucturedDTO Error { get; set; }
    }

    /// <summary>
    /// Запросы к сервисам облака. Режим приложения определяет авторизацию запроса:
    /// Client - токен из <see cref="HttpExtensions"/> (при 401 один раз обновляется),
    /// Cloud и Enterprise - логин и пароль билета, Rdp - системный токен с логином,
    /// без режима - без авторизации.
    /// </summary>
    public static class HttpClientHelper
    {
        /// <summary>
        /// Authorization is set on each request, not on this shared client.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        /// <summary>
        /// Идёт обновление токена: запросы самого обновления не обновляют токен повторно
        /// </summary>
        private static readonly AsyncLocal<bool> Refreshing = new AsyncLocal<bool>();

        /// <summary>
        /// The default null mode sends without authorization and never triggers a refresh.
        /// </summary>
        public static async Task<string> GetAsStringAsync(Uri uri, NameValueCollection query = null, AppModes? mode = null)
        {
            using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, BuildUri(uri, query)), mode, true);
            return await ReadSuccessBody(response);
        }

        public static async Task<string> PostAsStringAsync(Uri uri, string body, string contentType, AppModes? mode)
        {
            using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Post, uri)
            {
                Content = new StringContent(body, Encoding.UTF8, contentType)
            }, mode, true);
            return await ReadSuccessBody(response);
        }

        /// <summary>
        /// Отправляет запрос с токеном клиента ровно один раз, без обновления токена
        /// </summary>
        /// <returns>Тело ответа, пустая строка при неуспешном ответе</returns>
        public static async Task<string> GetAsStringWithSingleSendAsync(Uri uri, NameValueCollection query)
        {
            using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, BuildUri(uri, query)), AppModes.Client, false);
            // A failed response gives an empty string instead of an exception, and a 401 is not
            // retried.
            return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : string.Empty;
        }

        /// <summary>
        /// Читает XML-ответ в модель; тело &lt;Error&gt; или неуспешный статус дают Error
        /// </summary>
        public static async Task<HttpResponseResult<T>> GetAsync<T>(Uri uri, NameValueCollection query, AppModes? mode)
        {
            using var response = await SendAsync(() => new HttpRequestMessage(HttpMethod.Get, BuildUri(uri, query)), mode, true);
            var body = await response.Content.ReadAsStringAsync();
            // An Error body counts as failure even when the status is a success.
            var error = ReadError(body);

            if (error == null && response.IsSuccessStatusCode)
            {
                using var reader = new StringReader(body);
                // A new serializer is made on each call, and the body's root must match T's XML
                // root, e.g. Result for TerminalServerUserRdpSessionsTableDTO; otherwise
                // Deserialize throws InvalidOperationException.
                return new HttpResponseResult<T> { Model = (T)new XmlSerializer(typeof(T)).Deserialize(reader) };
            }

            // With no parsed error the description is the raw body, or the reason phrase when the
            // body is empty; a Code of 0 takes the HTTP status, e.g. 404.
            error ??= new ErrorStucturedDTO { Description = string.IsNullOrEmpty(body) ? response.ReasonPhrase : body };
            if (error.Code == 0)
                error.Code = (int)response.StatusCode;
            return new HttpResponseResult<T> { Error = error };
        }

        private static async Task<HttpResponseMessage> SendAsync(Func<HttpRequestMessage> createRequest, AppModes? mode, bool refreshOnUnauthorized)
        {
            var response = await Client.SendAsync(Authorize(createRequest(), mode));

            // The response is returned as it is unless all of these hold: status 401, Client mode,
            // the caller allows a refresh, and this flow is not already refreshing.
            if (response.StatusCode != HttpStatusCode.Unauthorized || mode != AppModes.Client || !refreshOnUnauthorized || Refreshing.Value)
                return response;

            bool refreshed;
            Refreshing.Value = true;
            try
            {
                // The refresh may send its own requests through this helper; the flag stops them
                // from refreshing again.
                refreshed = await CurrentContext.Application.AuthProvider
                    .TryRefreshExpiredAuthTokenForCurrentTicket(CurrentContext.Application.ServiceType);
            }
            finally
            {
                // Reset in finally, so a refresh that throws does not leave the flag set for this
                // flow.
                Refreshing.Value = false;
            }

            if (!refreshed)
                return response;

            // The 401 response is disposed and the factory builds a new request; the retry's
            // response is returned whatever its status, so there are at most two sends.
            response.Dispose();
            return await Client.SendAsync(Authorize(createRequest(), mode));
        }

        private static HttpRequestMessage Authorize(HttpRequestMessage request, AppModes? mode)
        {
            // Before sign-in (the update check) there is no ticket: the request goes without authorisation.
            switch (mode != AppModes.Client && CurrentContext.Application?.Ticket == null ? null : mode)
            {
                // Client mode uses the stored token and ignores the ticket; with an empty token no
                // header is added.
                case AppModes.Client when !string.IsNullOrEmpty(HttpExtensions.AuthenticationJsonWebToken):
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", HttpExtensions.AuthenticationJsonWebToken);
                    break;
                case AppModes.Cloud:
                case AppModes.Enterprise:
                    var ticket = CurrentContext.Application.Ticket;
                    // The value is Base64 of UTF-8 "user:password", e.g. "u:p" gives dTpw.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
                        Convert.ToBase64String(Encoding.UTF8.GetBytes($"{ticket.UserName}:{ticket.Password}")));
                    break;
                case AppModes.Rdp:
                    // The value is the WebSocketConstants prefix followed directly by the ticket's
                    // user name.
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer",
                        WebSocketConstants.InternalSystemTokenWithLoginPrefix + CurrentContext.Application.Ticket.UserName);
                    break;
            }

            return request;
        }

        private static Uri BuildUri(Uri uri, NameValueCollection query)
        {
            // A null or empty query leaves the URI unchanged.
            if (query == null || query.Count == 0)
                return uri;

            var arguments = string.Join("&", query.AllKeys.Select(key =>
                $"{Uri.EscapeDataString(key)}={Uri.EscapeDataString(query[key] ?? string.Empty)}"));
            var builder = new UriBuilder(uri);
            // An existing query is kept and the new arguments follow it, e.g. ?a=1 plus b="x y"
            // gives ?a=1&b=x%20y; a null value sends "key=", and a key added several times sends
            // its values joined with commas.
            builder.Query = string.IsNullOrEmpty(builder.Query) ? arguments : builder.Query.TrimStart('?') + "&" + arguments;
            return builder.Uri;
        }

        /// <summary>
        /// Тело успешного ответа; 403 и 400 становятся исключениями с сообщением сервиса
        /// </summary>
        private static async Task<string> ReadSuccessBody(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
                return body;

            // The message comes from the Error description first, then the raw body, then the
            // reason phrase.
            var message = ReadError(body)?.Description ?? (string.IsNullOrEmpty(body) ? response.ReasonPhrase : body);
            // 403 maps to AccessDeniedException and 400 to ModelValidationException; any other
            // status gives HttpRequestException carrying the status, e.g. "500 Internal Server
            // Error: …".
            throw response.StatusCode switch
            {
                HttpStatusCode.Forbidden => new AccessDeniedException(message),
                HttpStatusCode.BadRequest => new ModelValidationException(message),
                _ => new HttpRequestException($"{(int)response.StatusCode} {response.ReasonPhrase}: {message}", null, response.StatusCode)
            };
        }

        /// <summary>
        /// Ошибка сервиса, если тело ответа - XML с корнем Error
        /// </summary>
        private static ErrorStucturedDTO ReadError(string body)
        {
            // Only bodies that start with '<' after leading whitespace are tried as XML; JSON or
            // plain text gives null.
            if (string.IsNullOrWhiteSpace(body) || !body.TrimStart().StartsWith("<"))
                return null;

            try
            {
                using var reader = XmlReader.Create(new StringReader(body));
                var serializer = new XmlSerializer(typeof(ErrorStucturedDTO));
                // CanDeserialize checks that the root element fits ErrorStucturedDTO, so other
                // XML, such as a normal model, gives null instead of throwing.
                return serializer.CanDeserialize(reader) ? (ErrorStucturedDTO)serializer.Deserialize(reader) : null;
            }
            catch (XmlException)
            {
                // Malformed XML counts as no error, and the caller falls back to the raw body.
                return null;
            }
        }
    }
}
