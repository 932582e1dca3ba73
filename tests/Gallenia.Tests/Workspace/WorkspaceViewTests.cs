using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;
using static Gallenia.Tests.Workspace.PlaybackTests;

namespace Gallenia.Tests.Workspace;

public class WorkspaceViewTests
{
    [AvaloniaFact]
    public async Task ThePlaybackSectionShowsItsPageAndTimelineAndTheSystemTabsFollowTheEnum()
    {
        var workspace = await OpenPlaybackAsync(Recorded([new("/rec/1/a.mp4", At(10, 0), At(10, 10), 1000)]));
        var view = new WorkspaceView { DataContext = workspace };

        Assert.True(view.FindControl<Grid>("PlaybackPage")!.IsVisible);
        Assert.Single(view.FindControl<TimelineControl>("Timeline")!.Segments!);
        var tabs = view.FindControl<TabControl>("SystemTabs")!;
        Assert.False(tabs.IsVisible);

        // The licence lock of a system page opens the licence tab.
        await workspace.ActivateAsync("system");
        workspace.SelectedSystemTab = (int)SystemSettingsTab.License;
        Assert.True(tabs.IsVisible);
        Assert.Equal("مجوز", Assert.IsType<TabItem>(tabs.SelectedItem).Header);
    }
}
