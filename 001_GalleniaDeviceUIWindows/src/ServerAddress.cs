using System;
using System.Globalization;
using System.Linq;
using System.Net;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// A validated server endpoint. Normalization lives in exactly one place: a paste can bring a protocol prefix,
/// a trailing slash, a bracketed IPv6 literal or stray whitespace, and every consumer builds its URLs from the
/// normalized host and port.
/// </summary>
internal sealed record ServerAddress(string Host, int Port)
{
    public const int DefaultPort = 443;

    public string Display => Port == DefaultPort ? Host :
        $"{(Host.Contains(':') ? $"[{Host}]" : Host)}:{Port.ToString(CultureInfo.InvariantCulture)}";

    public Uri BaseUri => new UriBuilder(Uri.UriSchemeHttps, Host, Port, "/").Uri;

    /// <summary>
    /// Validate-parse. A privileged port is accepted deliberately: device endpoints need not listen on 443.
    /// </summary>
    public static bool TryParse(string? text, out ServerAddress? address)
    {
        address = null;

        var t = (text ?? "").Trim();

        if (t.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) t = t[8..];

        else if (t.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) t = t[7..];
        t = t.TrimEnd('/');

        if (t.Length is 0 or > 255 || t.Contains('/') || t.Contains('@') || t.Contains(' ')) return false;

        var port = DefaultPort;
        string host;

        if (t.StartsWith('['))
        {
            var endBracket = t.IndexOf(']');

            if (endBracket < 0) return false;

            host = t[1..endBracket];
            var rest = t[(endBracket + 1)..];

            if (rest.Length > 0 && (!rest.StartsWith(':') || !int.TryParse(rest[1..], out port))) return false;

            if (!IPAddress.TryParse(host, out var ipv6) || ipv6.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6) return false;
        }
        else if (t.Count(c => c == ':') == 1)
        {
            var parts = t.Split(':');
            host = parts[0];

            if (!int.TryParse(parts[1], out port)) return false;
        }
        else if (t.Contains(':'))
        { 
            // More than one colon: a bare IPv6 literal.
            if (!IPAddress.TryParse(t, out var ipv6) || ipv6.AddressFamily != System.Net.Sockets.AddressFamily.InterNetworkV6) return false;

            host = t;
        }
        else host = t;

        if (port is < 1 or > 65535) return false;

        // A host of digits and dots only must be a valid IP address.
        if (host.All(c => char.IsAsciiDigit(c) || c == '.') && !IPAddress.TryParse(host, out _)) return false;

        // FQDN must follow RFC 1035 rule. Built-in CheckHostName before any socket code sees Host.
        if (!IPAddress.TryParse(host, out _) && Uri.CheckHostName(host) != UriHostNameType.Dns) return false;

        if (IPAddress.TryParse(host, out var ip) && ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
            var octets = host.Count(c => c == '.');

            if (octets != 3) return false;
        }

        address = new ServerAddress(host, port);

        return true;
    }
}
