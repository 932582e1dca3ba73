/*
 * Holds bindable state for a workspace page: camera credentials and network settings, a network
 * scan form with progress and error text, a user editor, a password-change form and a confirmation
 * dialog. Each field marked ObservableProperty gets a generated public property that raises change
 * notifications, so bound views update when a value is set. Some fields also re-raise
 * notifications for dependent read-only properties.
 */
using System.Collections.Concurrent;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Net.NetworkInformation;
using System.Runtime.Versioning;
using System.Text.Json;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts.Cameras;
using Gallenia.Device.Contracts.FreeSpace;
using Gallenia.Device.Contracts.Platform;
using Gallenia.Device.Contracts.Users;
using Gallenia.Device.SystemInfo;
using SkiaSharp;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    /// <summary>
    /// The camera and scan usernames both start as "admin" and their passwords start empty, so both
    /// forms open with a username already filled in.
    /// </summary>
    [ObservableProperty] private string _cameraUsername = "admin";
    [ObservableProperty] private string _cameraPassword = "";
    [ObservableProperty] private bool _cameraRecordingEnabled = true;
    [ObservableProperty] private bool _cameraAudioEnabled;
    [ObservableProperty] private string _cameraIp = "";
    [ObservableProperty] private string _cameraPrefix = "";
    [ObservableProperty] private string _cameraGateway = "";
    [ObservableProperty] private string _scanSubnet = "";
    [ObservableProperty] private string _scanUsername = "admin";
    [ObservableProperty] private string _scanPassword = "";
    [ObservableProperty] private bool _scanBusy;

    /// <summary>
    /// Changing either ScanSectionOpen or ScanCollapsed also raises notifications for
    /// ShowCameraCards and ScanRowSpan, so views bound to those derived values refresh as well.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowCameraCards), nameof(ScanRowSpan))]
    private bool _scanSectionOpen;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowCameraCards), nameof(ScanRowSpan))]
    private bool _scanCollapsed;
    [ObservableProperty] private bool _scanAllowPublic;
    [ObservableProperty] private double _scanProgress;
    [ObservableProperty] private string _scanStatusText = "";
    /// <summary>
    /// Setting ScanError also raises a notification for HasScanError, keeping error visibility in
    /// step with the text.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasScanError))] private string _scanError = "";
    [ObservableProperty] private string _userSearch = "";

    // User editor state
    [ObservableProperty] private bool _userEditorOpen;
    [ObservableProperty] private bool _editingExistingUser;
    [ObservableProperty] private string _userName = "";
    [ObservableProperty] private string _userPassword = "";
    [ObservableProperty] private string _userRole = "User";
    [ObservableProperty] private bool _userEnabled = true;
    /// <summary>
    /// A fresh user editor starts with AllCameras true, UserRole "User" and UserEnabled true.
    /// </summary>
    [ObservableProperty] private bool _allCameras = true;
    [ObservableProperty] private string _userNewPassword = "";
    [ObservableProperty] private string _userConfirmPassword = "";
    [ObservableProperty] private bool _showPasswordEditor;

    // Settings password change
    [ObservableProperty] private string _myCurrentPassword = "";
    [ObservableProperty] private string _myNewPassword = "";
    [ObservableProperty] private string _myConfirmPassword = "";

    // Confirmation modal
    [ObservableProperty] private bool _confirmOpen;
    [ObservableProperty] private string _confirmTitle = "";
    [ObservableProperty] private string _confirmMessage = "";
}
