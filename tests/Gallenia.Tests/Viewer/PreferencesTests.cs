using Gallenia.Device.UI.Windows;

namespace Gallenia.Tests.Viewer;

[Collection(TestApp.OffTheSession)]
public class PreferencesTests
{
    [Fact]
    public async Task DownloadsGoToTheChosenFolderUnderAFreeName()
    {
        using var device = new LoopbackDevice();
        var platform = new ViewerPlatform();
        ServerAddress.TryParse($"localhost:{device.Port}", out var address);
        var connection = new ViewerConnection(address!);
        var login = (await connection.SignInAsync("admin", "right", CancellationToken.None)).Login!;
        var session = platform.Hub.Adopt(new Gallenia.Device.UI.Windows.MultiServer.ServerEntry { Address = address!.Display }, connection, login);
        var folder = Directory.CreateTempSubdirectory("gallenia-downloads-").FullName;
        platform.WritePreference("downloadFolder", folder);
        try
        {
            Assert.Equal(folder, platform.DownloadFolder);
            var first = await platform.DownloadToFolderAsync("/api/web/exports/clip", "Gallenia-clip.mp4", null, CancellationToken.None);
            var second = await platform.DownloadToFolderAsync("/api/web/exports/clip", "Gallenia-clip.mp4", null, CancellationToken.None);
            Assert.Equal(Path.Combine(folder, "Gallenia-clip.mp4"), first);
            Assert.Equal(Path.Combine(folder, "Gallenia-clip (2).mp4"), second);
            Assert.Equal("clip-bytes", await File.ReadAllTextAsync(second));
        }
        finally
        {
            platform.WritePreference("downloadFolder", "");
            session.Dispose();
            Directory.Delete(folder, true);
        }
    }
}
