/*
 * Produces and checks a three-line license text: a header line, the Base64 of a compact UTF-8 JSON
 * payload, and the Base64 of an RSA-PSS SHA-256 signature over those payload bytes. Sign
 * serializes the record's fields and signs them. Verify reverses this: it accepts the signature if
 * any trusted key validates it, then checks the kind, channel count and feature names against
 * ModuleFeatures.All before rebuilding the record.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.Contracts;

public sealed record LicenseDocument(
    string Kind, string LicenseId, string DeviceSerial, int Channels,
    DateTimeOffset IssuedAt, DateTimeOffset? ActivatesAt,
    string? DongleSerial, string? Customer, string? Feature = null,
    IReadOnlyList<string>? Features = null)
{
    public const string Header = "GALLENIA-LICENSE-1";

    public string Sign(RSA privateKey)
    {
        // Optional activatesAt, dongleSerial and customer are written as JSON null when absent,
        // whereas feature and features below are left out entirely, so Verify reads all of them
        // with null-conditional access.
        var obj = new JsonObject
        {
            ["kind"] = Kind, ["licenseId"] = LicenseId, ["deviceSerial"] = DeviceSerial, ["channels"] = Channels,
            ["issuedAt"] = IssuedAt.ToString("O"), ["activatesAt"] = ActivatesAt?.ToString("O"),
            ["dongleSerial"] = DongleSerial, ["customer"] = Customer
        };
        if (Feature is not null) obj["feature"] = Feature;
        if (Features is not null) obj["features"] = new JsonArray(Features.Select(f => (JsonNode?)JsonValue.Create(f)).ToArray());
        var payload = Encoding.UTF8.GetBytes(obj.ToJsonString());
        // The signature covers the exact serialized bytes, and Verify checks the decoded payload
        // bytes directly without re-serializing, so field order and formatting never need to be
        // reproduced.
        var sig = privateKey.SignData(payload, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        return $"{Header}\n{Convert.ToBase64String(payload)}\n{Convert.ToBase64String(sig)}\n";
    }

    public static LicenseDocument Verify(string text, IEnumerable<RSA> trustedKeys)
    {
        // Dropping carriage returns and empty lines lets CRLF text and trailing newlines parse;
        // anything after the third line is ignored.
        var cleaned = text.Replace("\r", "").Split('\n', StringSplitOptions.RemoveEmptyEntries);
        if (cleaned.Length < 3 || cleaned[0] != Header) throw new CryptographicException("not a Gallenia license");
        var payload = Convert.FromBase64String(cleaned[1]);
        var signature = Convert.FromBase64String(cleaned[2]);
        // An empty set of trusted keys makes every license fail here.
        if (!trustedKeys.Any(k => k.VerifyData(payload, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss)))
            throw new CryptographicException("license signature is not valid");
        var root = JsonNode.Parse(payload)!;
        var kind = root["kind"]!.GetValue<string>();
        var channels = root["channels"]!.GetValue<int>();
        var feature = root["feature"]?.GetValue<string>();
        var features = root["features"]?.AsArray().Select(f => f!.GetValue<string>()).ToArray();
        bool moduleKind = kind is "base" or "pack";
        // No feature, or "channels", suits either kind; a module feature name is allowed only on a
        // "pack".
        bool featureValid = feature is null or "channels" ||
            (ModuleFeatures.All.Contains(feature) && kind == "pack");
        // Zero channels passes only alongside a module feature: a pack with feature "export" and 0
        // channels is accepted, while a base with 0 channels and no feature is rejected. A
        // features list must sit on a base and name known modules only.
        if (!moduleKind || !featureValid || channels < 0 ||
            (channels == 0 && !ModuleFeatures.All.Contains(feature ?? "")) ||
            (features is not null && (kind != "base" || features.Any(f => !ModuleFeatures.All.Contains(f)))))
            throw new CryptographicException("license fields are invalid");
        return new LicenseDocument(kind, root["licenseId"]!.GetValue<string>(),
            root["deviceSerial"]!.GetValue<string>(), channels,
            DateTimeOffset.Parse(root["issuedAt"]!.GetValue<string>()),
            root["activatesAt"]?.GetValue<string>() is { } a ? DateTimeOffset.Parse(a) : null,
            root["dongleSerial"]?.GetValue<string>(), root["customer"]?.GetValue<string>(),
            feature, features);
    }
}
