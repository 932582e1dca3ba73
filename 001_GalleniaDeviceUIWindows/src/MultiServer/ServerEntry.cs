using System;
using System.Linq;
using System.Security.Cryptography;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>
/// One device the user watches. Several of these is the whole point.
/// </summary>
sealed class ServerEntry
{
  /// <summary>
  /// 8 random bytes become 16 lowercase hex characters.
  /// </summary>
  public string Id { get; init; } = NewId();
  public string Name { get; set; } = "";
  /// <summary>The device's name as it reports itself.</summary>
  public string DeviceName { get; set; } = "";
  public string Tag { get; set; } = "";
  public int Color { get; set; }
  public int Order { get; set; }
  public string Method { get; set; } = "ip";
  public string Address { get; set; } = "";
  /// <summary>Empty for an operator-typed address.</summary>
  public string Serial { get; set; } = "";
  public string Username { get; set; } = "";
  public bool Remember { get; set; }
  public DateTimeOffset Added { get; init; } = DateTimeOffset.UtcNow;
  public string LastRoute { get; set; } = "";
  public bool Migrated { get; set; }

  public static string NewId() =>
    Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant();

  /// <summary>
  /// Falls back through name, device name, address, then serial. If all are empty, the tag becomes
  /// "?".
  /// </summary>
  public string DisplayName => Name.Length > 0 ? Name
    : DeviceName.Length > 0 ? DeviceName
    : Address.Length > 0 ? Address
    : Serial;
  public string DisplayTag => Tag.Length > 0 ? Tag : DeriveTag(DisplayName);

  /// <summary>
  /// A short mark for the server: initials, or the last octet of an
  /// IP address.
  /// </summary>
  public static string DeriveTag(string name)
  {
    // Split on spaces, ZWNJ U+200C (a Persian word boundary), hyphens
    // and underscores.
    var words = name.Split([' ', '\u200C', '-', '_'], StringSplitOptions.RemoveEmptyEntries);
    // A name made only of separators, such as "- _", also yields "?".
    if (words.Length == 0)
      return "?";

    // IP detection: display an octet.
    var firstWord = name.Split(':')[0];
    if (System.Net.IPAddress.TryParse(firstWord, out _))
    {
      var last = firstWord.Split('.', ':').Last();
      return last is { Length: > 0 }
        ? last[..Math.Min(3, last.Length)]
        : "IP";
    }

    // A first word written entirely below the Arabic block gets
    // upper-case initials.
    if (words[0].All(c => c < 0x0600))
      return (words.Length > 1
        ? $"{words[0][0]}{words[1][0]}"
        : words[0][..Math.Min(2, words[0].Length)]).ToUpperInvariant();
    // Other scripts: the first letters of the last word, without a
    // trailing hamza.
    var word = words[^1].Trim('ٔ');
    // Unlike the branch above, these letters keep their case.
    return word[..Math.Min(2, word.Length)];
  }
}
