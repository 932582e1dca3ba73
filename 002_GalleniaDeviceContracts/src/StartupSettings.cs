namespace Gallenia.Device.Contracts;

// CameraStorageOrder survives restarts too, but via explicit camera orders - not here.
public record StartupSettings(
    LanguageSetting Language,
    // First boot: not decided yet. True: onboarding is exactly Language then TimezoneDate
    // (WelcomePage and NetworkCablesPage skipped). False: the full per-OS screen list.
    bool? SkipInitialScreens);

// Blank = system default; valid values include Language.Supported codes (e.g. en-US, tr-TR).
public record LanguageSetting(string Language);
