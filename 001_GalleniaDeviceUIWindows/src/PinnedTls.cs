using System;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// TOFU certificate pinning for device TLS: the server's certificate is known by the SHA-256 of
/// its SubjectPublicKeyInfo, remembered per server and checked on every connection. A different key under an
/// already-known server is a refused handshake.
/// </summary>
internal sealed class PinnedTls
{
    /// <summary>
    /// Holds the first pin seen under an untrusted chain. It is written once through
    /// CompareExchange.
    /// </summary>
    string? _firstUse;

    public PinnedTls(ServerAddress server, string? expectedPin = null)
    {
        Server = server;
        ExpectedPin = expectedPin;
    }

    public ServerAddress Server { get; }

    /// <summary>Non-null: this handshake is confirming a pin the user was just shown, nothing else.</summary>
    public string? ExpectedPin { get; }

    /// <summary>What the last handshake (or failure to offer one) looked like.</summary>
    public enum Outcome { None, Trusted, Unknown, Changed, FirstUse }

    public Outcome Last { get; private set; }

    /// <summary>SubjectPublicKeyInfo pin of whatever certificate the server offers: what a trust prompt shows.</summary>
    public static string SpkiPin(X509Certificate2 certificate) =>
        Convert.ToBase64String(SHA256.HashData(certificate.PublicKey.ExportSubjectPublicKeyInfo()));

    public string? PresentedPin { get; private set; }

    /// <summary>Certificate validation callback: the pin decides, not the trust store.</summary>
    public bool Validate(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors errors)
    {
        if (certificate is null)
        {
            Last = Outcome.None;
            return false;
        }

        // A copy is loaded only when the certificate is not an X509Certificate2. It is disposed at
        // method exit, and null disposes nothing.
        using var owned = certificate as X509Certificate2 is null ? X509CertificateLoader.LoadCertificate(certificate.GetRawCertData()) : null;

        var pin = SpkiPin(certificate as X509Certificate2 ?? owned!);

        // Recorded before any outcome, so a refused handshake still exposes the offered pin to
        // prompts and Accept.
        PresentedPin = pin;

        // Confirming a freshly shown pin reconnects with the pin already expected: TOFU is over.
        if (ExpectedPin is not null)
        {
            Last = ExpectedPin == pin ? Outcome.Trusted : Outcome.Changed;

            if (Last == Outcome.Trusted && Server.Host != "127.0.0.1" && ViewerStore.ReadPin(Server.Display) != pin) ViewerStore.SavePin(Server.Display, pin);

            return Last == Outcome.Trusted;
        }

        // A remembered pin is checked before the platform trust result, so a chain the platform
        // trusts is still refused when the key differs.
        var remembered = ViewerStore.ReadPin(Server.Display);

        if (remembered is not null)
        {
            Last = remembered == pin ? Outcome.Trusted : Outcome.Changed;
            return Last == Outcome.Trusted;
        }

        // First use with a chain the platform trusts needs no pin.
        if (errors == SslPolicyErrors.None)
        {
            Last = Outcome.Trusted;
            return true;
        }

        // First use under an untrusted chain: the first certificate seen is held for CommitFirstUse;
        // a different one afterwards counts as changed.
        var first = Interlocked.CompareExchange(ref _firstUse, pin, null) ?? pin;

        Last = first == pin ? Outcome.FirstUse : Outcome.Changed;

        return Last == Outcome.FirstUse;
    }

    public void Accept()
    {
        // Overwrites any stored pin for this server with the last presented one.
        if (PresentedPin is not null) ViewerStore.SavePin(Server.Display, PresentedPin);
    }

    public void CommitFirstUse()
    {
        var pin = _firstUse;

        // Saves only when no pin is stored yet for this server, and never for 127.0.0.1.
        if (pin is not null && Server.Host != "127.0.0.1" && ViewerStore.ReadPin(Server.Display) is null) ViewerStore.SavePin(Server.Display, pin);
    }

    /// <summary>Space-separated groups of four hex digits for dialog copy; the pin itself stays base64.</summary>
    public static string Fingerprint(string pin)
    {
        var hex = Convert.ToHexString(Convert.FromBase64String(pin));

        // A SHA-256 pin is 32 bytes, which gives 64 hex digits and 16 groups of four.
        return string.Join(" ", Enumerable.Range(0, hex.Length / 4).Select(i => hex.Substring(i * 4, 4)));
    }
}
