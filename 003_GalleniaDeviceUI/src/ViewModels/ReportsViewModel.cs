using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>The reports section — three independent report pages, each gated by its own
/// licensed feature. Only the shown page fetches.</summary>
public sealed partial class ReportsViewModel : ObservableObject
{
    private readonly Func<LicenseSummary?> license;
    private readonly Action openLicense;
    private bool _active;

    public ReportsViewModel(AgentClient agent, Func<bool> isAdmin, Func<LicenseSummary?> license,
        Action openLicense)
    {
        this.license = license;
        this.openLicense = openLicense;
        Quality = new QualityReportViewModel(agent, isAdmin);
        Topology = new TopologyReportViewModel(agent, isAdmin);
        Tamper = new TamperReportViewModel(agent, isAdmin);
        // Assigned to the field, not the property, so OnSectionChanged does not run here and no
        // page is started before SetActive.
        _section = "quality";
        // A viewer has no licence ledger of its own, so its lock is only shown once a licence
        // has actually been read.
        _licenseKnown = !UiPlatform.IsViewer;
    }

    public QualityReportViewModel Quality { get; }
    public TamperReportViewModel Tamper { get; }
    public TopologyReportViewModel Topology { get; }

    [ObservableProperty]
    private string _section; // quality | topology | tamper

    [ObservableProperty]
    private bool _qualityLicensed;

    [ObservableProperty]
    private bool _topologyLicensed;

    [ObservableProperty]
    private bool _tamperLicensed;

    [ObservableProperty]
    private bool _licenseKnown;

    public bool IsQuality => Section == "quality";
    public bool IsTopology => Section == "topology";
    public bool IsTamper => Section == "tamper";
    public bool ShowQuality => IsQuality && QualityLicensed;
    public bool ShowTopology => IsTopology && TopologyLicensed;
    public bool ShowTamper => IsTamper && TamperLicensed;
    /// <summary>
    /// Requiring LicenseKnown keeps the lock hidden until a licence has been read, so an unread
    /// licence does not show as unlicensed.
    /// </summary>
    public bool ShowLock => LicenseKnown && ((IsQuality && !QualityLicensed)
        || (IsTopology && !TopologyLicensed) || (IsTamper && !TamperLicensed));

    /// <summary>A viewer has no licence ledger.</summary>
    public bool CanOpenLicense => !UiPlatform.IsViewer;

    /// <summary>The lock page names the module that is not licensed.</summary>
    public string LockTitle => LicenseEntryRow.Translated(Loc.T("ماژول «") + Loc.T(ModuleFeatures.Name(FeatureOf(Section)))
        + Loc.T("» در مجوز این دستگاه فعال نیست"));

    /// <summary>
    /// The quality page's feature key is "netquality"; any other section value falls back to it.
    /// </summary>
    private static string FeatureOf(string section) => section switch
    {
        "topology" => "topology",
        "tamper" => "tamper",
        _ => "netquality"
    };

    private void Notify()
    {
        // These properties are derived from Section and the licence flags, so they have to be
        // raised by hand whenever any of those change.
        foreach (var p in new[] { nameof(IsQuality), nameof(IsTopology), nameof(IsTamper),
            nameof(ShowQuality), nameof(ShowTopology), nameof(ShowTamper), nameof(ShowLock), nameof(LockTitle) })
            OnPropertyChanged(p);
    }

    partial void OnSectionChanged(string value)
    {
        Notify();
        Apply();
    }

    partial void OnQualityLicensedChanged(bool value) => Notify();

    partial void OnTopologyLicensedChanged(bool value) => Notify();

    partial void OnTamperLicensedChanged(bool value) => Notify();

    partial void OnLicenseKnownChanged(bool value) => Notify();

    /// <summary>Re-read the licence and start/stop each page to match.</summary>
    public void RefreshLicense()
    {
        var summary = license();
        // A null summary marks every module unlicensed.
        QualityLicensed = summary is not null && ModuleFeatures.Has(summary, "netquality");
        TopologyLicensed = summary is not null && ModuleFeatures.Has(summary, "topology");
        TamperLicensed = summary is not null && ModuleFeatures.Has(summary, "tamper");
        // LicenseKnown is only ever raised here, never cleared, so once a licence has been read
        // the lock stays possible.
        if (summary is not null) LicenseKnown = true;
        Apply();
    }

    /// <summary>The shell calls this on navigating here; leaving the section stops every poll.</summary>
    public void SetActive(bool active)
    {
        // Apply reads _active, so it is set before the refresh. Passing false stops all three
        // pages.
        _active = active;
        // Read the licence before any page starts fetching.
        RefreshLicense();
    }

    /// <summary>Runs only the shown page, and only while shown and licensed.</summary>
    private void Apply()
    {
        // Each Show flag needs its own Section value, so at most one page runs at a time.
        Quality.SetActive(_active && ShowQuality);
        Tamper.SetActive(_active && ShowTamper);
        Topology.SetActive(_active && ShowTopology);
    }

    [RelayCommand]
    private void ShowSection(string? section)
    {
        // Null or unknown values are ignored and the current section stays.
        if (section is "quality" or "topology" or "tamper")
            Section = section;
    }

    [RelayCommand]
    private void OpenLicense() => openLicense();
}
