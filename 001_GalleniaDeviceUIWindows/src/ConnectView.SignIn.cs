/*
 * Signs the viewer in to a device through one of four methods (typed address, serial number,
 * temporary code, or a device picked from network discovery), then saves the server entry and
 * hands the live connection to the platform. ConnectAsync validates the form, creates a
 * CancellationTokenSource in _attempt and runs the chosen route. A non-null _attempt means a
 * sign-in is in progress, and _opening means a connection has been won and the form stays frozen.
 * On success every route sets _attempt to null before HandOff, so its finally block leaves the
 * form busy. Failures come back through ShowError as message keys, and a changed TLS key pauses
 * the attempt on the trust overlay until the user answers.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Security.Cryptography;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Threading;
using Avalonia.Input;
using Avalonia.Interactivity;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.MultiServer;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows;

public sealed partial class ConnectView : UserControl
{
    private void ApplyTheme()
    {
        // In light mode the moon icon is shown and the tooltip uses "theme.night"; in dark mode
        // the sun icon is shown and the tooltip uses "theme.day".
        var light = ThemeService.Instance.IsLight;
        SunIcon.IsVisible = !light;
        MoonIcon.IsVisible = light;
        ToolTip.SetTip(ThemeButton, ViewerText.Get(light ? "theme.night" : "theme.day"));
    }

    /// <summary>
    /// Maps an error key to the text box to outline as invalid. "err.device" and unknown keys map
    /// to no box, so only the message row shows the error.
    /// </summary>
    private TextBox? FieldFor(string? key) => key switch
    {
        "err.address" => ServerBox, "err.serial" => SerialBox, "err.code" => CodeBox, "err.device" => null,
        "err.username" => UserBox, "err.password" => PasswordBox, _ => null
    };

    private void ShowError(string? key, string? message = null)
    {
        // Remembers the key and message so the text can be rebuilt later, then clears every
        // outline before setting the new one.
        _errorKey = key; _errorMessage = message;
        foreach (var box in new[] { ServerBox, SerialBox, UserBox, PasswordBox }) box.Classes.Set("invalid", false);
        // A non-empty message wins over the key and is localized with Loc.T.
        var text = !string.IsNullOrEmpty(message) ? Loc.T(message) : key is null ? null : ViewerText.Get(key);
        // When there is no text (for example ShowError(null)), the row drops its error style and
        // shows the helper text for the current method instead.
        var has = !string.IsNullOrEmpty(text);
        if (has && FieldFor(key) is { } field) field.Classes.Set("invalid", true);
        MessageRow.Classes.Set("error", has); MessageIcon.IsVisible = has;
        MessageText.Text = has ? text : (_method == "ip" ? ViewerText.Get("server.helper") : _method == "serial" ? ViewerText.Get("serial.helper") : _method == "code" ? ViewerText.Get("code.helper") : ViewerText.Get("network.helper"));
        ToolTip.SetTip(MessageText, has ? text : null);
        // Server rows are rebuilt on every error change, so they reflect the new error state.
        RebuildServerRows();
    }

    internal void ShowProgress(string key) => Dispatcher.UIThread.Post(() =>
    {
        // Posted to the UI thread because the serial ladder calls this from its own progress
        // callbacks. The _attempt check stops a late progress report from overwriting the text
        // after the attempt has ended.
        if (_attempt is not null) BusyText.Text = ViewerText.Get(key);
    });

    private void SetBusy(bool busy)
    {
        // While busy, the fields, tabs and language buttons are locked and the connect button
        // shows its busy content.
        Fields.IsEnabled = !busy; RefreshButton.IsEnabled = TabCode.IsEnabled = TabSerial.IsEnabled = TabIp.IsEnabled = TabNetwork.IsEnabled = !busy;
        foreach (var b in new[] { LangFa, LangEn, LangAr }) b.IsEnabled = !busy; ConnectIdle.IsVisible = !busy; ConnectBusy.IsVisible = busy;
        // The connect button stays clickable while busy, so a running attempt can be cancelled. It
        // stops taking input only once _opening is set, because by then the connection is already
        // being handed off.
        ConnectButton.IsHitTestVisible = !_opening;
        ToolTip.SetTip(ConnectButton, busy && !_opening ? ViewerText.Get("cancel") : null);
        BusyText.Text = ViewerText.Get(_opening ? "opening" : "connecting");
        RebuildServerRows();
        // Once the form leaves the busy state, OnServersChanged is queued at Background priority
        // if the servers panel is visible.
        if (!busy && ServersPanel.IsVisible) Dispatcher.UIThread.Post(OnServersChanged, DispatcherPriority.Background);
    }

    /// <summary>
    /// Freeze the form the instant sign-in succeeds and the underlying stream
    /// is ours — the remaining setup (device language, the password move into
    /// the secure store) and the window swap happen with it frozen, never with
    /// a live, clickable form. The busy button stays clickable: that is how the
    /// viewer is stopped before it opens.
    /// </summary>
    internal void ShowOpening()
    {
        // Must be set before SetBusy, which reads _opening to choose the "opening" text and
        // disable the button.
        _opening = true;
        SetBusy(true);
    }

    private async Task ConnectAsync()
    {
        // Ignores re-entry while an attempt is running or the viewer is opening, and clears any
        // earlier error before validating.
        if (_attempt is not null || _opening) return; ShowError(null);
        ServerAddress? server = null; string? serial = null, expected = null;
        // Only one method is validated. Any method other than serial, code or network falls to the
        // address parse, which is the ip route.
        if (_method == "serial")
        {
            if (!DeviceSerial.TryNormalize(SerialBox.Text, out var normal)) { ShowError("err.serial"); SerialBox.Focus(); return; }
            // The normalized serial is written back so the box shows exactly what is sent.
            serial = normal; SerialBox.Text = serial;
        }
        else if (_method == "code")
        {
            // The code is only checked here; it is normalized again when the code route starts.
            if (TempCodeLogin.Normalize(CodeBox.Text) is null) { ShowError("err.code"); CodeBox.Focus(); return; }
        }
        else if (_method == "network")
        {
            if (DevicesList.SelectedItem is not DiscoveredDevice picked || !ServerAddress.TryParse(picked.Address, out server))
            { ShowError("err.device"); DevicesList.Focus(); return; }
            // An empty discovered serial becomes null, so no serial check is made later for that
            // device.
            expected = picked.Serial.Length > 0 ? picked.Serial : null;
        }
        else if (!ServerAddress.TryParse(ServerBox.Text, out server))
        { ShowError("err.address"); ServerBox.Focus(); return; }
        // The username is trimmed but the password is used exactly as typed.
        var username = (UserBox.Text ?? "").Trim(); var password = PasswordBox.Text ?? "";
        if (username.Length == 0) { ShowError("err.username"); UserBox.Focus(); return; }
        if (password.Length == 0) { ShowError("err.password"); PasswordBox.Focus(); return; }
        // server is non-null here because the ip branch returned unless the parse succeeded. The
        // box is rewritten in the parsed Display form.
        if (_method == "ip") ServerBox.Text = server!.Display;

        if (_method == "code")
        {
            var remember = RememberBox.IsChecked == true;
            // The source is kept both locally and in _attempt. The finally block resets the form
            // only if _attempt still holds this source, which is no longer true after a successful
            // hand-off.
            var attempt = _attempt = new CancellationTokenSource();
            SetBusy(true);
            try { await ConnectByCodeAsync(TempCodeLogin.Normalize(CodeBox.Text)!, username, password, remember, attempt.Token); }
            catch (OperationCanceledException) { ShowError(null); }
            catch (Exception exception) { RequestTrace.Note("code sign-in failed: " + exception.GetType().FullName); ShowError("err.generic"); }
            finally { if (ReferenceEquals(_attempt, attempt)) { _attempt = null; SetBusy(false); } attempt.Dispose(); }
            return;
        }

        // The other routes follow the same attempt pattern as the code route.
        var remember2 = RememberBox.IsChecked == true;
        var attempt2 = _attempt = new CancellationTokenSource();
        SetBusy(true);
        try
        {
            if (serial is not null)
            {
                var outcome = await SerialLadder.ConnectAsync(serial, username, password, ShowProgress, attempt2.Token);
                if (outcome.Connection is { } reached)
                {
                    // In add-server mode a serial that is already saved stops here. AlreadySaved
                    // has shown the message, and the finally block unfreezes the form.
                    if (AlreadySaved("", serial)) { reached.Dispose(); return; }
                    // Only the pinned LAN rungs (mDNS or LAN sweep) store an address; any other
                    // rung saves the entry with an empty address.
                    var cached = reached.Rung is Rung.MdnsPinned or Rung.LanSweepPinned;
                    if (cached) ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(serial, reached.Server.Display));
                    Persist("serial", cached ? reached.Server.Display : "", serial, username, password, remember2);
                    RequestTrace.Note($"serial sign-in via {reached.Rung} (tried {outcome.Tried})");
                    await AdoptDeviceLanguageAsync(reached, attempt2.Token);
                    // Clearing _attempt first keeps the finally block from calling SetBusy(false),
                    // so the form stays frozen through the hand-off.
                    _attempt = null; _opening = true; SetBusy(true); HandOff(reached, outcome.Login!); return;
                }
                // Any error key except "fallback.direct" ends the attempt. With "fallback.direct",
                // ErrorMessage holds an address and the code continues into a direct sign-in,
                // keeping serial as the expected serial.
                if (outcome.ErrorKey != "fallback.direct") { RequestTrace.Note($"serial sign-in failed: {outcome.ErrorKey} (tried {outcome.Tried})"); ShowError(outcome.ErrorKey, outcome.ErrorMessage); return; }
                if (!ServerAddress.TryParse(outcome.ErrorMessage, out server)) { ShowError("err.cloud.unreachable"); return; }
            }

            if (server is null) { ShowError("err.address"); return; }
            var connection = new ViewerConnection(server);
            var result = await connection.SignInAsync(username, password, attempt2.Token);
            // _entry is read once, so the relocation test and the expected serial come from the
            // same entry.
            var known = _entry;
            if (result.Failure is ViewerConnection.Failure.Unreachable or ViewerConnection.Failure.Timeout && _method == "ip" &&
                known is { Serial.Length: > 0 } && string.Equals(known.Address, server.Display, StringComparison.OrdinalIgnoreCase) &&
                await ServerRelocation.FindAsync(known.Serial, server, attempt2.Token) is { } moved)
            {
                // The old connection is disposed before the retry at the moved address, and the
                // entry's serial becomes the expected serial for the mismatch check.
                connection.Dispose();
                server = moved.Address; expected = known.Serial;
                connection = new ViewerConnection(server, moved.Fulfilment); result = await connection.SignInAsync(username, password, attempt2.Token);
                if (result.Failure == ViewerConnection.Failure.None) ServerBox.Text = server.Display;
            }
            // On a changed key the user is asked first. If they accept and an expected pin is
            // still present, a fresh connection is built before the retry.
            if (result.Failure == ViewerConnection.Failure.ChangedKey)
            {
                if (!await AskTrustAsync(server, connection.Tls, changed: true)) { ShowError("err.declined"); return; }
                connection.Tls.Accept();
                if (connection.Tls.ExpectedPin is not null) { connection.Dispose(); connection = new ViewerConnection(server); }
                result = await connection.SignInAsync(username, password, attempt2.Token);
            }
            switch (result.Failure)
            {
                case ViewerConnection.Failure.None:
                    // The first-use pin is committed only after a successful sign-in.
                    connection.Tls.CommitFirstUse();
                    var realSerial = await connection.ReadSerialAsync(result.Login!.Token, attempt2.Token);
                    var edited = _mode == ConnectMode.Reauth && _entry?.Serial is { Length: > 0 } entrySerial ? entrySerial : null;
                    // The expected serial comes first from the discovered device or relocation,
                    // then from the serial route's fallback, then (in reauth mode) from the entry
                    // being edited. A mismatch is reported only when both serials are known.
                    var expectedSerial = expected ?? serial ?? edited;
                    if (expectedSerial is not null && realSerial is not null && realSerial != expectedSerial)
                    { ShowError("err.serial.mismatch"); return; }
                    // When the device reports no serial, the add-server duplicate check falls back
                    // to matching by address.
                    if (AlreadySaved(server.Display, realSerial ?? "")) { connection.Dispose(); return; }
                    if (realSerial is not null) ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(realSerial, server.Display));
                    Persist(_method, server.Display, realSerial ?? serial ?? "", username, password, remember2);
                    // The token must be set before AdoptDeviceLanguageAsync, which reads it.
                    connection.Token = result.Login.Token;
                    await AdoptDeviceLanguageAsync(connection, attempt2.Token);
                    _attempt = null; _opening = true; SetBusy(true); HandOff(connection, result.Login); break;
                // The server's message is passed through. If it is null or empty, ShowError falls
                // back to the "err.password" text.
                case ViewerConnection.Failure.Rejected: ShowError("err.password", result.Message ?? ""); PasswordBox.Focus(); PasswordBox.SelectAll(); break;
                case ViewerConnection.Failure.Unreachable: ShowError("err.unreachable"); break;
                case ViewerConnection.Failure.Timeout: ShowError("err.timeout"); break;
                case ViewerConnection.Failure.NotSetUp: ShowError("err.notsetup"); break;
                case ViewerConnection.Failure.Tls: ShowError("err.tls"); break;
                case ViewerConnection.Failure.UntrustedKey:
                // A ChangedKey result here comes after the trust step, and it is shown as declined
                // just like an untrusted key.
                case ViewerConnection.Failure.ChangedKey: ShowError("err.declined"); break;
                default: ShowError("err.notpatika"); break;
            }
        }
        catch (OperationCanceledException) { ShowError(null); }
        catch (Exception exception) { RequestTrace.Note("connect failed: " + exception.GetType().FullName + " at " + exception.TargetSite?.Name); ShowError("err.generic"); }
        finally { if (ReferenceEquals(_attempt, attempt2)) { _attempt = null; SetBusy(false); } attempt2.Dispose(); }
    }

    private Task AdoptDeviceLanguageAsync(ViewerConnection connection, CancellationToken ct)
    {
        // Hands a non-empty session token to the connection's agent. This method completes
        // synchronously.
        if (connection.Token is { Length: > 0 } token) connection.Agent.SetSessionToken(token);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Sign in with a temporary code (spec/57).
    ///
    /// A LAN claim first (server-trusted first use, then pinned) — more than
    /// one claim for the same code is refused outright. Only when no device
    /// holds the code on the LAN does this go to the app relay, which
    /// fingerprint-pairs the device. Either way the code only ever reaches its
    /// own pairing; sign-in is the ordinary one, with the ordinary progressive
    /// ladder as backstop.
    /// </summary>
    private async Task ConnectByCodeAsync(string code, string username, string password, bool remember, CancellationToken ct)
    {
        ShowProgress("try.code");
        var found = await TempCodeLogin.FindClaimsAsync(code, ct);
        // Two or more LAN claims for the same code refuse the sign-in instead of picking one.
        if (found.Claims.Count > 1) { ShowError("err.code.many"); return; }

        if (found.Claims.Count == 1)
        {
            var claim = found.Claims[0];
            var (connection, login, message) = await TempCodeLogin.LanLoginAsync(claim, username, password, code, ct);
            // A failed LAN login shows the server's message, or "err.code.failed" when there is
            // none.
            if (connection is null || login is null) { ShowError("err.password", message ?? ViewerText.Get("err.code.failed")); return; }
            ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(claim.Serial, claim.Server.Display));
            await FinishAsync(connection, login, username, password, remember, claim.Serial, ct);
            return;
        }

        ShowProgress("try.cloud");
        var cloud = new ViewerCloud();
        ViewerCloud.Paired paired;
        // Cloud errors become messages: status 404 means the code is unsupported, and
        // "code-or-credentials" adds a hint when discovery saw old firmware. HTTP failures and
        // timeouts show "err.cloud.unreachable" only when the user did not cancel; a user cancel
        // reaches ConnectAsync's cancel handler.
        try { paired = await TempCodeLogin.PairCodeAsync(cloud, code, username, password, ct); }
        catch (ViewerCloud.CloudException cloudException)
        {
            if (cloudException.Status == 404) ShowError("err.code.unsupported");
            else if (cloudException.Code == "code-or-credentials")
                ShowError(null, ViewerText.Get("err.code.failed") + (found.SawOldFirmware ? " " + ViewerText.Get("err.code.old") : ""));
            else ShowError(null, cloudException.Message);
            return;
        }
        catch (Exception exception) when ((exception is System.Net.Http.HttpRequestException or TaskCanceledException) && !ct.IsCancellationRequested)
        { ShowError("err.cloud.unreachable"); return; }

        var serial = paired.Device.Serial;
        // The link token is saved before the ladder walk, so it stays stored even if that walk
        // fails.
        ViewerStore.SaveLink(serial, paired.LinkToken);
        var outcome = await SerialLadder.WalkAsync(cloud, serial, paired.LinkToken, paired.Login, paired.Device, ShowProgress, ct);
        if (outcome.Connection is not ViewerConnection reached) { ShowError(outcome.ErrorKey, outcome.ErrorMessage); return; }
        // As in the serial route, only the pinned LAN rungs record the device's address.
        if (reached.Rung is Rung.MdnsPinned or Rung.LanSweepPinned)
            ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(serial, reached.Server.Display));
        await FinishAsync(reached, outcome.Login!, username, password, remember, serial, ct);
    }

    private async Task FinishAsync(ViewerConnection connection, LoginResponse login, string username, string password, bool remember, string serial, CancellationToken ct)
    {
        // Shared ending for both code routes. It always saves the entry under the "serial" method
        // and ends frozen like the other success paths.
        if (AlreadySaved("", serial)) { connection.Dispose(); return; }
        SerialBox.Text = serial;
        var cached = connection.Rung is Rung.MdnsPinned or Rung.LanSweepPinned;
        Persist("serial", cached ? connection.Server.Display : "", serial, username, password, remember);
        RequestTrace.Note($"sign-in via {connection.Rung}");
        await AdoptDeviceLanguageAsync(connection, ct);
        _attempt = null; _opening = true; SetBusy(true); HandOff(connection, login);
    }

    private void HandOff(ViewerConnection connection, LoginResponse login)
    {
        // Sign-in mode opens the shell and keeps this view. Add-server and the remaining mode
        // (signing in again) report to the platform and close this view.
        switch (_mode)
        {
            case ConnectMode.SignIn: _platform.OpenShell(connection, login, this, _entry); break;
            case ConnectMode.AddServer: _platform.ServerAdded(_entry!, connection, login); RequestClose(); break;
            default: _platform.ServerSignedInAgain(_reauth!, _entry!, connection, login); RequestClose(); break;
        }
    }

    private bool AlreadySaved(string address, string serial)
    {
        // Duplicates are checked only when adding a server. A non-empty serial is matched alone;
        // the address is used only when the serial is empty, and two empty values match nothing.
        if (_mode != ConnectMode.AddServer) return false;
        var existing = ServerStore.Load().FirstOrDefault(s =>
            serial.Length > 0 && string.Equals(s.Serial, serial, StringComparison.OrdinalIgnoreCase) ||
            serial.Length == 0 && address.Length > 0 && string.Equals(s.Address, address, StringComparison.OrdinalIgnoreCase));
        if (existing is null) return false;
        // Shows a localized notice followed by the existing entry's display name in guillemets.
        // The caller must stop when this returns true.
        ShowError(null, Loc.T("این دستگاه در فهرست هست:") + " «" + existing.DisplayName + "»");
        return true;
    }

    private ServerEntry Persist(string method, string address, string serial, string username, string password, bool remember)
    {
        // A display name from NameBox is passed only when adding a server.
        var entry = ServerStore.Upsert(method, address, serial, username, remember,
            _mode == ConnectMode.AddServer ? NameBox.Text : null);
        // The password is stored only when "remember" is checked; otherwise any stored password
        // for the entry is deleted.
        if (remember) ServerStore.SavePassword(entry.Id, password);
        else ServerStore.DeletePassword(entry.Id);
        ServerStore.CompleteMigration(entry);
        // Only plain sign-in makes the entry active. The returned entry also replaces _entry.
        if (_mode == ConnectMode.SignIn) ServerStore.SetActive(entry.Id);
        return _entry = entry;
    }

    /// <summary>
    /// A fingerprint gets a person's eyes. First use asks whether to trust what
    /// the server presented.
    /// </summary>
    private async Task<bool> AskTrustAsync(ServerAddress server, PinnedTls tls, bool changed)
        => tls.PresentedPin is { } pin && await AskTrustPinAsync(server, pin, changed, tls.ExpectedPin);

    /// <summary>
    /// Fills the trust overlay and waits for the user's answer. The changed-key variant uses the
    /// "changed.*" texts and a danger colour on the title.
    /// </summary>
    private async Task<bool> AskTrustPinAsync(ServerAddress server, string pin, bool changed, string? previous = null)
    {
        TrustTitle.Text = ViewerText.Get(changed ? "changed.title" : "trust.title");
        TrustBody.Text = ViewerText.Get(changed ? "changed.body" : "trust.body");
        TrustAcceptText.Text = ViewerText.Get(changed ? "changed.accept" : "trust.accept");
        if (changed)
        {
            // The Danger resource may be a brush or a colour. A colour is wrapped in a brush, and
            // anything else falls back to OrangeRed.
            var danger = this.FindResource("Danger");
            TrustTitle.Foreground = danger as IBrush
                ?? (danger is Color color ? new SolidColorBrush(color, 1) : Brushes.OrangeRed);
        }
        else TrustTitle.ClearValue(TextBlock.ForegroundProperty);
        TrustIcon.Classes.Set("danger", changed);
        ServerText.Text = server.Display;
        FingerprintText.Text = PinnedTls.Fingerprint(pin);
        string? previousText = null;
        // The old fingerprint comes from the pin passed in, or from the pin stored for this
        // address. If neither exists, the old row is hidden and the label reads "fingerprint".
        if (changed) previousText = previous ?? ViewerStore.ReadPin(server.Display);
        OldFingerprintLabel.IsVisible = OldFingerprintText.IsVisible = previousText is not null;
        OldFingerprintLabel.Text = ViewerText.Get("fingerprint.old");
        OldFingerprintText.Text = previousText is null ? "" : PinnedTls.Fingerprint(previousText);
        FingerprintLabel.Text = ViewerText.Get(previousText is null ? "fingerprint" : "fingerprint.new");
        var answer = _trustAnswer = new TaskCompletionSource<bool>();
        // Decline gets focus for a changed key and accept for first use. The await below ends when
        // _trustAnswer is completed, and the finally block restores the form whether it completes
        // with a result or an exception.
        TrustOverlay.IsVisible = true; Body.IsVisible = false;
        (changed ? TrustDecline : TrustAccept).Focus();
        try { return await answer.Task; }
        finally { TrustOverlay.IsVisible = false; Body.IsVisible = true; _trustAnswer = null; }
    }
}
