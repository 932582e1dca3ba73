/*
 * Presents the device's disks as a wizard step and records which ones will hold recordings. Rows
 * are read from the agent, and each row's property changes call Revalidate, as do changes to the
 * erase confirmation. Revalidate recomputes the summary, whether erasing is needed and whether the
 * step may continue. It also copies the chosen disk paths and the confirmation into the shared
 * setup object. Bidi keeps paths and models in left-to-right order inside right-to-left text.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// Wraps text in left-to-right marks so it keeps its order inside right-to-left text.
/// </summary>
public static class Bidi
{
    public static string Ltr(string text) => "\u200E" + text + "\u200E";
}

public sealed partial class DiskItemViewModel : ObservableObject
{
    public DiskItemViewModel(DiskInfo info)
    {
        Info = info;
        // Selecting every disk by default would silently overwrite any data on them.
        _isSelected = !info.IsSystemDisk && !info.IsLicenseDongle && !info.IsMounted;
    }

    public DiskInfo Info { get; }

    [ObservableProperty]
    private bool _isSelected;

    /// <summary>
    /// Revalidate counts only disks that are both selectable and selected, so a system, dongle or
    /// mounted disk never reaches the setup, even if IsSelected were set on it.
    /// </summary>
    public bool Selectable => !Info.IsSystemDisk && !Info.IsLicenseDongle && !Info.IsMounted;

    public string Name => Bidi.Ltr(string.IsNullOrWhiteSpace(Info.Model) ? Info.Path : Info.Model);
    public string Size => FormatSize(Info.SizeBytes);

    public string Details => string.Join(" ،  ", new[]
    {
        Bidi.Ltr(Info.Path),
        Bidi.Ltr(Info.Transport.ToUpperInvariant()),
        Info.Rotational ? "HDD" : "SSD",
        string.IsNullOrEmpty(Info.Serial) ? null : "سریال " + Bidi.Ltr(Info.Serial),
        Info.TemperatureC is { } t ? $"{t}°C" : null,
    }.Where(x => x is not null));

    /// <summary>
    /// The first matching case wins, so a mounted disk reads as in use even when SMART passed.
    /// SMART values other than PASSED or FAILED fall to the last case.
    /// </summary>
    public string Health => Info switch
    {
        { IsSystemDisk: true } => "دیسک سیستم",
        { IsLicenseDongle: true } => "دانگل لایسنس",
        { IsMounted: true } => "در حال استفاده",
        { SmartHealth: "PASSED" } => "سالم",
        { SmartHealth: "FAILED" } => "معیوب",
        _ => "نامشخص",
    };

    public bool HasGalleniaData => Info.GalleniaVolume is not null;

    /// <summary>
    /// A USB disk always needs erase confirmation, even when it reports no data.
    /// </summary>
    public bool RequiresErase => Info.HasData || HasGalleniaData || Info.IsUsb;

    public static string FormatSize(long bytes) => PersianDisplay.Size(bytes);
}

public sealed partial class DisksStepViewModel : WizardStepViewModel
{
    private readonly AgentClient _agent;
    private readonly WizardSetup _setup;

    public DisksStepViewModel(AgentClient agent, WizardSetup setup)
    {
        _agent = agent;
        _setup = setup;
    }

    public override string Title => "هاردهای ذخیره‌سازی";
    public override string Subtitle => "هاردهایی را که تصاویر روی آن‌ها ضبط شود انتخاب کنید.";

    public ObservableCollection<DiskItemViewModel> Disks { get; } = new();

    [ObservableProperty]
    private bool _loading;

    [ObservableProperty]
    private string? _error;

    [ObservableProperty]
    private bool _hasExistingData;

    [ObservableProperty]
    private bool _eraseConfirmed;

    [ObservableProperty]
    private string _summary = "";

    public override async Task OnEnterAsync()
    {
        // Coming back to the step keeps the current rows and choices and only revalidates. A new
        // read happens only while the list is empty or when the refresh command runs.
        if (Disks.Count > 0)
        {
            Revalidate();
            return;
        }
        await RefreshAsync();
    }

    [RelayCommand]
    private async Task RefreshAsync()
    {
        Loading = true;
        Error = null;
        // Loading is already true here, so the Revalidate triggered by this change sets
        // CanContinue to false for the whole read.
        EraseConfirmed = false;
        try
        {
            Disks.Clear();
            foreach (var disk in await _agent.GetDisksAsync())
            {
                var item = new DiskItemViewModel(disk);
                // Changing a disk's selection clears the confirmation, so a new choice that needs
                // erasing must be confirmed again before continuing.
                item.PropertyChanged += (_, e) =>
                {
                    if (e.PropertyName == nameof(DiskItemViewModel.IsSelected))
                    {
                        EraseConfirmed = false;
                    }
                    Revalidate();
                };
                Disks.Add(item);
            }
        }
        catch (Exception)
        {
            // Rows added before the failure stay in the list, but the non-null Error keeps
            // CanContinue false until a refresh succeeds.
            Error = "خواندن هاردها ناموفق بود. ارتباط دستگاه را بررسی کنید.";
        }
        finally
        {
            Loading = false;
            Revalidate();
        }
    }

    private void Revalidate()
    {
        var selected = Disks.Where(d => d.Selectable && d.IsSelected).ToList();
        HasExistingData = selected.Any(d => d.RequiresErase);
        var total = selected.Sum(d => d.Info.SizeBytes);
        Summary = selected.Count == 0
            ? "هارد ذخیره‌سازی جداگانه‌ای انتخاب نشده؛ فضای داخلی دستگاه استفاده می‌شود."
            : PersianDisplay.Digits($"{selected.Count} هارد انتخاب شده، ظرفیت کل {DiskItemViewModel.FormatSize(total)}");

        // Example: one chosen disk with old data and no confirmation gives false; choosing no
        // disks gives true, and the device's internal storage is used.
        CanContinue = !Loading && Error is null && (!HasExistingData || EraseConfirmed);

        // The list is rebuilt rather than updated, so it always equals the current selection.
        _setup.RecordingDisks.Clear();
        _setup.RecordingDisks.AddRange(selected.Select(d => d.Info.Path));
        _setup.EraseConfirmed = EraseConfirmed;
    }

    partial void OnEraseConfirmedChanged(bool value) => Revalidate();
}
