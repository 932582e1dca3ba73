/*
 * Melbelia records: settings holding a token and username, bot entries, and per-camera subscriber
 * flags for one user.
 */
namespace Gallenia.Device.Contracts;

public record MelbeliaSettings(
    string Token,
    string Username);

public record MelbeliaBot(
    int Id,
    string Name,
    string Url,
    int Enabled,
    int Status,
    string Username,
    bool Authentication);

public record MelbeliaSubscriber(
    int UserId,
    int CameraId,
    bool Vod,
    bool LiveAudio,
    bool LiveVideo,
    bool Sub);
