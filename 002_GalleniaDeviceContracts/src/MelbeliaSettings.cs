/*
 * Immutable record holding a bot token, chat id, base URL, send flags and a video byte limit
 * defaulting to 50,000,000, plus recipients set only through initializers.
 */
using System;
using System.Collections.Generic;

namespace Gallenia.Device.Contracts;

/// <summary>Telegram-Bot'a ihbar ayarları.</summary>
public sealed record MelbeliaSettings(string Token, string ChatId, string BaseUrl, bool SendExports, bool SendAnalyticsAlerts,
    long MaxVideoBytes = 50000000, bool HasToken = false,
    bool KnownPerson = true, bool UnknownFace = true, bool Plate = true)
{
    /// <summary>
    /// Starts as an empty array, not null, when no initializer sets it.
    /// </summary>
    public IReadOnlyList<string> Recipients { get; init; } = Array.Empty<string>();
    /// <summary>
    /// Stays null when not set, unlike Recipients, so readers must check it first.
    /// </summary>
    public IReadOnlyDictionary<string, string>? RecipientNames { get; init; }
    /// <summary>Bot kullanici adi.</summary>
    public string? BotUsername { get; init; }
}
