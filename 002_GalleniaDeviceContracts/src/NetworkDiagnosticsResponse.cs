namespace Gallenia.Device.Contracts;

// GET /api/v1/network/scan: {Success, Result{Diagnostics, UPnPData{DeviceGroups[...]}}}.
public record NetworkDiagnosticsResponse(
    bool Success,
    string Command,
    NetworkDiagnosticDeviceGroup[] DeviceGroups);
