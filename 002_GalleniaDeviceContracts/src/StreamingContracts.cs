using System;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>Gönderimin anlık durumu.</summary>
public sealed record StreamStatus(
    string Id,
    string State,                      // stopped | connecting | running | reconnecting | failed
    DateTimeOffset? Since,             // mevcut durum başlangıcı
    double Fps,
    int Kbps,
    double Speed,                      // ffmpeg speed (realtime = ~1.0)
    string Encoder,
    int[] PlaceholderChannels,         // yedeğe düşen kameralar
    StreamProblem? Problem,
    DateTimeOffset? ProblemAt,
    int Restarts,
    DateTimeOffset? NextRetryAt,
    long SentBytes = 0);               // gönderilen toplam bayt

/// <summary>Geçmiş satırı — bir gönderimin yaşam döngüsü özeti.</summary>
public sealed record StreamHistoryEntry(
    string Id,                         // oturum
    string TargetId,
    string TargetName,
    string Service,
    string[] Cameras,
    DateTimeOffset StartedAt,
    DateTimeOffset? EndedAt,           // null = hâlâ açık
    DateTimeOffset UpdatedAt,
    long Bytes,
    long LiveSeconds,
    int Restarts,
    string Encoder,
    string EndReason);

/// <summary>Hedefler + durum + gösterge paketi.</summary>
public sealed record StreamOverview(
    StreamTarget[] Targets,
    StreamStatus[] Status,
    string Encoder,
    bool HardwareEncoder,
    int MaxTargets,                    // listede en fazla kaç hedef
    int MaxRunning,                    // aynı anda en fazla kaçı gönderilir
    int MaxCameras,                    // bir hedefte en fazla kaç kamera
    bool Licensed);
