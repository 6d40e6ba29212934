/*
 * Exposes a get-only HttpClient; implementations decide how it is created.
 */
using System.Net.Http;

namespace Pelrovex.Services
{
    public interface ICoreProvider
    {
        HttpClient Client { get; }
    }
}
