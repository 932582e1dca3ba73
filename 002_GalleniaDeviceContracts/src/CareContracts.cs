namespace Gallenia.Device.Contracts;

/// <summary>Operator-initiated, support-grade local device logs.</summary>
public sealed record SupportLogsResponse(
    string CreatedAt,
    string Application,
    string Version,
    string MachineName,
    string OperatingSystem,
    object Facts,
    string[] Logs);

/// <summary>Enabled local packages and their local entitlement summary.</summary>
public sealed record LicenseSummary(
    bool Connected,
    string[] EnabledModules,
    string LicenseStatus,
    string UpdateStatus,
    string SupportStatus,
    int MaxCameras,
    string Message);

/// <summary>Main Communication XAML UX smoke result.</summary>
public sealed record UiRenderReport(
    bool Passed,
    long Ms,
    int StartupEvents,
    int CameraTiles,
    int Styles,
    int Grids,
    int Controls,
    bool ProductionRenderer,
    string Mode,
    string Error);
