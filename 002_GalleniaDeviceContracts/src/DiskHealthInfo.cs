namespace Gallenia.Device.Contracts;

/// <summary>
/// Disk sağlığı bilgisi — Teşhis Paneli.
/// SMART verisi, sıcaklık ve disk sürücülerinin çalışma durumunu içerir.
/// </summary>
public sealed record DiskHealthInfo(
    string Key,
    bool Available,
    int? Percent,
    string? Level,
    int? TemperatureC,
    long? PowerOnHours,
    DateTimeOffset? CheckedAt)
{
    /// <summary>
    /// Optional message, null unless set. It is not a positional parameter, so it can only be set
    /// through an object initializer or a with-expression and is left out of Deconstruct. It still
    /// counts in record equality.
    /// </summary>
    public string? Message { get; init; } = null;

    /// <summary>
    /// Disk uyku modundadır (<c>hdparm -C: drive state is: standby</c>).
    /// Uyku durumunda SMART sorgulanmaz — disk spin-up'a zorlanmaz.
    /// </summary>
    public bool Asleep { get; init; } = false;

    /// <summary>
    /// Tespit edilen kritik SMART sorunları listesi
    /// (ör. "Pending_Sector", "Offline_Uncorrectable").
    /// </summary>
    public string[] Issues { get; init; } = [];

    /// <summary>
    /// Son sıcaklık düşüş zamanı (null = hiç düşüş yok).
    /// </summary>
    public DateTimeOffset? LastDropAt { get; init; } = null;

    /// <summary>
    /// Son sıcaklık düşüşündeki önceki değer (°C).
    /// </summary>
    public int? LastDropFrom { get; init; } = null;

    /// <summary>
    /// Son sıcaklık düşüşündeki sonraki değer (°C).
    /// </summary>
    public int? LastDropTo { get; init; } = null;

    /// <summary>
    /// Son sıcaklık düşüşündeki olası nedenler (ör. "fan hızı değişimi", "CPU uyanma").
    /// </summary>
    public string[] LastDropCauses { get; init; } = [];
}
