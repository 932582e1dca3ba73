using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Platform;

namespace Gallenia.Device.UI.Services;

/// <summary>
/// The whole interface is authored in Persian and its strings are the dictionary keys. Other languages
/// are produced at display time from a loaded asset (exact text, then templates, then known fragments
/// inside longer text). Persian strings set on displayed text properties are translated by
/// <see cref="Install"/>'s interceptor.
/// </summary>
public static class Loc
{
    public static string Language { get; private set; } = "fa";

    public static event Action? LanguageChanged;

    public static readonly string[] Languages = ["fa", "en", "ar"];

    public static string Normalize(string? language) => language?.Trim().ToLowerInvariant() switch
    {
        "en" => "en",
        "ar" => "ar",
        _ => "fa",
    };

    /// <summary>
    /// Arabic is right-to-left like Persian, so only English flows left-to-right.
    /// </summary>
    public static bool IsRtl => Language != "en";
    public static FlowDirection Flow => IsRtl ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
    public static TextAlignment TextAlign => IsRtl ? TextAlignment.Right : TextAlignment.Left;

    /// <summary>Calendar for displayed dates: Persian in Persian, Gregorian elsewhere.</summary>
    public static System.Globalization.Calendar Cal => Language == "fa" ? new PersianCalendar() : new GregorianCalendar();

    public static string NativeName(string language) => language switch
    {
        "en" => "English",
        "ar" => "العربية",
        _ => "فارسی",
    };

    public static void Initialize(string language)
    {
        Language = Normalize(language);
        // Tables are loaded before the interceptor is installed, so the first intercepted values
        // can already be translated.
        Load();
        Install();
    }

    public static void Set(string language)
    {
        var normalized = Normalize(language);
        if (normalized == Language) return;
        Language = normalized;
        Load();
        LanguageChanged?.Invoke();
    }

    /// <summary>Parameterised templates come from asset keys containing placeholders: "a {0} b {1}" ⇒ regex.</summary>
    private static Dictionary<string, string> _exact = new(StringComparer.Ordinal);
    private static List<(Regex Pattern, string Template)> _templates = [];
    private static Regex? _fragments;
    /// <summary>Exact keys of at least two characters, translated as fragments inside longer text.
    /// Longest fragments win and never match inside Persian words.</summary>
    private static Dictionary<string, string> _fragmentMap = new(StringComparer.Ordinal);

    /// <summary>Marks a string as deliberately untranslated (English tags, IPs, URLs): the
    /// interceptor leaves it byte-for-byte unchanged.</summary>
    private const char WordJoiner = '\u2060';
    /// <summary>
    /// The invisible word joiner prefix makes Translate return the text as given and makes
    /// ReportUntranslated skip it.
    /// </summary>
    public static string Literal(string text) => WordJoiner + text;

    private static readonly Regex Persian = new(@"[\u0600-\u06FF\u0750-\u077F\uFB50-\uFDFF\uFE70-\uFEFF]", RegexOptions.Compiled);
    public static bool HasPersian(string? s) => !string.IsNullOrEmpty(s) && Persian.IsMatch(s);

    private static readonly ConcurrentDictionary<string, string> Cache = new(StringComparer.Ordinal);
    private static readonly Regex Untranslated = new(@"[پچژگیکۀ]", RegexOptions.Compiled);

    private static readonly ConcurrentDictionary<string, byte> Reported = new(StringComparer.Ordinal);
    private static readonly bool LogUntranslated = System.Environment.GetEnvironmentVariable("GALLENIA_I18N_LOG") == "1";

    private static void ReportUntranslated(string source, string result)
    {
        // Logging is opt-in and capped near 2000 entries. English flags any Arabic-script letter;
        // Arabic flags only Persian-specific letters, because shared letters are valid Arabic.
        if (!LogUntranslated || source[0] == WordJoiner || Reported.Count > 2000
            || !(Language == "en" ? HasPersianLetter(result) : Untranslated.IsMatch(result))) return;
        if (Reported.TryAdd(source, 0))
            Console.Error.WriteLine($"[i18n-missing:{Language}] " + source.Replace("\n", "\\n"));
    }

    /// <summary>Any Arabic-script letter, including those shared with Arabic, so leftovers are caught
    /// in English. The Persian-only letters (پچژگ) already live in <see cref="Untranslated"/>.</summary>
    private static bool HasPersianLetter(string s)
    {
        foreach (var c in s)
            if (c is >= '\u0621' and <= '\u064A' or >= '\u0671' and <= '\u06D3') return true;
        return false;
    }

