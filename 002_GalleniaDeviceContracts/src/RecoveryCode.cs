/*
 * Derives a short recovery code from an HMAC-SHA256 of serial, challenge and username under a
 * device secret, so the same inputs always give the same code. Compute Base32-encodes the MAC,
 * keeps 10 characters and puts a dash after the fifth. Verify recomputes the code and compares it
 * in fixed time with the normalised user input.
 */
using System.Security.Cryptography;
using System.Text;

namespace Gallenia.Device.Contracts;

/// <summary>
/// Şifre sıfırlama kodu: cihaza özel gizliyle (seri no bağlayıcı) HMAC-SHA256 üzerinden deterministik türetilir.
/// </summary>
public static class RecoveryCode
{
    private const string Alphabet = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";

    /// <summary>İki gruplu 10 karakterlik büyük harf kod (5-5).</summary>
    public static string Compute(ReadOnlySpan<byte> secret, string serial, string challenge, string username)
    {
        var mac = HMACSHA256.HashData(secret, Encoding.UTF8.GetBytes($"{serial}|{challenge}|{username}"));
        // The 32 MAC bytes give 52 Base32 characters (256 bits / 5, rounded up). Only the first 10
        // are kept, which carry 50 bits.
        var code = EncodeBase32(mac)[..10];
        return code[..5] + "-" + code[5..];
    }

    public static bool Verify(ReadOnlySpan<byte> secret, string serial, string challenge, string username, string? code)
    {
        var expected = Compute(secret, serial, challenge, username).Replace("-", "", StringComparison.Ordinal);
        // Input such as " abcde-fghij" becomes "ABCDEFGHIJ", so a lower-case code or one without
        // the dash still matches.
        var given = (code ?? "")
            .Replace("-", "", StringComparison.Ordinal)
            .Trim().ToUpperInvariant();
        var expectedBytes = Encoding.ASCII.GetBytes(expected);
        // FixedTimeEquals returns false at once when the lengths differ. Input of another length
        // is therefore swapped for a blank buffer of the expected length, and the trailing length
        // test rejects it.
        var givenBytes = given.Length == expected.Length ? Encoding.ASCII.GetBytes(given) : new byte[expected.Length];
        return CryptographicOperations.FixedTimeEquals(expectedBytes, givenBytes) && given.Length == expected.Length;
    }

    /// <summary>RFC 4648 Base32 — padding yok.</summary>
    private static string EncodeBase32(ReadOnlySpan<byte> data)
    {
        // The capacity is bits/5 rounded up, e.g. (32*8+4)/5 = 52 for a 32-byte MAC.
        var output = new StringBuilder((data.Length * 8 + 4) / 5);
        int buffer = 0, bitsInBuffer = 0;
        foreach (var b in data)
        {
            buffer = (buffer << 8) | b;
            bitsInBuffer += 8;
            while (bitsInBuffer >= 5)
            {
                bitsInBuffer -= 5;
                output.Append(Alphabet[(buffer >> bitsInBuffer) & 31]);
            }
        }
        // The 1–4 leftover bits are shifted left and zero-filled into one last character, and no
        // '=' padding follows.
        if (bitsInBuffer > 0) output.Append(Alphabet[(buffer << (5 - bitsInBuffer)) & 31]);
        return output.ToString();
    }
}
