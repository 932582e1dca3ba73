using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Headless;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Storage;
using Gallenia.Tests.Shell;
using static Gallenia.Tests.Workspace.PlaybackTests;

namespace Gallenia.Tests.Storage;

public class StorageTests
{
    const string Disk = """[{"serial":"WD-00AB12","path":"/dev/sdb","devicePath":"/dev/sdb","model":"Disk","sizeBytes":1000000000000,"transport":"sata","hasData":true,"contents":["old"]}]""";

    [AvaloniaFact]
    public async Task ANewDiskIsPreparedOnlyAfterTheLastFourSerialCharactersAreTyped()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/disks", Disk);
        agent.Json("GET api/storage", "{}");
        var workspace = agent.Workspace();
        await workspace.RefreshStorageInventoryAsync(true);
        var disk = Assert.Single(workspace.NewDisks);

        workspace.OpenStoragePrepare(disk);
        workspace.EraseText = "ab12";
        Assert.False(workspace.CanConfirmStorage);
        workspace.EraseText = "AB12";
        Assert.True(workspace.CanConfirmStorage);
        await workspace.ConfirmStoragePrepareCommand.ExecuteAsync(null);
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/prepare") && call.Contains("/dev/sdb"));
    }

    [AvaloniaFact]
    public async Task AnOperatorMayNotPrepareADisk()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/disks", Disk);
        agent.Json("GET api/storage", "{}");
        var workspace = agent.Workspace("operator");
        await workspace.RefreshStorageInventoryAsync(true);

        workspace.OpenStoragePrepare(Assert.Single(workspace.NewDisks));

        Assert.False(workspace.StoragePrepareOpen);
    }

    // Job 21 (device-wide): the storage page shows the agent's when-full and retention without writing them back,
    // and its when-full buttons and retention choice save the policy.
    [AvaloniaFact]
    public async Task TheStoragePageSavesTheDeviceWideWhenFullAndRetention()
    {
        var agent = FakeAgent.Empty();
        agent.Json("GET api/storage", "{}");
        agent.Json("GET api/storage/policy", """{"whenFull":"stop","maxDays":30}""");
        var workspace = agent.Workspace();
        var window = new Window { Width = 1280, Height = 800, Content = new DisksPageView { DataContext = workspace } };
        window.Show();
        await workspace.ActivateAsync("storage");
        Dispatcher.UIThread.RunJobs();
        var retention = window.GetVisualDescendants().OfType<ComboBox>().Single(box => box.ItemsSource == workspace.RetentionOptions);
        Assert.Equal(30, Assert.IsType<RetentionOption>(retention.SelectedItem).Days);
        Assert.False(agent.Called("PUT api/storage/policy"));

        var overwrite = window.GetVisualDescendants().OfType<Button>().Single(button => button.Content as string == "بازنویسی");
        var center = overwrite.TranslatePoint(new Point(overwrite.Bounds.Width / 2, overwrite.Bounds.Height / 2), window)!.Value;
        window.MouseDown(center, MouseButton.Left);
        window.MouseUp(center, MouseButton.Left);
        await Until(() => agent.Called("PUT api/storage/policy"));
        Assert.Equal("""{"whenFull":"overwrite","maxDays":30}""", agent.Sent("PUT api/storage/policy"));
        retention.SelectedItem = workspace.RetentionOptions.Single(option => option.Days == 7);
        await Until(() => agent.Sent("PUT api/storage/policy").Contains("\"maxDays\":7"));
        workspace.SetStorageActive(false);
        window.Close();
    }

    [Fact]
    public void TheCalculatorTurnsRatesIntoDailyAndRecommendedSpace()
    {
        var calculator = new StorageCalculatorViewModel();
        calculator.Rows[0].Bitrate = "4";
        calculator.Days = "30";
        calculator.InstalledTb = "4";

        Assert.Equal("43.2 گیگابایت", Latin(calculator.Daily));
        Assert.Equal("1.54 ترابایت", Latin(calculator.Recommended));
        Assert.Equal("89.8 روز", Latin(calculator.Retention));
        calculator.Days = "0";
        Assert.Equal("—", calculator.Recommended);
    }

    [AvaloniaFact]
    public async Task ANetworkDiskIsTestedAndAddedWithTheTypedAddress()
    {
        var agent = FakeAgent.Empty();
        var workspace = agent.Workspace();
        workspace.OpenNetworkDiskCommand.Execute(null);
        Assert.False(workspace.CanSubmitNetworkDisk);

        workspace.NetworkDiskAddress = @"\\127.0.0.1\rec";
        workspace.NetworkDiskUsername = "nvr";
        await workspace.TestNetworkDiskCommand.ExecuteAsync(null);
        await workspace.AddNetworkDiskCommand.ExecuteAsync(null);

        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/network/test") && call.Contains("nvr"));
        Assert.Contains(agent.Calls, call => call.StartsWith("POST api/disks/network {") && call.Contains("127.0.0.1"));
        Assert.True(workspace.NetworkDiskAdded);
    }

    static string Latin(string text) => new(text.Select(c => c is >= '۰' and <= '۹' ? (char)('0' + c - '۰') : c == '٫' ? '.' : c).ToArray());
}
