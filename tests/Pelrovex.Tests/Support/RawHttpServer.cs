using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Pelrovex.Tests.Support;

/// <summary>
/// A loopback HTTP server for replies that the service stand-in never gives: each request's head
/// goes to the test's function, whose raw HTTP reply is sent back before the connection closes.
/// </summary>
public sealed class RawHttpServer : IDisposable
{
    private readonly TcpListener _listener = new(IPAddress.Loopback, 0);

    public RawHttpServer(Func<string, string> reply)
    {
        _listener.Start();
        Uri = new Uri($"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}/");
        _ = Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await _listener.AcceptTcpClientAsync(); }
                catch (Exception e) when (e is SocketException or ObjectDisposedException) { return; }
                _ = Task.Run(() => Serve(client, reply));
            }
        });
    }

    public Uri Uri { get; }

    private static void Serve(TcpClient client, Func<string, string> reply)
    {
        using (client)
        {
            var stream = client.GetStream();
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n") && stream.ReadByte() is var next and >= 0)
                head.Append((char)next);
            var length = head.ToString().Split("\r\n")
                .Where(line => line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                .Select(line => int.Parse(line[15..])).FirstOrDefault();
            stream.ReadExactly(new byte[length]);
            stream.Write(Encoding.UTF8.GetBytes(reply(head.ToString())));
        }
    }

    public void Dispose() => _listener.Stop();
}
