/*
 * Holds the shell's session side: startup against the device agent, the choice between the setup
 * wizard and the main workspace, section navigation gated by platform and role, login, logout,
 * session expiry, password change, password recovery, the licence prompt and the lite display
 * mode. StartAsync runs first: it launches the background loops, retries the first system read,
 * then ShowAfterSetup builds the child view models once and reuses them after that. Agent,
 * Session, Section and _pendingSection are shared by every path. Navigation that needs a login
 * parks its target in _pendingSection, and LoginAsync or RestoreSavedLoginAsync consumes it.
 * SwitchServer replaces Agent later, and RefreshLicenseAsync drops replies from an agent that has
 * been replaced.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class ShellViewModel : ObservableObject
{
    public string ClientLanguageFaName => Loc.Literal("فارسی");
    public string ClientLanguageEnName => Loc.Literal("English");
    public string ClientLanguageArName => Loc.Literal("العربية");
    /// <summary>
    /// Each flag compares the current Loc.Language with one fixed code, so at most one of the three
    /// is true at a time.
    /// </summary>
    public bool IsClientLanguageFa => Loc.Language == "fa";
    public bool IsClientLanguageEn => Loc.Language == "en";
    public bool IsClientLanguageAr => Loc.Language == "ar";

    /// <summary>
    /// Acts only in the viewer and only when the normalized request differs from the current
    /// language. A null language is passed on as "fa".
    /// </summary>
    [RelayCommand]
    private Task SetClientLanguageAsync(string? language) =>
        UiPlatform.IsViewer && Loc.Normalize(language) != Loc.Language
        ? LanguageService.SetAsync(language ?? "fa", Agent)
        : Task.CompletedTask;

    /// <summary>
    /// The constructor only stores the agent. Loops, child view models and the session all wait for
    /// StartAsync.
    /// </summary>
    public ShellViewModel(AgentClient agent)
    {
        Agent = agent;
    }

    [RelayCommand]
    private void DismissLicensePrompt()
    {
        // RefreshLicenseAsync opens the prompt only while this flag is false, so a dismissal keeps
        // the prompt closed through later refreshes.
        _licensePromptDismissed = true;
        LicensePromptOpen = false;
    }

    [RelayCommand]
    private async Task InstallPromptLicenseAsync()
    {
        // Blank or whitespace-only text is rejected here, before any agent call.
        if (string.IsNullOrWhiteSpace(LicensePromptText))
        {
            LicensePromptMessage = "متن مجوز را جای‌گذاری کنید.";
            return;
        }

        LicensePromptBusy = true;
        try
        {
            await Agent.InstallLicensePackAsync(LicensePromptText);
            LicensePromptText = "";
            LicensePromptMessage = null;
            // The refresh recomputes LicensePromptOpen, so the prompt closes by itself once the
            // device reports an installed pack.
            await RefreshLicenseAsync();
        }
        catch (Exception ex) { LicensePromptMessage = ex.Message; }
        finally { LicensePromptBusy = false; }
    }

    [RelayCommand]
    private async Task SyncPromptLicenseAsync()
    {
        LicensePromptBusy = true;
        try
        {
            await Agent.SyncLicenseAsync();
            await RefreshLicenseAsync();
            // If the refresh still leaves the prompt open, the device has no pack yet, so the
            // message asks the user to register one. The demo alternative is added only when
            // LicensePromptDemoAvailable is true. If the prompt closed, the message is cleared.
            LicensePromptMessage = LicensePromptOpen
                ? ("ارتباط با سرور لایسنس برقرار است، اما هنوز لایسنسی برای این شناسه ثبت نشده است. لایسنس را از پنل ثبت کنید و دوباره بررسی کنید" + (LicensePromptDemoAvailable ? "، یا دمو را فعال کنید." : "."))
                : null;
        }
        catch (Exception ex) { LicensePromptMessage = ex.Message; }
        finally { LicensePromptBusy = false; }
    }

    [RelayCommand]
    private async Task ActivatePromptDemoAsync()
    {
        LicensePromptBusy = true;
        try
        {
            await Agent.ActivateDemoLicenseAsync();
            LicensePromptMessage = null;
            await RefreshLicenseAsync();
        }
        catch (Exception ex) { LicensePromptMessage = ex.Message; }
        finally { LicensePromptBusy = false; }
    }

    /// <summary>
    /// Only SwitchServer replaces the agent. Code that awaits a call captures the agent first so it
    /// can tell whether the agent was swapped meanwhile.
    /// </summary>
    public AgentClient Agent { get; private set; }

    public void SwitchServer(AgentClient agent, LoginResponse session)
    {
        // When the agent is the same one, only the session is updated and the section re-checked.
        // Nothing is restarted.
        if (ReferenceEquals(Agent, agent))
        {
            if (!ReferenceEquals(Session, session)) Session = session;
            // The new session's role may forbid monitoring or reports, so the view falls back to
            // the live section.
            if (Section is "monitoring" or "reports" && !CanOpen(Section)) Section = LiveSection;
            return;
        }
        Agent = agent;
        // Agent is a plain auto-property, so its change notification is raised by hand.
        OnPropertyChanged(nameof(Agent));
        _workspace?.ServerChanged();
        WatchDeviceChanges();
        Session = session;
        if (Section is "monitoring" or "reports" && !CanOpen(Section))
            Section = LiveSection;
        // The usage tracker is stopped and started again so that it runs against the new agent.
        if (_usage is not null)
        {
            _usage.Stop();
            _usage.Start();
        }
        _workspace?.DeactivatePlayback();
        // The live and analytics sections are excluded here; analytics is toggled off and on below
        // so it reloads against the new agent. The ActivateAsync task is not awaited.
        if (_workspace is not null && Section is not (LiveSection or "analytics"))
            _workspace.ActivateAsync(Section);
        if (_analytics is not null && Section is "analytics")
        {
            _analytics.SetActive(false);
            _analytics.SetActive(true);
        }
        // Fire-and-forget. A reply that arrives after a later switch is ignored inside
        // RefreshLicenseAsync.
        _ = RefreshLicenseAsync();
    }

    public ObservableCollection<ServerChoice> ServerChoices { get; } = [];

    public event Action<string>? ServerChosen;

    [RelayCommand]
    private void ChooseServer(string? key)
    {
        // A null key does nothing. Any other key is handed to ServerChosen subscribers, if there
        // are any.
        if (key is not null) ServerChosen?.Invoke(key);
    }

    public ThemeService Theme => ThemeService.Instance;

    /// <summary>
    /// True while any modal is showing, including dialogs owned by the workspace and the startup
    /// overlay.
    /// </summary>
    public bool IsDialogOpen => ShowDeveloperAbout || ShowLogin
        || ShowRecovery || ShowMyPasswordChange || ShowSystemConfirmation
        || SystemOperationStarted || Workspace?.HasOpenDialog == true
        || _startup?.IsOpen == true;

    public HomeViewModel? Home => _home;
    public WorkspaceViewModel? Workspace => _workspace;
    public bool IsMainApp => SetupCompleted;
    /// <summary>
    /// The power menu needs the main app, a local console (not a browser) and a device that is not
    /// a container.
    /// </summary>
    public bool ShowPowerMenu => IsMainApp && IsLocalConsole && ApplianceAvailable;
    public bool HasLicenseWarning => !string.IsNullOrWhiteSpace(LicenseWarning);
    public bool IsLocalConsole => !UiPlatform.IsBrowser;
    public bool IsAdmin => Session?.Role == "admin";
    public bool IsOperator => Session?.Role is "admin" or "operator";
    /// <summary>
    /// With no session yet, playback and audio are allowed. Once a session exists, the role and
    /// feature set decide through UserFeatures.Effective.
    /// </summary>
    public bool CanNavigatePlayback => Session is null
        || UserFeatures.Effective(Session.Role, Session.Features).Playback;
    public bool CanHearAudio => Session is null
        || UserFeatures.Effective(Session.Role, Session.Features).Audio;
    // Adding/editing cameras is an operator privilege.
    public bool CanNavigateCameras => !UiPlatform.IsViewer
        && (Session is null || IsOperator);
    public bool CanNavigateAdmin => !UiPlatform.IsViewer
        && (Session is null || IsAdmin);
    /// <summary>
    /// Modules are the only admin area that the viewer opens, and only for an admin session.
    /// </summary>
    public bool CanNavigateModules => UiPlatform.IsViewer && IsAdmin;
    public bool ApplianceAvailable => !IsContainer;
    public bool ApplianceAdmin => IsAdmin && ApplianceAvailable;
    public bool ShowDeviceTools => !UiPlatform.IsViewer;
    public bool ShowLiteMode => ShowDeviceTools && ApplianceAvailable;
    public string ActiveUsername => Session?.Username ?? "";
    public string RecoveryCodeWatermark => "کد بازیابی (۸ رقم)";
    public string RecoveryContact =>
        "با پشتیبانی تیرانو تماس بگیرید: " + Bidi.Ltr("000-00000000") + " • " + Bidi.Ltr("support.example");

    /// <summary>
    /// RecoveryStep runs from 1 to 3 for the wizard steps, and 4 means done. Any other value gets
    /// the done title.
    /// </summary>
    public bool RecoveryStep1 => RecoveryStep == 1;
    public bool RecoveryStep2 => RecoveryStep == 2;
    public bool RecoveryStep3 => RecoveryStep == 3;
    public bool RecoveryDone => RecoveryStep == 4;
    public string RecoveryStepTitle => RecoveryStep switch
    {
        1 => "مرحله ۱ از ۳ • ثبت درخواست",
        2 => "مرحله ۲ از ۳ • دریافت و ورود کد",
        3 => "مرحله ۳ از ۳ • رمز تازه",
        _ => "رمز تغییر کرد"
    };

    /// <summary>
    /// Skips the online request for a user who already holds a code.
    /// </summary>
    [RelayCommand]
    private void RecoveryHaveCode()
    {
        RecoveryStatus = null;
        RecoveryStep = 2;
    }

    [RelayCommand]
    private void RecoveryContinue()
    {
        // Only presence is checked here. The code itself is validated by the device in
        // SubmitRecoveryAsync.
        if (string.IsNullOrWhiteSpace(RecoveryCode))
        {
            RecoveryStatus = "کد بازیابی را وارد کنید.";
            return;
        }
        RecoveryStatus = null;
        RecoveryStep = 3;
    }

    [RelayCommand]
    private void RecoveryBack()
    {
        RecoveryStatus = null;
        // Math.Max keeps the step at least 1: from step 3 it goes to 2, from step 1 it stays at 1.
        RecoveryStep = Math.Max(1, RecoveryStep - 1);
    }

    /// <summary>
    /// Failures are swallowed, and a blank firmware version leaves the current label as it was.
    /// </summary>
    private async Task RefreshAppVersionAsync()
    {
        try
        {
            var system = await Agent.GetSystemAsync();
            if (!string.IsNullOrWhiteSpace(system?.FirmwareVersion))
                AppVersionLabel = Bidi.Ltr(system.FirmwareVersion.Trim());
        }
        catch (Exception) { }
    }

    public async Task StartAsync()
    {
        // The watcher and the polling loops start before the device is reached, and none of them
        // is awaited.
        WatchDeviceChanges();
        _ = UpdateClockAsync();
        _ = IdleWatchdogAsync();
        _ = PollUsbEventsAsync();
        _ = PollArmStateAsync();
        _ = PollAlarmLiveAsync();
        // The first GetSystem call may fail with a connection error. Retry
        // briefly before concluding the device is unreachable.
        for (var attempt = 0; ; attempt++)
        {
            try
            {
                var system = await Agent.GetSystemAsync();
                // Language sync sits in the same try block, so its failure also counts as a failed
                // attempt and triggers a retry.
                await LanguageService.SyncFromDeviceAsync(Agent);
                IsContainer = system?.IsContainer ?? false;
                if (!string.IsNullOrWhiteSpace(system?.FirmwareVersion))
                    AppVersionLabel = Bidi.Ltr(system.FirmwareVersion.Trim());
                ShowAfterSetup(system?.SetupCompleted ?? false, startup: true,
                    unattendedInstall: system?.UnattendedInstall ?? false);
                // Startup initialization runs only on a set-up, local, non-container device.
                if (SetupCompleted && !UiPlatform.IsViewer && !IsContainer)
                    await InitializeStartupAsync();
                break;
            }
            catch (Exception) when (attempt < 40)
            {
                // The filter catches attempts 0 to 39, giving 40 waits of 250 ms, about 10 seconds
                // in all. A failure on attempt 40 falls through to the next catch and sets
                // FatalError.
                await Task.Delay(250);
            }
            catch (Exception)
            {
                FatalError = "ارتباط با سرویس دستگاه برقرار نشد. اتصال سرویس را بررسی کنید.";
                break;
            }
        }
    }

    /// <summary>
    /// Without completed setup, the local console gets the wizard and a browser gets a fatal
    /// message. With setup done, the child view models are built once and the post-setup page is
    /// shown.
    /// </summary>
    public void ShowAfterSetup(bool setupCompleted, bool startup = false,
        bool unattendedInstall = false)
    {
        SetupCompleted = setupCompleted;
        if (!setupCompleted)
        {
            if (UiPlatform.IsBrowser)
            {
                FatalError = "راه‌اندازی اولیهٔ دستگاه فقط از نمایشگر متصل به دستگاه انجام می‌شود.";
                return;
            }

            CurrentPage = new WizardViewModel(this, unattendedInstall);
            return;
        }

        // The ??= assignments make repeated calls reuse the existing children. The tour is stopped
        // only on the startup call.
        _home ??= new HomeViewModel(this, startup);
        if (startup) _home.StopTour();
        _workspace ??= new WorkspaceViewModel(this);
        _analytics ??= new AnalyticsViewModel(this);
        Section = LiveSection;
        // The post-setup page is created once, starting on the live section set just above.
        _postSetup ??= new PostSetupViewModel(_home, _workspace, _analytics, Section);
        _home.SetActive(true);
        CurrentPage = _postSetup;
        // A browser cannot use the app without a session, so the login dialog opens while a saved
        // login is tried in parallel.
        if (UiPlatform.IsBrowser && Session is null)
        {
            _pendingSection = LiveSection;
            ShowLogin = true;
            _ = RestoreSavedLoginAsync();
        }
        _ = RefreshLicenseAsync();
        _ = PollLicenseAsync();
    }

    [RelayCommand]
    private void Navigate(string target)
    {
        // Any navigation cancels a pending request to open the network ports after login.
        _openInfoPortsAfterLogin = false;
        if (!SetupCompleted) return;
        // The live section is always reachable, even without a session.
        if (target == LiveSection)
        {
            Section = LiveSection;
            return;
        }
        if (!CanOpen(target)) return;
        // With no session, the target is parked and the login dialog opens. LoginAsync opens the
        // section after it checks the target against the new role.
        if (Session is null)
        {
            _pendingSection = target;
            LoginError = null;
            LoginPassword = "";
            ShowRecovery = false;
            ShowLogin = true;
        }
        else
            OpenSection(target);
    }

    public void HandleSessionExpired()
    {
        if (Session is null) return;
        // The section is remembered before Session is cleared. CanOpen then runs with no session,
        // so only platform rules apply here, and the role is checked again at login. A section
        // that is not allowed falls back to "playback".
        var target = Section;
        Session = null;
        Agent.SetSessionToken(null);
        SaveLogin(null);
        CancelMyPasswordChange();
        Section = LiveSection;
        _pendingSection = target != LiveSection && CanOpen(target)
            ? target : "playback";
        LoginPassword = "";
        LoginError = "نشست شما پایان یافت؛ دوباره وارد شوید.";
        ShowRecovery = false;
        ShowLogin = true;
    }

    public void ShowLoginForLive() => ShowLoginDialog();

    [RelayCommand]
    private void ShowLoginDialog()
    {
        if (!SetupCompleted || Session is not null) return;
        _pendingSection = LiveSection;
        LoginError = null;
        ShowRecovery = false;
        ShowLogin = true;
    }

    [RelayCommand]
    private void CancelLogin()
    {
        // In a browser without a session the login dialog cannot be dismissed, because nothing is
        // usable behind it.
        if (UiPlatform.IsBrowser && Session is null)
            return;
        _pendingSystemAction = null;
        _openInfoPortsAfterLogin = false;
        ShowLogin = false;
        LoginPassword = "";
        Section = LiveSection;
    }

    /// <summary>
    /// A target passes only if it is a known section and clears every rule. For example:
    /// "analytics" fails on a container; "monitoring" and "reports" fail outside the viewer; in the
    /// viewer only playback, analytics, monitoring and reports pass. With a session, "cameras"
    /// needs admin or operator, and the remaining sections need admin, so an operator asking for
    /// "users" is refused. With no session, role checks are skipped.
    /// </summary>
    private bool CanOpen(string target) => target switch
    {
        "playback" or "cameras" or "storage" or "reports" or "users" or "system" or "analytics" or "monitoring" => true,
        _ => false
    } && !(IsContainer && target == "analytics")
      && !(target is "monitoring" or "reports" && !UiPlatform.IsViewer)
      && !(UiPlatform.IsViewer && target is not ("playback" or "analytics" or "monitoring" or "reports"))
      && (Session is null || target switch
      {
          "playback" => CanNavigatePlayback,
          "analytics" => !IsContainer,
          "cameras" => Session.Role is "admin" or "operator",
          _ => Session.Role == "admin"
      });

    private void OpenSection(string target)
    {
        Section = target;
        if (_postSetup is not null)
        {
            // The post-setup page is pointed at the target as well and made current again, in case
            // another page was showing.
            _postSetup.Section = target;
            CurrentPage = _postSetup;
            if (UiPlatform.IsBrowser && Session is null)
            {
                _pendingSection = LiveSection;
                ShowLogin = true;
            }
        }

        // Activation is not awaited, so the section may show before its data arrives.
        if (_workspace is not null && target != LiveSection)
            _ = _workspace.ActivateAsync(target);
    }

    public void OpenAnalyticsLicense()
    {
        // The flag asks the workspace to show the licence card once the system section opens.
        if (_workspace is not null) _workspace.LicenseCardRequested = true;
        if (IsAdmin) Navigate("system");
        else
        {
            _pendingSection = "system";
            LoginUsername = LoginPassword = "";
            LoginError = null;
            ShowLogin = true;
        }
    }

    private static void SaveLogin(LoginResponse? login)
    {
        // Only the browser keeps the login. An empty string marks it as cleared, and
        // RestoreSavedLoginAsync treats empty as nothing saved.
        if (!UiPlatform.IsBrowser) return;
        try
        {
            UiPlatform.Current.WritePreference(
                "login",
                login is null ? "" : JsonSerializer.Serialize(login, AgentJson.Default.LoginResponse));
        }
        catch (Exception) { }
    }

    private async Task RestoreSavedLoginAsync()
    {
        try
        {
            var stored = UiPlatform.Current.ReadPreference("login");
            // Saved data is JSON for a LoginResponse, and a missing or empty token ends the
            // restore.
            if (string.IsNullOrEmpty(stored)) return;
            var login = JsonSerializer.Deserialize<LoginResponse>(stored, AgentJson.Default.LoginResponse);
            if (login is null || string.IsNullOrEmpty(login.Token)) return;
            Agent.SetSessionToken(login.Token);
            // The camera request checks that the saved token is still accepted. A rejection throws
            // and takes the cleanup path below.
            await Agent.GetCamerasAsync();
            // A manual login that finished during the check wins, and the stored login is
            // discarded.
            if (Session is not null) return;
            Session = login;
            ShowLogin = false;
            MarkActivity();
            if (CanOpen(_pendingSection)) OpenSection(_pendingSection);
            else Section = LiveSection;
        }
        catch (Exception)
        {
            // The token is cleared only if no session was set meanwhile, so a concurrent
            // successful login keeps its token.
            if (Session is null)
            {
                Agent.SetSessionToken(null);
                SaveLogin(null);
            }
        }
    }

    [RelayCommand]
    private async Task LoginAsync()
    {
        // The busy flag stops a second submit while one is still in flight.
        if (LoginBusy) return;
        // The username must not be blank, but the password is only required to be non-empty, and
        // it is sent untrimmed.
        if (string.IsNullOrWhiteSpace(LoginUsername) || string.IsNullOrEmpty(LoginPassword))
        {
            LoginError = "نام کاربری و رمز عبور را وارد کنید.";
            return;
        }
        LoginBusy = true;
        LoginError = null;
        try
        {
            var login = await Agent.LoginAsync(new LoginRequest(LoginUsername.Trim(), LoginPassword));
            if (login is null || string.IsNullOrEmpty(login.Token))
            {
                LoginError = "ورود انجام نشد.";
                return;
            }
            Agent.SetSessionToken(login.Token);
            Session = login;
            SaveLogin(login);
            LoginPassword = "";
            MarkActivity();
            // Hidden while still busy, so the live target is queued once, when busy clears.
            ShowLogin = false;
            // The pending target is consumed, so it applies to this login only. A live or
            // disallowed target falls back to the live section.
            var target = _pendingSection;
            _pendingSection = null;
            if (target is not null && target != LiveSection && CanOpen(target)) OpenSection(target);
            else Section = LiveSection;
            // A system action that resumes takes precedence. The ports dialog opens only when no
            // action was resumed.
            if (!ResumeSystemActionAfterLogin() && _openInfoPortsAfterLogin)
            {
                _openInfoPortsAfterLogin = false;
                Workspace?.Network.OpenPortsCommand.Execute(null);
            }
        }
        catch (AgentApiException ex) { LoginError = ex.Message; }
        catch (Exception) { LoginError = "ارتباط با سرویس دستگاه برقرار نشد."; }
        finally { LoginBusy = false; }
    }

    /// <summary>
    /// Reads the licence: the warning banner follows its issues, and an admin session on a device
    /// with no licence pack gets the licence prompt until it is dismissed. Device notices are
    /// refreshed with it.
    /// </summary>
    public async Task RefreshLicenseAsync()
    {
        // The agent is captured so that the reply can be compared with the agent that is current
        // when it arrives.
        var agent = Agent;
        try
        {
            // The start time, not the finish time, is recorded, and PollLicenseAsync checks it
            // before refreshing again.
            var began = DateTimeOffset.UtcNow;
            var license = await agent.GetLicenseAsync();
            // A reply from a replaced agent is dropped.
            if (license is not null && ReferenceEquals(agent, Agent))
            {
                _licenseRefreshedAt = began;
                // All issue messages are joined with spaces, and an empty list clears the warning.
                LicenseWarning = license.Issues.Count > 0 ? string.Join(" ", license.Issues.Select(i => i.Message)) : null;
                Controls.LicenseNotice.State.Warning = HasLicenseWarning;
                LicensePromptSerial = license.DeviceSerial;
                LicensePromptDemoAvailable = license.DemoAvailable;
                LicensePromptOnline = license.OnlineLicensing;
                LicensePromptManual = license.OfflineActivation;
                LicensePromptOpen = IsAdmin && !_licensePromptDismissed && !UiPlatform.IsViewer
                    && license.Packs.Count == 0 && !license.IsDevelopmentLicense;
            }
        }
        catch (Exception) { }
        // Device notices refresh even when the licence read failed or was dropped.
        await RefreshDeviceNoticesAsync();
    }

    [RelayCommand]
    private async Task LogoutAsync()
    {
        _pendingSystemAction = null;
        CancelSystemAction();
        try
        {
            // The server logout is attempted only with a session. Its failure is ignored, and
            // local sign-out always proceeds.
            if (Session is not null) await Agent.LogoutAsync();
        }
        catch (Exception) { }
        Session = null;
        Agent.SetSessionToken(null);
        SaveLogin(null);
        // The browser goes straight back to the login dialog, while the local console returns to
        // the live view.
        ShowLogin = UiPlatform.IsBrowser;
        ShowRecovery = false;
        CancelMyPasswordChange();
        Section = LiveSection;
        UiPlatform.Current.SignedOut();
    }

    [RelayCommand]
    private async Task OpenRecoveryAsync()
    {
        // The viewer has no recovery flow.
        if (UiPlatform.IsViewer) return;
        ShowLogin = false;
        ShowRecovery = true;
        RecoveryStatus = null;
        // Blank every field on each fresh entry and default the recovery
        // account back to admin.
        RecoveryCode = RecoveryPassword = RecoveryConfirm = "";
        RecoveryUsername = "admin";
        // Recovery always starts at the request step.
        RecoveryStep = 1;
        try
        {
            // The serial and challenge are fetched on each entry. If the fetch fails, the step
            // stays at 1 with an error message.
            var challenge = await Agent.GetRecoveryChallengeAsync();
            RecoverySerial = challenge.DeviceSerial;
            RecoveryChallenge = challenge.Challenge;
        }
        catch (Exception)
        {
            RecoveryStatus = "دریافت چالش بازیابی انجام نشد. اتصال دستگاه را بررسی و دوباره تلاش کنید.";
        }
    }

    [RelayCommand]
    private void ReturnToLogin()
    {
        ShowRecovery = false;
        // Secret fields are cleared on the way out. The username and the challenge are kept.
        RecoveryCode = RecoveryPassword = RecoveryConfirm = "";
        ShowLogin = true;
        LoginError = null;
    }

    [RelayCommand]
    private void ReturnToLiveFromRecovery()
    {
        ShowRecovery = false;
        RecoveryCode = RecoveryPassword = RecoveryConfirm = "";
        Section = LiveSection;
    }

    [RelayCommand]
    private void OpenMyPasswordChange()
    {
        // Only a signed-in user can change their own password.
        if (Session is null) return;
        PasswordChangeError = null;
        CurrentPassword = NewPassword = ConfirmPassword = "";
        ShowMyPasswordChange = true;
    }

    [RelayCommand]
    private void CancelMyPasswordChange()
    {
        ShowMyPasswordChange = false;
        CurrentPassword = NewPassword = ConfirmPassword = "";
        PasswordChangeError = null;
    }

    [RelayCommand]
    private async Task ChangeMyPasswordAsync()
    {
        if (PasswordChangeBusy) return;
        // The new password must match its confirmation and pass PasswordSecurity.IsValid before
        // any call is made.
        if (NewPassword != ConfirmPassword || !Gallenia.Device.Contracts.PasswordSecurity.IsValid(NewPassword))
        {
            PasswordChangeError = "رمز تازه باید با تکرار آن یکسان و شامل دست‌کم ۶ نویسه باشد.";
            return;
        }

        PasswordChangeBusy = true;
        PasswordChangeError = null;
        try
        {
            // The password changed is the signed-in session's user. On success the dialog closes
            // and its fields are cleared.
            await Agent.ChangePasswordAsync(ActiveUsername, new ChangePasswordRequest(CurrentPassword, NewPassword));
            CancelMyPasswordChange();
        }
        catch (AgentApiException ex)
        {
            PasswordChangeError = ex.Message;
        }
        catch (Exception)
        {
            PasswordChangeError = "تغییر رمز انجام نشد. ارتباط دستگاه را بررسی کنید.";
        }
        finally { PasswordChangeBusy = false; }
    }

    [RelayCommand]
    private async Task RequestOnlineRecoveryAsync()
    {
        if (RecoveryBusy) return;
        RecoveryBusy = true;
        try
        {
            // The trimmed username is sent. The returned challenge replaces the stored one even
            // when delivery fails, so a later submit uses it.
            var response = await Agent.RequestOnlineRecoveryAsync(new OnlineRecoveryRequest(RecoveryUsername.Trim()));
            RecoveryChallenge = response.Challenge;
            // Only this exact server text is swapped for a local message. Any other message is
            // shown as the server sent it.
            var message = response.Message == "Online recovery is disabled."
                ? "بازیابی آنلاین روی این دستگاه غیرفعال است."
                : response.Message;
            if (response.Delivered)
            {
                RecoveryStatus = null;
                RecoveryStep = 2;
            }
            else
            {
                RecoveryStatus = "ثبت درخواست انجام نشد. " + message
                    + " اگر کد بازیابی دارید، «کد دارم» را بزنید.";
            }
        }
        catch (AgentApiException ex)
        {
            RecoveryStatus = "درخواست آنلاین انجام نشد. " + ex.Message + " کد آفلاین را وارد کنید.";
        }
        catch (Exception)
        {
            RecoveryStatus = "ارتباط با سرور تیرانو برقرار نشد. کد بازیابی آفلاین دستگاه را وارد کنید.";
        }
        finally { RecoveryBusy = false; }
    }

    [RelayCommand]
    private async Task SubmitRecoveryAsync()
    {
        if (RecoveryBusy) return;
        // The same password rule as ChangeMyPasswordAsync is applied before the device is asked to
        // reset.
        if (RecoveryPassword != RecoveryConfirm || !Gallenia.Device.Contracts.PasswordSecurity.IsValid(RecoveryPassword))
        {
            RecoveryStatus = "رمز تازه و تکرار آن باید یکسان باشد و دست‌کم ۶ نویسه داشته باشد.";
            return;
        }

        RecoveryBusy = true;
        try
        {
            // The reset sends the challenge from OpenRecoveryAsync or the online request, together
            // with the trimmed code.
            var response = await Agent.ResetPasswordAsync(
                new RecoveryResetRequest(RecoveryUsername.Trim(), RecoveryChallenge, RecoveryCode.Trim(), RecoveryPassword));
            RecoveryStatus = response.Message;
            RecoveryPassword = RecoveryConfirm = RecoveryCode = "";
            RecoveryStep = 4;
        }
        catch (AgentApiException ex)
        {
            RecoveryStatus = ex.Message;
            // An API rejection returns to the code step and clears the code. Other failures return
            // there too but keep the code for a retry.
            RecoveryStep = 2;
            RecoveryCode = "";
        }
        catch (Exception)
        {
            RecoveryStatus = "کد بازیابی معتبر نیست، منقضی شده یا ارتباط دستگاه برقرار نشد.";
            RecoveryStep = 2;
        }
        finally { RecoveryBusy = false; }
    }

    public void MarkActivity()
    {
        // Resetting the activity time and the idle flag restarts the idle count. Any user activity
        // also cancels the startup overlay.
        _lastActivity = DateTimeOffset.UtcNow;
        _idleReturned = false;
        CancelStartup();
    }

    private async Task PollLicenseAsync()
    {
        // Checks every 10 seconds while setup stays complete, skipping the refresh when
        // PushedRecently judges the last refresh start recent.
        while (SetupCompleted)
        {
            await Task.Delay(TimeSpan.FromSeconds(10));
            if (!PushedRecently(_licenseRefreshedAt)) await RefreshLicenseAsync();
        }
    }

    public DisplayModeService DisplayMode => DisplayModeService.Instance;

    public bool? DeviceLiteMode { get; private set; }

    [RelayCommand]
    private async Task ToggleDisplayModeAsync()
    {
        if (UiPlatform.IsViewer || IsContainer) return;
        // The mode is applied locally at once. _localDisplayMode marks that this session's choice
        // holds until the device confirms it.
        var lite = !DisplayMode.IsLite;
        _localDisplayMode = true;
        DisplayMode.SetLite(lite);
        DisplayModeTip = "حالت سبک";
        // Only an admin may save the mode to the device's startup settings, so for others the
        // change stays local.
        if (!IsAdmin)
            return;
        try
        {
            var current = await Agent.GetStartupSettingsAsync();
            var saved = await Agent.SetStartupSettingsAsync(
                current with { LiteMode = lite });
            // A returned LiteMode that differs means the device ignored the property. Throwing
            // routes this to the "not saved" message.
            if (saved.LiteMode != lite)
                throw new InvalidOperationException("Older agent"); // older agent ignored the property
            _localDisplayMode = false; // device now owns the mode
            SetStartupSettings(saved);
        }
        catch (Exception)
        {
            DisplayModeTip = "حالت سبک؛ ذخیره نشد، فقط در این نشست اعمال شد.";
        }
    }

    public void StartDisplayModePolling()
    {
        // _displayPolling refuses a second start. Each start hands the loop a fresh generation
        // number.
        if (_displayPolling || UiPlatform.IsViewer || IsContainer) return;
        _displayPolling = true;
        PollDisplayModeAsync(++_displayPollGeneration);
    }

    public void StopDisplayModePolling()
    {
        _displayPolling = false;
        // Bumping the generation leaves the running loop with a number that no longer matches the
        // current one.
        _displayPollGeneration++;
    }
}
