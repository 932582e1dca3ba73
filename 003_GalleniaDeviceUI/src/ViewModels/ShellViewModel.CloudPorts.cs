using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;
using System;
using System.Net.Http;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// The application window: navigation, the top bar and the login.
/// </summary>
public sealed partial class ShellViewModel : ObservableObject
{
    /// <summary>How long the push channel may stay silent before the UI reverts
    /// to polling.</summary>
    public static readonly TimeSpan PushedFallback = TimeSpan.FromSeconds(30);

    /// <summary>How long a USB notice toast stays on screen.</summary>
    public static readonly TimeSpan UsbToastDuration = TimeSpan.FromSeconds(5);

    [RelayCommand]
    private void ClaimAndOpenCloudPortsAsync()
    {
        // Signed-in users without admin rights get nothing here; with no session the action still
        // goes on, so the login can come first.
        if (Session != null && !IsAdmin) return;
        CloseInfo();
        if (Session == null)
        {
            // Start at System and open the ports once the login succeeds,
            // when the screen exists.
            Navigate("system");
            // The port request stays pending only if the login is showing.
            _openInfoPortsAfterLogin = ShowLogin;
            return;
        }
        Navigate("system");
        // With no Workspace the ports stay closed.
        Workspace?.Network.OpenPortsCommand.Execute(null);
    }
}