    private static string Translate(string text)
    {
        // T has already rejected empty text, so text[0] exists.
        if (text[0] == WordJoiner) return text;                // explicitly marked: LTR tag/IP/URL

        // Left-to-right and right-to-left marks are stripped from the lookup key.
        var key = text.Replace("\u200E", "").Replace("\u200F", "");
        // Text with no Persian still gets digit and punctuation conversion. The marks are dropped
        // only if some were present.
        if (!Persian.IsMatch(key)) return Digits(key == text ? text : key);   // nothing to translate

        if (_exact.TryGetValue(key, out var exact)) return Digits(exact);

        // A known key surrounded by whitespace: translate just its trimmed core.
        var trimmed = key.Trim();
        // Surrounding whitespace is kept around the translated core.
        if (trimmed.Length > 0 && trimmed.Length != key.Length && _exact.TryGetValue(trimmed, out var core))
        {
            var at = key.IndexOf(trimmed, StringComparison.Ordinal);
            return Digits(key[..at] + core + key[(at + trimmed.Length)..]);
        }

        // Multi-line text: translate line by line, so no template's capture runs across lines.
        if (key.Contains('\n'))
        {
            // Empty lines are kept, so the line count is unchanged.
            var lines = key.Split('\n');
            for (var i = 0; i < lines.Length; i++)
                if (lines[i].Length > 0) lines[i] = T(lines[i]);
            return Digits(string.Join("\n", lines));
        }

        foreach (var (pattern, template) in _templates)
        {
            // Templates are ordered longest pattern first by Load, so the most specific one wins.
            var m = pattern.Match(trimmed.Length > 0 ? trimmed : key);
            if (!m.Success) continue;
            var result = template;
            // Each captured value is translated through T. For key "a {0} b" and input "a x b",
            // T("x") replaces {0} in the template.
            for (var i = 1; i < m.Groups.Count; i++) result = result.Replace("{" + (i - 1) + "}", T(m.Groups[i].Value));
            return Digits(result);
        }

        // Other longer runs: translate the known constants as units inside the run.
        return Digits(_fragments == null ? key : _fragments.Replace(key, m =>
            _fragmentMap.TryGetValue(m.Value, out var v) ? v
            : _fragmentMap.FirstOrDefault(p => p.Key.Trim() == m.Value).Value ?? m.Value));
    }

    /// <summary>English gets Western digits and punctuation; Arabic gets Arabic-Indic digits in place
    /// of Persian ones; Persian text is left unchanged.</summary>
    public static string Digits(string s)
    {
        if (Language == "fa" || s.Length == 0) return s;
        StringBuilder? b = null;
        for (var i = 0; i < s.Length; i++)
        {
            var c = s[i];
            var d = c;
            if (Language == "en")
            {
                // Both Arabic-Indic and Persian digits become ASCII digits in English.
                if (c is >= '٠' and <= '٩') d = (char)('0' + (c - '٠'));
                else if (c is >= '۰' and <= '۹') d = (char)('0' + (c - '۰'));
                else if (c == '،') d = ',';
                else if (c == '؛') d = ';';
                else if (c == '؟') d = '?';
                else if (c == '٫') d = '.';
                else if (c == '٬') d = ',';
                else if (c == '٪') d = '%';
            }
            else if (c is >= '\u06F0' and <= '\u06F9') d = (char)('\u0660' + (c - '\u06F0'));
            // The builder is created only at the first changed character, with the unchanged
            // prefix copied in. Text that needs no change returns the same instance.
            if (d != c) (b ??= new StringBuilder(s, 0, i, s.Length)).Append(d);
            else b?.Append(c);
        }
        return b?.ToString() ?? s;
    }

