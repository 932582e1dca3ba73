/*
 * Holds the bindable state for the workspace page: folder details, a camera order dialog, account
 * sign-in or registration, cloud queue and connection-test results, graphics info, download
 * progress, a cut time range and export options. The CommunityToolkit source generator turns each
 * `[ObservableProperty]` field into a public property (`_folderName` becomes `FolderName`) that
 * raises change notification when set. `NotifyPropertyChangedFor` also notifies the named derived
 * properties, so bindings on them refresh.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class WorkspaceViewModel : PageViewModel
{
    [ObservableProperty] private string _folderName;
    [ObservableProperty] private string _folderOrder;
    /// <summary>
    /// Opening or closing this dialog also notifies `HasOpenDialog`, so bindings that depend on any
    /// dialog being open update together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasOpenDialog))]
    private bool _cameraOrderOpen;
    [ObservableProperty] private bool _cameraOrderBusy;
    [ObservableProperty] private decimal? _cameraOrderTarget;
    [ObservableProperty] private string _cameraOrderSummary;
    [ObservableProperty] private int _cameraOrderCapacity;
    [ObservableProperty] private bool _accountRegisterMode;
    [ObservableProperty] private string _accountPhone;
    [ObservableProperty] private string _accountPassword;
    [ObservableProperty] private string _accountName;
    [ObservableProperty] private string _accountEmail;
    [ObservableProperty] private bool _accountBusy;
    [ObservableProperty] private string? _accountMessage;
    [ObservableProperty] private bool _accountSwitching;
    [ObservableProperty] private CloudQueueStatus _cloudQueue;
    [ObservableProperty] private string _cloudSpeedText;
    [ObservableProperty] private string? _cloudConnectionMessage;
    [ObservableProperty] private CloudTestMetric[] _cloudMetrics;
    [ObservableProperty] private CameraStreamMetrics[] _cloudStreams;
    [ObservableProperty] private bool _cloudTestBusy;
    [ObservableProperty] private string _graphicsText;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowDownloadPanel))]
    private bool _downloadActive;
    /// <summary>
    /// Both the indeterminate flag and the percent notify `DownloadPercentLabel`, so the label
    /// refreshes when either the mode or the value changes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DownloadPercentLabel))]
    private bool _downloadIndeterminate;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DownloadPercentLabel))]
    private double _downloadPercent;
    /// <summary>
    /// One assignment notifies three dependents, so the file label, its visibility flag and the
    /// panel visibility stay in step with this path.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasDownloadedFile))]
    [NotifyPropertyChangedFor(nameof(DownloadedFileLabel))]
    [NotifyPropertyChangedFor(nameof(ShowDownloadPanel))]
    private string? _downloadedFile;
    [ObservableProperty] private bool _cutMode;
    [ObservableProperty] private DateTimeOffset _cutStart;
    [ObservableProperty] private DateTimeOffset _cutEnd;
    [ObservableProperty] private bool _exportSheetOpen;
    [ObservableProperty] private bool _exportJobsOpen;
    [ObservableProperty] private string _exportTitle;
    [ObservableProperty] private bool _exportToUsb;
}
