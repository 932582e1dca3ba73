namespace Gallenia.Device.Contracts;

/// <summary>Notification bot identity.</summary>
public sealed record MelbeliaBot(string Username);

/// <summary>Bot subscriber; <see cref="AvatarUrl"/> is not serialized.</summary>
public sealed record MelbeliaSubscriber(string ChatId, string Name) {
    /// <summary>
    /// Ignored when writing and reading JSON, so a subscriber read from JSON has a null AvatarUrl.
    /// </summary>
    [System.Text.Json.Serialization.JsonIgnore]
    public string? AvatarUrl { get; init; }
}

/// <summary>Recurring delivery window of a subscriber: a day and a start and end minute.</summary>
public sealed record AlertWindow(int Day, int StartMinute, int EndMinute);
