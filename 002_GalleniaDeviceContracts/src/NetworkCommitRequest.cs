namespace Gallenia.Device.Contracts;

public sealed record NetworkCommitRequest(
    NetworkPlan Plan,
    bool PlanConfirmed,
    string? CameraAdapterMac,
    bool CameraAdapterMacConfirmed,
    NetworkWifiProfile WifiProfile,
    NetworkRoute[] Routes,
    bool RoutesConfirmed,
    string NetworkName,
    string Username,
    string Password,
    string ConfirmPassword);
