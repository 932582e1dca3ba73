using Gallenia.Device.UI.Windows;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Tests.Viewer;

[Collection(TestApp.OffTheSession)]
public class SavedServersTests
{
    /// <summary>A saved server that comes back with another key waits for a person (the trust dialog) instead of
    /// retrying as if it were unreachable.</summary>
    [Fact]
    public async Task ASavedServerWhoseKeyChangedWaitsForAPerson()
    {
        using var device = new LoopbackDevice();
        var entry = new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Method = "ip", Address = $"localhost:{device.Port}", Username = "admin", Remember = true };
        Gallenia.Device.UI.Windows.MultiServer.ServerStore.SavePassword(entry.Id, "right");
        ServerAddress.TryParse(entry.Address, out var server);
        using (var connection = new ViewerConnection(server!))
        {
            await connection.SignInAsync("admin", "right", CancellationToken.None);
            connection.Tls.CommitFirstUse();
        }
        device.Certificate = LoopbackDevice.Load(ViewerTestData.SelfSigned("localhost"));

        using var session = new Gallenia.Device.UI.Windows.MultiServer.ServerSession(entry);
        await Task.WhenAny(session.ReconnectAsync(), Task.Delay(10000));

        Assert.Equal(Gallenia.Device.UI.Windows.MultiServer.ServerState.KeyChanged, session.State);
        Assert.Null(session.NextAttempt);
    }

    [Fact]
    public async Task UnreachableServerRetriesOnTheBackoffSchedule()
    {
        var entry = new ServerEntry { Method = "ip", Address = "127.0.0.1:1", Username = "admin", Remember = true };
        ServerStore.SavePassword(entry.Id, "secret");
        using var session = new ServerSession(entry);
        _ = session.ReconnectAsync();
        for (var i = 0; i < 200 && session.State != ServerState.Offline; i++) await Task.Delay(50);
        Assert.Equal(ServerState.Offline, session.State);
        Assert.Equal("err.unreachable", session.Detail);
        // The first retry waits 2 s plus up to a second of jitter.
        var wait = session.NextAttempt!.Value - DateTimeOffset.Now;
        Assert.InRange(wait.TotalSeconds, 1, 3.1);
    }
}
