/*
 * Keeps the shell's clock text and idle logout current through two endless loops. One rewrites the
 * time and date strings at each minute boundary. The other checks the time since the last recorded
 * activity every 15 seconds and logs out once a platform-dependent limit passes.
 */
using System.Globalization;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class ShellViewModel : ObservableObject
{
    internal async Task UpdateClockAsync()
    {
        while (true)
        {
            Calendar calendar = Loc.Cal;
            DateTime now = DateTime.Now;
            ClockTime = $"{now:HH:mm}";
            // Year, month and day come from the Loc.Cal calendar rather than the Gregorian fields
            // of DateTime.
            ClockDate = $"{calendar.GetYear(now)}/{calendar.GetMonth(now):00}/{calendar.GetDayOfMonth(now):00}";
            Clock = ClockTime + "   " + ClockDate;
            // Sleeps until the next minute boundary, so at 10:15:42 it waits 18 seconds, and at
            // second 0 it waits a full 60.
            await Task.Delay(TimeSpan.FromSeconds(60 - now.Second));
        }
    }

    internal async Task IdleWatchdogAsync()
    {
        while (true)
        {
            await Task.Delay(TimeSpan.FromSeconds(15));
            // The viewer, a busy or started system operation, or having no session each skip this
            // round.
            if (UiPlatform.IsViewer || SystemActionBusy || SystemOperationStarted || Session is null)
            {
                continue;
            }

            TimeSpan idleLimit = UiPlatform.IsBrowser
                ? TimeSpan.FromDays(7)
                : TimeSpan.FromMinutes(10);
            // Since the check runs every 15 seconds, logout can come up to about 15 seconds after
            // the limit passes.
            if (DateTimeOffset.UtcNow - _lastActivity >= idleLimit)
            {
                await LogoutAsync();
            }
        }
    }
}
