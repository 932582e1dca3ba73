/*
 * Cloud account records: owner, login credentials, plan limits and per-camera cloud usage flags.
 */
namespace Gallenia.Device.Contracts;

public sealed record CloudOwner(string Id, string Name, string? Email);
public sealed record CloudAccountLoginRequest(string Email, string Password);
public sealed record CloudPlan(string Tier, int CameraCap, int GraceDays);
public sealed record CloudCameraUsage(Guid CameraId, string Name, bool Recording, bool Live, bool Melbelia, string State);
