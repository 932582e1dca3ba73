/*
 * Declares the empty base for page view models and immutable records that hold choices and rows
 * for the shell's bindable lists. These include server entries with colour and online state, cloud
 * notices wrapped with their owning shell, and startup page, layout and camera options.
 */
using System.Buffers;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text.Json;
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Styling;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public abstract partial class PageViewModel : ObservableObject;

public sealed record ServerChoice(
    string Key,
    string Name,
    IBrush Color,
    bool Active,
    bool Online);

public sealed record DeviceNoticeRow(ShellViewModel Owner, CloudNotice Notice)
{
    public string Text => Notice.Text;
    /// <summary>
    /// Mirrors the notice's Dismissible flag so bindings can read it straight from the row.
    /// </summary>
    public bool CanDismiss => Notice.Dismissible;
}

public sealed record StartupPageChoice(string Value, string Label);

/// <summary>
/// SavedView defaults to null, so a layout choice can be built from just a value and a label.
/// </summary>
public sealed record StartupLayoutChoice(
    int Value,
    string Label,
    SavedLiveView? SavedView = null);

public sealed record StartupCameraChoice(
    Guid? Id,
    string Label);
