/*
 * Reads the auto-connect flag, the remembered server and the server list once in the constructor,
 * then does its work when the view is attached. Attaching swaps the card's closed class for open
 * at render priority. With more than one server it shows the servers panel, follows hub changes
 * and rebuilds rows each second. When auto-connect is on and the last active server has a username
 * plus a serial or address, a connect is posted; otherwise focus moves to the first empty field.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Threading;
using Gallenia.Device.UI.Windows.MultiServer;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The connect page of the signed-out window.
/// </summary>
public sealed partial class ConnectView : UserControl
{
    /// <summary>A device row: its name over its detail line.</summary>
    internal static readonly FuncDataTemplate<object> DeviceTemplate = new((_, _) => new StackPanel
    {
        Spacing = 0,
        Children =
        {
            new TextBlock { Classes = { "login-device-name" }, [!TextBlock.TextProperty] = new Binding("Name") },
            new TextBlock { Classes = { "login-device-detail" }, [!TextBlock.TextProperty] = new Binding("Detail") }
        }
    });

    public ConnectView()
    {
        InitializeComponent();

        var autoConnect = _platform.AutoConnect;

        _platform.PropertyChanged += (_, e) =>
        {
            if (e.PropertyName == "IsLight") ApplyTheme();
        };

        var remembered = ViewerStore.ReadRememberedServer();

        var servers = MultiServerController.All;

        var active = MultiServerController.ActiveId;

        // Null when no listed server has the active id; the auto-connect check below requires it
        // to be non-null.
        var last = servers.Find(s => s.Id == active);

        AttachedToVisualTree += (_, _) =>
        {
            Dispatcher.UIThread.Post(() => { Card.Classes.Remove("closed"); Card.Classes.Add("open"); }, DispatcherPriority.Render);

            if (servers.Count > 1)
            {
                if (autoConnect) _platform.ConnectRemembered(last);

                _platform.Hub.Changed += OnServersChanged;
                _platform.Hub.Changed += RebuildServerRows;

                ServersPanel.IsVisible = true;

                _rowsTimer = new(TimeSpan.FromSeconds(1), DispatcherPriority.Background, (_, _) => RebuildServerRows());

                _rowsTimer.Start();

                RebuildServerRows();
            }

            if (autoConnect && remembered != null && last != null && last.Username.Length > 0 &&
                (last.Method == "serial" ? last.Serial : last.Address).Length > 0)
            {
                Dispatcher.UIThread.Post(() => ConnectAsync(), DispatcherPriority.Background);
                return;
            }

            Dispatcher.UIThread.Post(FocusFirstEmpty, DispatcherPriority.Input);
        };
    }
}
