/*
 * Turns an optional camera stream description into ready-to-show labels for one selectable stream,
 * identified by its key and name. When no stream is given, the main and sub flags are false,
 * Format is empty, and both rates fall back to fixed labels. Numbers are formatted with the
 * invariant culture first and then passed through PersianDisplay.Digits.
 */
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using System.Globalization;
using System.Linq;

namespace Gallenia.Device.UI.ViewModels;

public sealed class CameraStreamChoice
{
    private readonly CameraStreamInfo? _stream;

    public CameraStreamChoice(string key, string name, CameraStreamInfo? stream = null)
    {
        _stream = stream;
        Key = key;
        Name = name;
    }

    public string Key { get; }
    public string Name { get; }
    public bool IsMain => _stream?.IsMain ?? false;
    public bool IsSub => _stream?.IsSub ?? false;
    public bool HasDetails => _stream is not null;

    /// <summary>
    /// Joins the encoding and the size, skipping null or empty parts; for example "H.264" at 1920
    /// by 1080 gives "H.264  /  1920 × 1080", and a zero width leaves only "H.264".
    /// </summary>
    public string Format => _stream is not null
        ? string.Join(
            "  /  ",
            new[]
            {
                _stream.Encoding,
                _stream.Width is > 0 && _stream.Height is > 0
                    ? $"{_stream.Width} × {_stream.Height}"
                    : null
            }.Where(s => !string.IsNullOrEmpty(s)))
        : "";

    /// <summary>
    /// Kilobits are shown as megabits with up to two decimals; for example 2500 gives "2.5 Mbps". A
    /// null or non-positive rate gives the fallback label.
    /// </summary>
    public string TransferRate => _stream?.BitrateKbps is > 0 and var kbps
        ? PersianDisplay.Digits(FormattableString.Invariant($"{kbps / 1000.0:0.##} Mbps"))
        : "نرخ نامشخص";

    public string FrameRate => _stream?.Fps is > 0 and var fps
        ? PersianDisplay.Digits(fps.ToString("0.#", CultureInfo.InvariantCulture)) + " فریم بر ثانیه"
        : "نرخ فریم نامشخص";
}
