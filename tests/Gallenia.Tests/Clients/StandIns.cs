using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;

namespace Gallenia.Tests.Clients;

/// <summary>The stand-ins (camera relay and agent) started by `stubs/run stand-ins` on free loopback ports, with
/// the environment they print; stopped with SIGTERM so the script stops them and removes their folder.</summary>
public sealed class StandIns : IAsyncLifetime
{
    /// <summary>The clients' test classes share one start of the stand-ins.</summary>
    [CollectionDefinition(nameof(StandIns))]
    public sealed class Shared : ICollectionFixture<StandIns>;

    private Process? _run;
    public Dictionary<string, string> Env { get; } = [];

    public async Task InitializeAsync()
    {
        var root = Root();
        var psi = new ProcessStartInfo(Path.Combine(root, "stubs", "run"), "stand-ins") { WorkingDirectory = root, RedirectStandardOutput = true };
        foreach (var name in new[] { "GALLENIA_AGENT_PORT", "GALLENIA_AGENT_TLS_PORT", "GALLENIA_RELAY_PORT", "GALLENIA_P2P_ECHO_PORT", "GALLENIA_STUB_DISCOVERY_PORT" })
            psi.Environment[name] = FreePort().ToString();
        _run = Process.Start(psi)!;
        using var start = new CancellationTokenSource(TimeSpan.FromMinutes(3));
        while (await _run.StandardOutput.ReadLineAsync(start.Token) is { } line)
            if (line.StartsWith("stand-ins up:") && line.Split(' ').Last() is var envFile)
            {
                foreach (var export in File.ReadAllLines(envFile))
                    if (export["export ".Length..].Split('=', 2) is [var key, var value]) Env[key] = value;
                return;
            }
        throw new InvalidOperationException("stubs/run stand-ins did not start");
    }

    public async Task DisposeAsync()
    {
        if (_run is null) return;
        using (var kill = Process.Start("kill", ["-TERM", _run.Id.ToString()])) await kill.WaitForExitAsync();
        await _run.WaitForExitAsync();
    }

    /// <summary>The checkout this file was built from (the test binary may live in GALLENIA_BUILD_ROOT).</summary>
    private static string Root([CallerFilePath] string file = "")
    {
        var dir = Path.GetDirectoryName(file)!;
        while (!File.Exists(Path.Combine(dir, "Gallenia.slnx"))) dir = Path.GetDirectoryName(dir)!;
        return dir;
    }

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }
}
