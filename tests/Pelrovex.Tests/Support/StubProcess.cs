using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Pelrovex.Tests.Support;

/// <summary>
/// Runs a built stub program from stubs/ (dotnet stubs/Name/bin/Config/net10.0/Name.dll args) as a
/// separate process; Start returns once its port accepts connections, Dispose kills it.
/// </summary>
public sealed class StubProcess : IDisposable
{
    private readonly Process _process;
    private readonly StringBuilder _output = new();

    private StubProcess(Process process) => _process = process;

    /// <summary>Everything the stub has written so far.</summary>
    public string Output { get { lock (_output) return _output.ToString(); } }

    public static StubProcess Start(string name, int port, params string[] args)
    {
        var bin = System.AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
        var root = RepoRoot;
        // The test output path is .../bin/<Configuration>/<tfm>/, so the configuration is two levels up.
        var configuration = Path.GetFileName(Path.GetDirectoryName(bin));
        var dll = Path.Combine(root, "stubs", name, "bin", configuration, "net10.0", name + ".dll");
        if (!File.Exists(dll))
            throw new FileNotFoundException("Stub is not built: " + dll, dll);

        // Under dotnet test the host that runs the tests is named by DOTNET_HOST_PATH.
        var host = Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";
        var info = new ProcessStartInfo(host) { RedirectStandardOutput = true, RedirectStandardError = true };
        info.ArgumentList.Add(dll);
        foreach (var arg in args)
            info.ArgumentList.Add(arg);
        var stub = new StubProcess(new Process { StartInfo = info });
        stub._process.OutputDataReceived += (_, e) => stub.Append(e.Data);
        stub._process.ErrorDataReceived += (_, e) => stub.Append(e.Data);
        stub._process.Start();
        stub._process.BeginOutputReadLine();
        stub._process.BeginErrorReadLine();

        var deadline = DateTime.UtcNow.AddSeconds(20);
        while (true)
        {
            if (stub._process.HasExited)
                throw new InvalidOperationException($"{name} exited with {stub._process.ExitCode}:\n{stub.Output}");
            try
            {
                using var client = new TcpClient();
                client.Connect(IPAddress.Loopback, port);
                return stub;
            }
            catch (SocketException) when (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(100);
            }
            catch (SocketException)
            {
                stub.Dispose();
                throw new TimeoutException($"{name} did not open port {port} in 20 s:\n{stub.Output}");
            }
        }
    }

    /// <summary>The checkout's root: the folder above the test output that holds Pelrovex.slnx.</summary>
    public static string RepoRoot
    {
        get
        {
            var root = System.AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "Pelrovex.slnx")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar)) ?? throw new InvalidOperationException("Pelrovex.slnx not found");
            return root;
        }
    }

    /// <summary>A loopback port that is free right now.</summary>
    public static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private void Append(string line)
    {
        if (line != null)
            lock (_output) _output.AppendLine(line);
    }

    public void Dispose()
    {
        try
        {
            if (!_process.HasExited)
            {
                _process.Kill(entireProcessTree: true);
                _process.WaitForExit(5000);
            }
        }
        catch (InvalidOperationException)
        {
            // already gone
        }
        _process.Dispose();
    }
}
