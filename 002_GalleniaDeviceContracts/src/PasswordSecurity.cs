/*
 * Hashes and checks passwords with PBKDF2 over HMAC-SHA256. CreateHash draws a fresh random
 * 16-byte salt and returns it beside a 32-byte hash to store. Verify derives the hash again from
 * that stored salt and compares the two in constant time.
 */
using System.Security.Cryptography;
using System.Text;

namespace Gallenia.Device.Contracts;

/// <summary>Kullanıcı şifreleme ortak yardımcıları: asgari uzunluk + PBKDF2-SHA256 hash/tuz/doğrulama.</summary>
public static class PasswordSecurity
{
    public const int Iterations = 210_000;
    public const int SaltBytes = 16;
    public const int HashBytes = 32;

    /// <summary>Şifrenin kabul edilebilirliği — şu an asgari uzunluk ölçütü.</summary>
    public static bool IsValid(string? password) => password is not null && password.Length >= 6;

    public static (byte[] salt, byte[] hash) CreateHash(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltBytes);
        var hash = Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, HashBytes);
        return (salt, hash);
    }

    public static bool Verify(string password, ReadOnlySpan<byte> salt, ReadOnlySpan<byte> expectedHash)
    {
        // The derived length comes from expectedHash, not HashBytes. Iterations is read here too,
        // so changing it makes every stored hash fail to verify.
        var actual = Rfc2898DeriveBytes.Pbkdf2(password.AsSpan(), salt, Iterations, HashAlgorithmName.SHA256, expectedHash.Length);
        return CryptographicOperations.FixedTimeEquals(actual, expectedHash);
    }
}
