using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views.Storage;
using Gallenia.Tests.Shell;
using static Gallenia.Tests.Playback.PlaybackTests;

namespace Gallenia.Tests.Storage;

public class RecordingPolicyTests
{
    [AvaloniaFact]
    public void PaintingADayTwiceClearsItAndCopyFillsTheWeek()
    {
        var workspace = FakeAgent.Empty().Workspace();
        workspace.SetSchedulePaintCommand.Execute("2");
        workspace.ClearScheduleCommand.Execute(null);

        workspace.PaintScheduleDayCommand.Execute("1");
        Assert.Equal(new string('0', 24) + new string('2', 24) + new string('0', 120), workspace.RecordingWeek);
        workspace.PaintScheduleDayCommand.Execute("1");
        Assert.Equal(new string('0', 168), workspace.RecordingWeek);

        workspace.PaintScheduleDayCommand.Execute("1");
        workspace.ScheduleCopyDay = 1;
        workspace.CopyScheduleDayCommand.Execute(null);
        Assert.Equal(new string('2', 168), workspace.RecordingWeek);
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
}
