/*
 * Defines the device's startup and live-streaming settings as immutable records, plus a fixed
 * catalog of known streaming services. StartupSettings carries defaults through its positional
 * parameters, and Validate enforces the allowed values in three grouped checks, throwing
 * ArgumentException with a Persian message at the first group that fails. StreamServices.All is
 * built once, and Find looks entries up by their Id constant.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Gallenia.Device.Contracts;

/// <summary>
/// تنظیمات شروع خودکار دستگاه.
/// </summary>
public sealed record StartupSettings(
    string StartPage = "live",
    int Layout = 0,
    int GridPage = 1,
    Guid? CameraId = null,
    bool Fullscreen = false,
    int FullscreenDelaySeconds = 5,
    bool Tour = false,
    int TourIntervalSeconds = 10,
    bool TourFullscreen = false,
    bool PlaySingleAudio = false,
    int IdleMinutes = 0,
    Guid? SavedViewId = null)
{
    /// <summary>
    /// حالت سبک برای سخت‌افزارهای ضعیف.
    /// </summary>
    public bool? LiteMode { get; init; }

    /// <summary>
    /// چیدمان کامل زنده‌بینی ذخیره‌شده.
    /// </summary>
    public SavedLiveView? SavedView { get; init; }

    /// <summary>
    /// بازهٔ مجاز هر مقدار را بررسی می‌کند؛ هر مقدار غیر مجاز ArgumentException با پیام فارسی.
    /// </summary>
    public void Validate()
    {
        // StartPage must equal one of seven lowercase ids. The comparison is ordinal and
        // case-sensitive, so "Live" fails. A null StartPage also fails, because null is unequal to
        // every literal.
        if (StartPage != "live" && StartPage != "playback" && StartPage != "cameras"
            && StartPage != "storage" && StartPage != "users" && StartPage != "system"
            && StartPage != "analytics")
        {
            // The groups run in order and this throw ends the method, so a bad StartPage hides any
            // later range errors from the caller.
            throw new ArgumentException("صفحهٔ آغاز معتبر نیست.");
        }

        // LiveGridLayouts decides which Layout values are accepted. GridPage is inclusive from 1
        // to 1024: 0 throws and 1024 passes. CameraId and SavedViewId may be null but not
        // Guid.Empty.
        if (!LiveGridLayouts.IsSupportedLayout(Layout)
            || GridPage is < 1 or > 1024
            || CameraId == Guid.Empty || SavedViewId == Guid.Empty)
        {
            // LiteMode and SavedView are never inspected by Validate, so any value of them passes.
            throw new ArgumentException("چیدمان، صفحه یا دوربین آغاز معتبر نیست.");
        }

        // These ranges are checked even when Fullscreen or Tour is false. The delay is inclusive
        // from 0 to 120 and the idle time from 0 to 240. TourIntervalSeconds must be exactly 5,
        // 10, 15, 30 or 60, so 20 throws even though it lies between allowed values.
        if (FullscreenDelaySeconds is < 0 or > 120
            || TourIntervalSeconds is not 5 and not 10 and not 15 and not 30 and not 60
            || IdleMinutes is < 0 or > 240)
        {
            // This same exception is raised when only TourIntervalSeconds is outside its set,
            // although the message names only the two ranges.
            throw new ArgumentException(
                "زمان تمام‌صفحه باید بین ۰ تا ۱۲۰ ثانیه و بازگشت بین ۰ تا ۲۴۰ دقیقه باشد.");
        }
    }
}

/// <summary>
/// زبان رابط کاربری دستگاه.
/// </summary>
public sealed record LanguageSetting(string Language);

/// <summary>
/// یک سرویس پخش زنده و راهنمای تنظیم آن.
/// </summary>
public sealed record StreamServiceInfo(
    string Id,
    string Name,
    string[] Servers,
    string[] ServerNames,
    bool RequiresRtmps,
    bool KeyRequired,
    int MinKbps,
    int MaxKbps,
    int MaxKeyframeSeconds,
    bool RequiresAudio,
    string KeyHelp,
    string RejectedHint,
    string? PrivateTestTip = null);

/// <summary>
/// فهرست سرویس‌های پخش زندهٔ شناخته‌شده.
/// </summary>
public static class StreamServices
{
    /// <summary>
    /// These constants are the Id values of the catalog entries and the keys that Find matches.
    /// </summary>
    public const string Aparat = "aparat";
    public const string YouTube = "youtube";
    public const string Facebook = "facebook";
    public const string Twitch = "twitch";
    /// <summary>
    /// The Custom entry has empty Servers and ServerNames and KeyRequired false.
    /// </summary>
    public const string Custom = "custom";

    /// <summary>
    /// Scans All linearly with ordinal equality and returns the first match. A null, unknown or
    /// differently cased id yields null, for example Find("YouTube").
    /// </summary>
    public static StreamServiceInfo? Find(string? id) =>
        All.FirstOrDefault(s => s.Id == id);

    /// <summary>
    /// Initialized once when the type is first used. In every entry, Servers and ServerNames have
    /// the same length. Limits differ per service: YouTube allows 1500 to 51000 kbps with keyframes
    /// up to 4 seconds, while Facebook is the only entry with RequiresRtmps and RequiresAudio set
    /// to true. Only the Aparat entry supplies a PrivateTestTip; the others leave it null.
    /// </summary>
    public static IReadOnlyList<StreamServiceInfo> All { get; } =
    [
        new StreamServiceInfo(
            Id: Aparat,
            Name: "آپارات",
            Servers: new[] { "rtmp://rtmp.cdn.asset.aparat.com:443/event" },
            ServerNames: new[] { "پیش‌فرض آپارات" },
            RequiresRtmps: false,
            KeyRequired: true,
            MinKbps: 1500,
            MaxKbps: 6000,
            MaxKeyframeSeconds: 2,
            RequiresAudio: false,
            KeyHelp: "در آپارات: عکس پروفایل ← «داشبورد پخش زنده» ← «تنظیمات اصلی» (عنوان و دسته‌بندی را ثبت کنید) ← «تنظیمات پخش»؛ Stream Key را کپی کنید. اگر Stream URL داشبورد با آدرس زیر فرق دارد، همان را وارد کنید.",
            RejectedHint: "کلید پخش را دوباره از «داشبورد پخش زنده ← تنظیمات پخش» آپارات کپی کنید. عنوان و دسته‌بندی پخش باید ثبت شده باشد؛ اگر کلید را تازه کرده‌اید، کلید قبلی باطل شده است.",
            PrivateTestTip: "برای آزمایش، دسته‌بندی پخش را در آپارات روی «آزمایشی» بگذارید تا فقط خودتان آن را ببینید."),
        new StreamServiceInfo(
            Id: YouTube,
            Name: "یوتیوب",
            Servers: new[] { "rtmps://a.rtmps.youtube.com:443/live2", "rtmp://a.rtmp.youtube.com/live2" },
            ServerNames: new[] { "RTMPS (امن، پیشنهادی)", "RTMP" },
            RequiresRtmps: false,
            KeyRequired: true,
            MinKbps: 1500,
            MaxKbps: 51000,
            MaxKeyframeSeconds: 4,
            RequiresAudio: false,
            KeyHelp: "در YouTube Studio: «ایجاد» ← «پخش زنده» ← زبانهٔ «جریان»؛ Stream key را کپی کنید. نخستین فعال‌سازی پخش زنده تا ۲۴ ساعت طول می‌کشد.",
            RejectedHint: "کلید پخش را از YouTube Studio ← پخش زنده کپی کنید. اگر پخش زنده تازه فعال شده، فعال شدنش تا ۲۴ ساعت طول می‌کشد."),
        new StreamServiceInfo(
            Id: Facebook,
            Name: "فیسبوک",
            Servers: new[] { "rtmps://rtmp-api.facebook.com:443/rtmp/" },
            ServerNames: new[] { "پیش‌فرض فیسبوک" },
            RequiresRtmps: true,
            KeyRequired: true,
            MinKbps: 1000,
            MaxKbps: 6000,
            MaxKeyframeSeconds: 2,
            RequiresAudio: true,
            KeyHelp: "در فیسبوک: Live Producer ← «Streaming software»؛ Stream key را کپی کنید (کلید ماندگار را انتخاب کنید).",
            RejectedHint: "کلید پخش را دوباره از Live Producer فیسبوک بگیرید؛ کلیدهای موقت پس از مدتی باطل می‌شوند."),
        new StreamServiceInfo(
            Id: Twitch,
            Name: "توییچ",
            Servers: new[] { "rtmp://live.twitch.tv/app" },
            ServerNames: new[] { "خودکار" },
            RequiresRtmps: false,
            KeyRequired: true,
            MinKbps: 1000,
            MaxKbps: 6000,
            MaxKeyframeSeconds: 2,
            RequiresAudio: false,
            KeyHelp: "در Twitch: Creator Dashboard ← Settings ← Stream؛ Primary Stream key را کپی کنید.",
            RejectedHint: "کلید پخش را از داشبورد Twitch (Settings ← Stream) کپی کنید."),
        new StreamServiceInfo(
            Id: Custom,
            Name: "سرور دلخواه (RTMP/RTMPS)",
            Servers: Array.Empty<string>(),
            ServerNames: Array.Empty<string>(),
            RequiresRtmps: false,
            KeyRequired: false,
            MinKbps: 300,
            MaxKbps: 20000,
            MaxKeyframeSeconds: 4,
            RequiresAudio: false,
            KeyHelp: "آدرس کامل سرور (rtmp:// یا rtmps://، با پورت و مسیر برنامه) و نام پخش/کلید را از ارائه‌دهندهٔ سرویس بگیرید. اگر کلید داخل آدرس است، کادر کلید را خالی بگذارید.",
            RejectedHint: "نام پخش/کلید یا مسیر برنامه (app) در آدرس سرور را بررسی کنید."),
    ];
}
