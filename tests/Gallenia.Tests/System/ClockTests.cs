using System.Text.Json;
using Avalonia.Headless.XUnit;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Tests.Shell;

namespace Gallenia.Tests.SystemTabs;

public class ClockTests
{
    [AvaloniaFact]
    public async Task TheClockIsSetByHandInTheDevicesZone()
    {
        var agent = new FakeAgent();
        var status = new SystemTimeStatus(new DateTimeOffset(2026, 12, 15, 4, 30, 0, TimeSpan.FromHours(3.5)), "Nowhere/Device", true, false, false, "", null);
        agent.Answer("GET api/system/time", _ => JsonSerializer.Serialize(status, AgentJson.Default.SystemTimeStatus));
        agent.Answer("PUT api/system/time", _ => JsonSerializer.Serialize(status, AgentJson.Default.SystemTimeStatus));
        var vm = new SystemTimeViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:1/"), agent));
        vm.SetActive(true);
        for (var i = 0; i < 200 && !vm.Ready; i++) await Task.Delay(10);
        Assert.True(vm.Ready);
        Assert.False(vm.UseNtp);

        // The zone name is unknown here, so the picker works in the device's own +03:30.
        vm.Manual!.Hour = vm.Manual.Hours[9];
        vm.Manual.Minute = vm.Manual.Minutes[15];
        await vm.SaveCommand.ExecuteAsync(null);

        var sent = JsonDocument.Parse(agent.Sent("PUT api/system/time")).RootElement;
        Assert.Equal("manual", sent.GetProperty("mode").GetString());
        var manual = sent.GetProperty("manualTime").GetDateTimeOffset();
        Assert.Equal(TimeSpan.FromHours(3.5), manual.Offset);
        Assert.Equal((9, 15), (manual.Hour, manual.Minute));
        Assert.Null(vm.Error);
        vm.SetActive(false);
    }

    [Fact]
    public void AWallTimeSkippedByTheZonesClockChangeCannotBeChosen()
    {
        var rule = TimeZoneInfo.AdjustmentRule.CreateAdjustmentRule(DateTime.MinValue.Date, DateTime.MaxValue.Date, TimeSpan.FromHours(1),
            TimeZoneInfo.TransitionTime.CreateFixedDateRule(new DateTime(1, 1, 1, 2, 0, 0), 3, 21),
            TimeZoneInfo.TransitionTime.CreateFixedDateRule(new DateTime(1, 1, 1, 2, 0, 0), 9, 21));
        var zone = TimeZoneInfo.CreateCustomTimeZone("test", TimeSpan.FromHours(3), "test", "test", "test", [rule]);
        var skipped = new PersianDateTimeSelection(new DateTime(2026, 3, 21, 2, 30, 0), zone, true);
        Assert.Null(skipped.Read());
        var summer = new PersianDateTimeSelection(new DateTime(2026, 6, 1, 12, 0, 0), zone, true).Read();
        Assert.Equal(TimeSpan.FromHours(4), summer!.Value.Offset);
    }
}