    private static void Load()
    {
        // Cached results belong to the previous language, so all tables are reset before loading.
        Cache.Clear();
        _exact = new(StringComparer.Ordinal);
        _templates = [];
        _fragments = null;
        _fragmentMap = new(StringComparer.Ordinal);
        // Persian is the source language, so it needs no asset and the tables stay empty.
        if (Language == "fa") return;
        Dictionary<string, string>? map = null;
        try
        {
            // A missing or malformed asset leaves the tables empty, and text then shows
            // untranslated instead of throwing.
            using var stream = AssetLoader.Open(new Uri($"avares://gallenia-ui/Assets/i18n/{Language}.json"));
            map = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
        }
        catch (Exception)
        {
        }

        if (map is null) return;

        var templates = new List<(Regex, string)>();
        var fragments = new Dictionary<string, string>(StringComparer.Ordinal);
        foreach (var (key, value) in map)
        {
            // A placeholder key becomes an anchored regex. For example, "a {0} b" becomes ^a\
            // (.+?)\ b$, with groups numbered in the order the placeholders appear.
            if (key.Contains("{0}", StringComparison.Ordinal))
            {
                var pattern = new StringBuilder("^");
                var last = 0;
                foreach (Match placeholder in new Regex(@"\{\d+\}").Matches(key))
                {
                    pattern.Append(Regex.Escape(key[last..placeholder.Index])).Append("(.+?)");
                    last = placeholder.Index + placeholder.Length;
                }

                pattern.Append(Regex.Escape(key[last..])).Append('$');
                try
                {
                    // A pattern that fails to compile is skipped instead of aborting the load.
                    templates.Add((new Regex(pattern.ToString(), RegexOptions.Singleline | RegexOptions.CultureInvariant), value));
                }
                catch (ArgumentException)
                {
                }

                continue;
            }

            _exact[key] = value;
            // Single-character keys are left out of fragment matching so stray letters in longer
            // text are not replaced.
            if (key.Trim().Length >= 2) fragments[key] = value;
        }

        _templates = [.. templates.OrderByDescending(t => t.Item1.ToString().Length)];
        _fragmentMap = fragments;
        if (fragments.Count > 0)
        {
            var alternation = string.Join("|", fragments.Keys.Select(k => k.Trim()).Where(k => k.Length >= 2).Distinct().OrderByDescending(k => k.Length).Select(Regex.Escape));
            // The lookarounds stop a fragment from matching inside a longer Arabic-script word.
            // Longest keys come first because alternation takes the first branch that matches.
            _fragments = new Regex(@"(?<![\u0600-\u06FF])(?:" + alternation + @")(?![\u0600-\u06FF])", RegexOptions.CultureInvariant);
        }
    }

    /// <summary>Persian text, translated at display time for the other languages. Empty and
    /// non-Persian text is returned unchanged.</summary>
    public static string T(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? "";
        // Persian is returned as written and is never cached.
        if (Language == "fa") return text;
        if (Cache.TryGetValue(text, out var hit)) return hit;

        var result = Translate(text);
        // Clearing everything at the limit bounds memory at the cost of retranslating.
        if (Cache.Count > 20000) Cache.Clear();   // guard: bounded for pathological unbounded input
        Cache[text] = result;
        // The result is cached as mapping to itself, so translated text that comes back through T
        // is returned unchanged.
        Cache.TryAdd(result, result);
        ReportUntranslated(text, result);
        return result;
    }

    // ---------- automatic detection over every Persian-displaying property ----------

    private static void Install()
    {
        // The subscriptions are static and never removed, so installing twice would translate
        // every value twice.
        if (_installed) return;
        _installed = true;
        Subscribe<TextBlock>(TextBlock.TextProperty);
        Subscribe<Run>(Run.TextProperty);
        Subscribe<TextBox>(TextBox.WatermarkProperty);
        Subscribe<Window>(Window.TitleProperty);
        Subscribe<ComboBox>(ComboBox.PlaceholderTextProperty);
        SubscribeObject(ContentControl.ContentProperty);
        SubscribeObject(HeaderedContentControl.HeaderProperty);
        SubscribeObject(ToolTip.TipProperty);
        Subscribe<Control>(AutomationProperties.NameProperty);
    }

    private static bool _installed;

    private sealed class ActionObserver<T>(Action<T> onNext) : IObserver<T>
    {
        public void OnNext(T value) => onNext(value);
        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }
    }

    private static void Subscribe<TControl>(AvaloniaProperty<string?> property) where TControl : AvaloniaObject
        => property.Changed.Subscribe(new ActionObserver<AvaloniaPropertyChangedEventArgs<string?>>(e =>
        {
            // SetCurrentValue raises Changed again. T then returns the value from its self-mapped
            // cache entry, which is equal, so no further set happens.
            if (Language == "fa" || e.Sender is not TControl control || e.NewValue.GetValueOrDefault() is not { Length: > 0 } value) return;
            var translated = T(value);
            if (!ReferenceEquals(translated, value) && translated != value)
                control.SetCurrentValue(property, translated);
        }));

    private static void SubscribeObject(AvaloniaProperty<object?> property)
        => property.Changed.Subscribe(new ActionObserver<AvaloniaPropertyChangedEventArgs<object?>>(e =>
        {
            if (Language == "fa") return;
            // Only string content is translated. Controls and other content objects pass through
            // untouched.
            if (e.NewValue.GetValueOrDefault() is not string { Length: > 0 } value) return;
            var translated = T(value);
            if (translated != value) e.Sender.SetCurrentValue(property, translated);
        }));

}
