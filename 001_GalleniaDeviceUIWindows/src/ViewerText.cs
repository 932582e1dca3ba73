/*
 * Holds the viewer's sign-in, connection-status, trust-prompt and error strings, each as a
 * Persian, English and Arabic triple in one static table keyed by string. Get picks one column of
 * a row by comparing Loc.Language with "en" and "ar", uses Persian for any other value, and
 * returns the key itself when no row exists. Format calls Get and then fills numbered
 * placeholders, writing integers in Arabic-Indic digits for Arabic. Short maps a failure reason
 * key to its label stored under a "why." prefix, or returns a fallback from the caller. The table
 * is filled once by its initializer and is only read after that.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// The viewer's own strings in Persian, English and Arabic, chosen by
/// <see cref="Loc"/> the same way the device UI chooses its own.
/// </summary>
internal static class ViewerText
{
    static readonly Dictionary<string, (string Fa, string En, string Ar)> Table = new()
    {
        ["product"] = ("پاتیکا کلاینت", "ZenvaZa", "ZenvaZa"),
        ["edition"] = ("نسخهٔ ویندوز", "for Windows", "لنظام ويندوز"),
        ["title"] = ("ورود به دستگاه", "Sign in to your device", "تسجيل الدخول إلى الجهاز"),
        ["subtitle"] = ("با نشانی IP یا سریال دستگاه و حساب کاربری خود وارد شوید.",
            "Use the device's IP address or serial number and your user account.",
            "استخدم عنوان IP للجهاز أو رقمه التسلسلي وحساب المستخدم الخاص بك."),

        ["tab.network"] = ("شبکه", "Network", "الشبكة"),
        ["network"] = ("دستگاه\u200cهای پاتیکا در این شبکه", "Gallenia devices on this network", "أجهزة Gallenia في هذه الشبكة"),
        ["network.helper"] = ("دستگاه را انتخاب کنید و با نام کاربری و رمز آن وارد شوید.",
            "Pick a device, then sign in with its username and password.",
            "اختر جهازًا ثم سجّل الدخول باسم المستخدم وكلمة المرور."),
        ["scan.running"] = ("در حال جستجو در شبکه…", "Searching the network…", "جارٍ البحث في الشبكة…"),
        ["scan.empty"] = ("دستگاهی در شبکهٔ این رایانه پیدا نشد؛ روی تازه\u200Cسازی بزنید یا با IP وارد شوید.",
            "No device found on this computer's network; refresh, or sign in by IP.",
            "لم يُعثر على جهاز في شبكة هذا الحاسوب؛ حدّث القائمة أو ادخل بعنوان IP."),
        ["scan.refresh"] = ("جستجوی دوباره", "Search again", "بحث مجددًا"),
        ["err.device"] = ("یک دستگاه را از فهرست انتخاب کنید.", "Pick a device from the list.", "اختر جهازًا من القائمة."),

        ["tab.ip"] = ("IP", "IP", "IP"),
        ["tab.serial"] = ("سریال", "Serial", "التسلسلي"),
        ["tab.code"] = ("کد", "Code", "الرمز"),

        ["code"] = ("کد اتصال موقت", "Temporary connection code", "رمز الاتصال المؤقت"),
        ["code.helper"] = ("کد ۶ رقمی را از صفحهٔ «درباره» دستگاه بخوانید.",
            "Read the 6-digit code from the device's About page.",
            "اقرأ الرمز المكوّن من 6 أرقام من صفحة «حول» في الجهاز."),
        ["try.code"] = ("جستجوی دستگاه صاحب کد در شبکه…",
            "Looking for the device with this code on the network…",
            "البحث عن الجهاز صاحب الرمز في الشبكة…"),
        ["err.code"] = ("کد باید ۶ رقم باشد.", "The code must be 6 digits.", "يجب أن يتكون الرمز من 6 أرقام."),
        ["err.code.many"] = ("بیش از یک دستگاه در این شبکه این کد را دارد؛ با نشانی IP وارد شوید.",
            "More than one device on this network has this code; sign in by IP address.",
            "أكثر من جهاز في هذه الشبكة يحمل هذا الرمز؛ سجّل الدخول بعنوان IP."),
        // One wording for a wrong sign-in OR an expired code.
        ["err.code.failed"] = ("کد، نام کاربری یا رمز عبور درست نیست، یا زمان کد گذشته است.",
            "The code, username or password is wrong, or the code has expired.",
            "الرمز أو اسم المستخدم أو كلمة المرور غير صحيح، أو انتهت صلاحية الرمز."),
        ["err.code.old"] = ("نرم\u200Cافزار دستگاه شاید هنوز کد موقت را پشتیبانی نکند.",
            "The device software may not support temporary codes yet.",
            "قد لا يدعم برنامج الجهاز الرموز المؤقتة بعد."),
        ["err.code.unsupported"] = ("سرور پاتیکا هنوز ورود با کد موقت را پشتیبانی نمی\u200Cکند.",
            "The Gallenia server does not support temporary codes yet.",
            "خادم Gallenia لا يدعم الرموز المؤقتة بعد."),

        ["serial"] = ("سریال دستگاه", "Device serial number", "الرقم التسلسلي للجهاز"),
        ["serial.hint"] = ("PTK-1A2B3C4D5E", "PTK-1A2B3C4D5E", "PTK-1A2B3C4D5E"),
        ["err.serial"] = ("سریال دستگاه معتبر نیست؛ آن را از صفحهٔ «درباره» دستگاه بخوانید.",
            "The device serial is not valid; read it from the device's About page.",
            "الرقم التسلسلي غير صالح؛ اقرأه من صفحة «حول» في الجهاز."),

        ["try.cloud"] = ("یافتن دستگاه در سرور پاتیکا…", "Finding the device via the Gallenia server…", "البحث عن الجهاز عبر خادم Gallenia…"),
        ["try.lan"] = ("اتصال محلی…", "Connecting locally…", "اتصال محلي…"),
        ["try.direct"] = ("اتصال مستقیم…", "Connecting directly…", "اتصال مباشر…"),
        ["try.p2p"] = ("اتصال P2P…", "Connecting P2P…", "اتصال P2P…"),
        ["try.relay"] = ("اتصال ابری…", "Connecting via cloud…", "اتصال عبر السحابة…"),

        ["rung.Lan"] = ("محلی", "Local", "محلي"),
        ["rung.Direct"] = ("مستقیم", "Direct", "مباشر"),
        ["rung.P2p"] = ("P2P", "P2P", "P2P"),
        ["rung.Relay"] = ("ابری", "Cloud", "سحابي"),

        ["err.cloud.unknown"] = ("دستگاهی با این سریال در سرور پاتیکا ثبت نیست؛ سریال را بررسی کنید.",
            "No device with this serial is registered on the Gallenia server; check the serial.",
            "لا يوجد جهاز بهذا الرقم التسلسلي على خادم Gallenia؛ تحقق من الرقم."),
        ["err.cloud.remote"] = ("ماژول دسترسی از راه دور روی این دستگاه فعال نیست؛ با سریال فقط وقتی وصل می\u200Cشود که این ماژول فعال باشد.",
            "Remote access is not licensed on this device, so it cannot be reached by serial.",
            "وحدة الوصول عن بُعد غير مفعّلة على هذا الجهاز، لذا لا يمكن الوصول إليه بالرقم التسلسلي."),
        ["err.cloud.offline"] = ("دستگاه الان به سرور پاتیکا وصل نیست؛ برق و اینترنت دستگاه را بررسی کنید.",
            "The device is not connected to the Gallenia server right now; check its power and internet.",
            "الجهاز غير متصل بخادم Gallenia الآن؛ تحقق من الطاقة والإنترنت."),
        ["err.cloud.unreachable"] = ("سرور پاتیکا در دسترس نیست و این رایانه نشانی محلی این دستگاه را هم ندارد؛ اینترنت را بررسی کنید.",
            "The Gallenia server is unreachable and this computer has no local address for this device; check the internet connection.",
            "خادم Gallenia غير متاح ولا يعرف هذا الحاسوب عنوانًا محليًا للجهاز؛ تحقق من الإنترنت."),
        ["err.ladder.relayupdate"] = ("دستگاه پیدا شد و رمز درست بود، ولی اتصال محلی، مستقیم و P2P برقرار نشد؛ اتصال ابری هم به به\u200Cروزرسانی سرور پاتیکا و دستگاه نیاز دارد.",
            "Device found and sign-in accepted, but local, direct and P2P connections failed; the cloud connection needs the updated Gallenia server and device software.",
            "تم العثور على الجهاز وقُبل الدخول، لكن فشل الاتصال المحلي والمباشر وP2P؛ ويتطلب الاتصال السحابي تحديث خادم Gallenia والجهاز."),
        ["err.ladder.failed"] = ("دستگاه پیدا شد و رمز درست بود، ولی هیچ مسیری (محلی، مستقیم، P2P، ابری) برقرار نشد؛ کمی بعد دوباره تلاش کنید.",
            "Device found and sign-in accepted, but no path (local, direct, P2P, cloud) could be opened; try again shortly.",
            "تم العثور على الجهاز وقُبل الدخول، لكن تعذّر فتح أي مسار (محلي، مباشر، P2P، سحابي)؛ حاول لاحقًا."),

        ["server.helper"] = ("نشانی IP دستگاه در شبکه، پورت دیگر را پس از «:» بنویسید.",
            "Device IP on your network; add :port if HTTPS is not on 443.",
            "عنوان IP للجهاز في الشبكة، واكتب المنفذ بعد «:» عند الحاجة."),
        ["serial.helper"] = ("سریال را از صفحهٔ «درباره» دستگاه بخوانید.", "Read the serial from the device's About page.", "اقرأ الرقم التسلسلي من صفحة «حول» في الجهاز."),
        ["err.serial.mismatch"] = ("دستگاهی که در نشانی ذخیره\u200Cشده پاسخ داد سریال دیگری دارد؛ با نشانی IP وارد شوید.",
            "The device at the stored address has a different serial; sign in by IP address.",
            "الجهاز على العنوان المحفوظ له رقم تسلسلي آخر؛ سجّل الدخول بعنوان IP."),

        ["theme.day"] = ("حالت روز", "Day mode", "الوضع النهاري"),
        ["theme.night"] = ("حالت شب", "Night mode", "الوضع الليلي"),
        ["close"] = ("بستن", "Close", "إغلاق"),
        ["window.minimize"] = ("کوچک کردن", "Minimize", "تصغير"),
        ["window.maximize"] = ("بزرگ کردن", "Maximize", "تكبير"),
        ["window.restore"] = ("بازگردانی اندازه", "Restore down", "استعادة الحجم"),

        ["server"] = ("نشانی IP دستگاه", "Device IP address", "عنوان IP للجهاز"),
        ["server.hint"] = ("192.168.1.10  ·  192.168.1.10:8443", "192.168.1.10  ·  192.168.1.10:8443", "192.168.1.10  ·  192.168.1.10:8443"),
        ["username"] = ("نام کاربری", "Username", "اسم المستخدم"),
        ["password"] = ("رمز عبور", "Password", "كلمة المرور"),
        ["remember"] = ("مرا به خاطر بسپار", "Remember me", "تذكرني"),
        ["connect"] = ("ورود", "Sign in", "تسجيل الدخول"),
        ["cancel"] = ("لغو", "Cancel", "إلغاء"),
        ["connecting"] = ("در حال اتصال به دستگاه…", "Connecting to the device…", "جارٍ الاتصال بالجهاز…"),
        ["opening"] = ("در حال باز کردن نمای زنده…", "Opening live view…", "جارٍ فتح العرض المباشر…"),
        ["language"] = ("زبان", "Language", "اللغة"),
        ["viewonly"] = ("نسخهٔ مشاهده: نمای زنده، بازپخش و پردازش تصویر",
            "View-only edition: live view, playback and image analytics",
            "إصدار للمشاهدة: العرض المباشر والتشغيل وتحليل الصور"),

        ["err.address"] = ("نشانی IP معتبر نیست. نمونه: 192.168.1.10",
            "The IP address is not valid. Example: 192.168.1.10",
            "عنوان IP غير صالح. مثال: 192.168.1.10"),
        ["err.username"] = ("نام کاربری را وارد کنید.", "Enter the username.", "أدخل اسم المستخدم."),
        ["err.password"] = ("رمز عبور را وارد کنید.", "Enter the password.", "أدخل كلمة المرور."),
        ["err.unreachable"] = ("دستگاهی در این نشانی پاسخ نداد. نشانی IP، پورت و اتصال شبکه را بررسی کنید.",
            "No device answered at this address. Check the IP address, the port and the network connection.",
            "لم يستجب أي جهاز على هذا العنوان. تحقق من عنوان IP والمنفذ واتصال الشبكة."),
        ["err.timeout"] = ("دستگاه در زمان مقرر پاسخ نداد. اتصال شبکه را بررسی و دوباره تلاش کنید.",
            "The device did not answer in time. Check the network connection and try again.",
            "لم يستجب الجهاز في الوقت المحدد. تحقق من اتصال الشبكة وحاول مرة أخرى."),
        ["err.notpatika"] = ("این نشانی یک دستگاه پاتیکا نیست، یا پنل وب دستگاه خاموش است.",
            "This address is not a Gallenia device, or the device's web panel is turned off.",
            "هذا العنوان ليس جهاز Gallenia، أو أن لوحة الويب في الجهاز متوقفة."),
        ["err.notsetup"] = ("راه\u200Cاندازی اولیهٔ این دستگاه انجام نشده است؛ ابتدا آن را از نمایشگر متصل به دستگاه راه\u200Cاندازی کنید.",
            "This device has not been set up yet; set it up first from the display connected to it.",
            "لم يتم إعداد هذا الجهاز بعد؛ قم بإعداده أولاً من الشاشة المتصلة به."),
        ["err.tls"] = ("اتصال امن با دستگاه برقرار نشد.",
            "A secure connection to the device could not be established.",
            "تعذّر إنشاء اتصال آمن بالجهاز."),
        ["err.generic"] = ("ورود انجام نشد؛ دوباره تلاش کنید.", "Sign-in failed; try again.", "فشل تسجيل الدخول؛ حاول مرة أخرى."),
        ["err.declined"] = ("اتصال لغو شد: به کلید امنیتی دستگاه اعتماد نشد.",
            "Connection cancelled: the device's security key was not trusted.",
            "أُلغي الاتصال: لم يتم الوثوق بمفتاح الأمان للجهاز."),

        ["trust.title"] = ("نخستین اتصال به این دستگاه", "First connection to this device", "أول اتصال بهذا الجهاز"),
        ["trust.body"] = ("این دستگاه گواهی امنیتی خودامضا دارد. اثر انگشت کلید آن را با دستگاه خود مقایسه کنید. اگر اعتماد کنید، از این پس فقط همین کلید برای این نشانی پذیرفته می\u200Cشود.",
            "This device uses a self-signed security certificate. Compare its key fingerprint with your device. If you trust it, only this key will be accepted for this address from now on.",
            "يستخدم هذا الجهاز شهادة أمان موقّعة ذاتياً. قارن بصمة مفتاحه بجهازك. إذا وثقت به، فلن يُقبل لهذا العنوان من الآن إلا هذا المفتاح."),
        ["changed.title"] = ("هشدار: کلید امنیتی دستگاه تغییر کرده است", "The device's key has changed", "تحذير: تغيّر مفتاح الأمان للجهاز"),
        ["changed.body"] = ("کلیدی که این نشانی اکنون ارائه می\u200Cکند با کلیدی که پیش\u200Cتر به آن اعتماد کرده\u200Cاید یکی نیست. ممکن است دستگاه دیگری در این نشانی باشد یا کسی در مسیر شبکه اتصال را رهگیری کند. اگر از تعویض یا بازنشانی دستگاه خبر ندارید، ادامه ندهید.",
            "The key this address presents now is not the one you trusted before. Another device may be at this address, or someone on the network may be intercepting the connection. Do not continue unless you know the device was replaced or reset.",
            "المفتاح الذي يقدمه هذا العنوان الآن ليس المفتاح الذي وثقت به سابقاً. قد يكون جهاز آخر على هذا العنوان أو قد يعترض أحدهم الاتصال على الشبكة. لا تتابع ما لم تكن تعلم أن الجهاز قد استُبدل أو أُعيد ضبطه."),
        ["fingerprint"] = ("اثر انگشت کلید (SHA-256)", "Key fingerprint (SHA-256)", "بصمة المفتاح (SHA-256)"),
        ["fingerprint.old"] = ("کلید پیشین (SHA-256)", "Previous key (SHA-256)", "المفتاح السابق (SHA-256)"),
        ["fingerprint.new"] = ("کلید جدید (SHA-256)", "New key (SHA-256)", "المفتاح الجديد (SHA-256)"),
        ["trust.accept"] = ("اعتماد و ادامه", "Trust and continue", "الوثوق والمتابعة"),
        ["changed.accept"] = ("جایگزینی کلید و ادامه", "Replace the key and continue", "استبدال المفتاح والمتابعة"),

        ["srv.connecting"] = ("در حال اتصال…", "Connecting…", "جارٍ الاتصال…"),
        ["srv.online"] = ("وصل شد", "Online", "متصل"),
        ["srv.waiting"] = ("در صف اتصال", "Waiting to connect", "في انتظار الاتصال"),
        ["srv.form"] = ("با فرم پایین وارد شوید", "Sign in with the form below", "سجّل الدخول بالنموذج أدناه"),
        ["srv.failed"] = ("ناموفق", "Failed", "فشل"),
        ["srv.retry"] = ("{0} · تلاش دوباره تا {1} ثانیه", "{0} · retrying in {1} s", "{0} · إعادة المحاولة خلال {1} ث"),
        ["srv.signin"] = ("نیاز به ورود", "Sign-in needed", "يلزم تسجيل الدخول"),
        ["srv.refused"] = ("رمز ذخیره\u200Cشده پذیرفته نشد", "Saved password not accepted", "لم تُقبل كلمة المرور المحفوظة"),
        ["srv.key"] = ("کلید دستگاه عوض شده", "Device key changed", "تغيّر مفتاح الجهاز"),
        ["srv.use"] = ("ورود", "Sign in", "دخول"),
        ["srv.review"] = ("بررسی", "Review", "مراجعة"),
        ["srv.remove.confirm"] = ("حذف شود؟", "Remove?", "إزالة؟"),
        ["srv.remove.tip"] = ("از فهرست این رایانه حذف می\u200Cشود؛ روی دستگاه چیزی تغییر نمی\u200Cکند.",
            "Removes it from this computer's list; nothing changes on the device.",
            "يُزال من قائمة هذا الحاسوب؛ لا يتغير شيء على الجهاز."),
        ["srv.retryall"] = ("تلاش دوباره", "Retry all", "إعادة المحاولة"),
        ["srv.add"] = ("افزودن سرور دیگر", "Add server", "إضافة خادم"),

        // Short labels for failure reason codes, looked up through Short.
        ["why.err.unreachable"] = ("پاسخ نداد", "no answer", "لا استجابة"),
        ["why.err.timeout"] = ("پاسخ نداد", "no answer", "لا استجابة"),
        ["why.err.tls"] = ("اتصال امن نشد", "secure connection failed", "فشل الاتصال الآمن"),
        ["why.err.notpatika"] = ("دستگاه پاتیکا نیست", "not a Gallenia device", "ليس جهاز Gallenia"),
        ["why.err.notsetup"] = ("راه\u200Cاندازی نشده", "not set up yet", "لم يُعدّ بعد"),
        ["why.err.rejected"] = ("نام کاربری یا رمز پذیرفته نشد", "username or password not accepted", "لم يُقبل اسم المستخدم أو كلمة المرور"),
        ["why.err.declined"] = ("کلید تأیید نشد", "key not trusted", "لم يُوثق بالمفتاح"),
        ["why.err.serial.mismatch"] = ("سریال دیگری پاسخ داد", "another serial answered", "أجاب رقم تسلسلي آخر"),
        ["why.err.cloud.unknown"] = ("سریال در سرور پاتیکا ثبت نیست", "serial not registered", "الرقم غير مسجل"),
        ["why.err.cloud.remote"] = ("دسترسی از راه دور فعال نیست", "remote access not licensed", "الوصول عن بُعد غير مفعّل"),
        ["why.err.cloud.offline"] = ("دستگاه به سرور پاتیکا وصل نیست", "device not on the Gallenia server", "الجهاز غير متصل بخادم Gallenia"),
        ["why.err.cloud.unreachable"] = ("سرور پاتیکا در دسترس نیست", "Gallenia server unreachable", "خادم Gallenia غير متاح"),
        ["why.err.ladder.failed"] = ("هیچ مسیری باز نشد", "no path could be opened", "تعذّر فتح أي مسار"),
        ["why.err.ladder.relayupdate"] = ("هیچ مسیری باز نشد", "no path could be opened", "تعذّر فتح أي مسار"),
        ["why.err.generic"] = ("خطا", "error", "خطأ"),
    };

    /// The short label for a failure reason key (looked up as "why." + key),
    /// or <paramref name="fallback"/> when there is no such label.
    public static string Short(string key, string fallback)
    {
        // A null key skips the lookup entirely and falls through to the fallback, so callers may
        // pass a missing reason without checking. The check tests the prefixed key, not the bare
        // one. For example, "err.timeout" looks for "why.err.timeout", which exists, while
        // "err.address" looks for "why.err.address", which does not, so the fallback is returned.
        if (key is not null && Table.ContainsKey($"why.{key}"))
        {
            // Routing through Get means the short label follows the same language choice as full
            // strings. In English, Short("err.timeout", x) returns "no answer", and
            // "err.unreachable" gives the same words.
            return Get($"why.{key}");
        }

        // The fallback is returned exactly as given and is not translated. Any localisation of it
        // is the caller's responsibility.
        return fallback;
    }

    /// Fills the numbered placeholders of a pattern. Integers are written in
    /// Arabic-Indic digits when the language is Arabic; every other value is
    /// written in the invariant culture.
    public static string Format(string key, params object[] values)
    {
        // The pattern is localised first, so placeholders are replaced inside the chosen
        // language's text. A missing key yields the key string itself, which has no placeholders,
        // so the values are then effectively ignored.
        var text = Get(key);
        // Values are matched to placeholders by position: values[0] fills "{0}", values[1] fills
        // "{1}". A placeholder with no matching value stays in the text as literal braces. A value
        // with no matching placeholder is simply not used. An empty values array returns the
        // translated pattern unchanged.
        for (var i = 0; i < values.Length; i++)
        {
            // Holds the text form of the current value for this pass. It is always assigned by one
            // of the two branches below before use.
            string value;
            // Only a boxed int takes the digit-conversion branch. A long, short or double, and
            // every value when the language is not "ar", goes to the invariant-culture branch and
            // keeps ASCII digits.
            if (values[i] is int integer && Loc.Language == "ar")
            {
                // Formats the number with the invariant culture, then shifts each ASCII digit by
                // its distance from '0' onto U+0660, the Arabic-Indic zero. Any other character,
                // such as a leading minus sign, is kept as is. Worked example: 15 becomes "15",
                // '1' maps to '١' and '5' maps to '٥', giving "١٥". The value -3 becomes "-٣".
                value = string.Concat(integer.ToString(CultureInfo.InvariantCulture)
                    .Select(c => char.IsAsciiDigit(c) ? (char)('٠' + (c - '0')) : c));
            }
            else
            {
                // The invariant culture keeps decimal points and digits stable whatever the
                // Windows regional settings are. A null value becomes an empty string, so its
                // placeholder is removed rather than left in place.
                value = Convert.ToString(values[i], CultureInfo.InvariantCulture) ?? "";
            }

            // Replacement is ordinal and literal, with no brace escaping or format specifiers such
            // as "{0:N}". Every occurrence of the same placeholder is replaced. Worked example in
            // English: Format("srv.retry", "Failed", 5) turns "{0} · retrying in {1} s" into
            // "Failed · retrying in 5 s". In Arabic the same call produces "Failed · إعادة
            // المحاولة خلال ٥ ث".
            text = text.Replace("{" + i + "}", value, StringComparison.Ordinal);
        }

        // Returns the pattern after every value has been substituted in index order.
        return text;
    }
    /// <summary>
    /// Returns one language's text for a key, and is the single place where the language column is
    /// chosen. Short and Format both go through it.
    /// </summary>
    public static string Get(string key)
    {
        // TryGetValue avoids a KeyNotFoundException, so an unknown key never throws here. A null
        // key is not guarded, however, and the dictionary lookup itself rejects null.
        if (!Table.TryGetValue(key, out var row))
        {
            // The raw key is shown instead of text, so a missing entry shows up visibly in the UI
            // rather than as an empty label.
            return key;
        }

        // Only the exact values "en" and "ar" select English or Arabic. Any other language value
        // falls through to the Persian column, so Persian acts as the default. The Arabic text is
        // passed through Loc.Literal before it is returned, while Persian and English are returned
        // exactly as stored.
        var text = Loc.Language switch
        {
            "en" => row.En,
            "ar" => Loc.Literal(row.Ar),
            _ => row.Fa,
        };
        // The result comes straight from the table row or from Loc.Literal, with no further
        // processing.
        return text;
    }
}
