/*
 * Runs the sign-in dialog's server side: it shows a status line for each saved server, loads a
 * chosen server into the form, removes servers after a second confirming click, and retries failed
 * ones. It also builds the view in one of three modes, wires its controls and keys, chooses the
 * connect method tab, and switches language. The handlers share `_entry`, `_attempt`, `_opening`,
 * `_errorKey`/`_errorMessage` and `_scan`, and `IsBusy` keeps most actions from running while a
 * connection or shell hand-off is in progress. The constructor must call `InitializeComponent`
 * before `Wire`, because `Wire` hooks the named controls it creates.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Notifications;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.Remote;
using Avalonia.Styling;

namespace Gallenia.Device.UI.Windows;

public sealed partial class ConnectView : UserControl
{
    /// <summary>
    /// Builds a row's label, a state class ("online", "failed", "waiting" or null) and an optional
    /// detail. The form's own error for the current row comes before the session state, and a row
    /// with no session falls through to "form" or "waiting".
    /// </summary>
    private (string Label, string State, string Detail) StatusOf(MultiServer.ServerEntry entry, MultiServer.ServerSession session, bool current)
    {
        if (current && _attempt != null)
            return (ViewerText.Get("srv.connecting"), null, null);
        // Because && binds tighter than ||, `_errorMessage == null` only qualifies "err.password".
        // These field-level errors are left out of the current row's status, so the row shows the
        // session state instead.
        var raw = _errorKey == "err.address" || _errorKey == "err.serial" || _errorKey == "err.code"
            || _errorKey == "err.username" || _errorKey == "err.device"
            || _errorKey == "err.password" && _errorMessage == null;
        if (current && !raw && (_errorKey != null || string.IsNullOrEmpty(_errorMessage) == false))
        {
            var detail = string.IsNullOrEmpty(_errorMessage) ? ViewerText.Get(_errorKey) : Loc.T(_errorMessage);
            return (ViewerText.Get("srv.failed") + " · " + ViewerText.Short(_errorKey == "err.password" ? "err.rejected" : _errorKey, detail), "failed", detail);
        }

        if (session is { State: MultiServer.ServerState.Online })
            return (ViewerText.Get("srv.online"), "online", null);
        if (session is { State: MultiServer.ServerState.Connecting })
            return (ViewerText.Get("srv.connecting"), null, null);
        if (session is { State: MultiServer.ServerState.Offline })
        {
            var key = session.Detail ?? "err.unreachable";
            var detail = ViewerText.Get(key);
            var short_ = ViewerText.Short(key, detail);
            // Rounds the time left up to whole seconds, so a retry due in 2.3 s shows 3. If no
            // retry is scheduled, or its time has passed, the value is 0 and the row shows the
            // plain failed text.
            var seconds = session.NextAttempt is { } next ? (int)Math.Ceiling((next - DateTimeOffset.Now).TotalSeconds) : 0;
            return (seconds > 0 ? ViewerText.Format("srv.retry", short_, seconds) : ViewerText.Get("srv.failed") + " · " + short_, "failed", detail);
        }
        if (session is { State: MultiServer.ServerState.SignIn })
            return (ViewerText.Get(HasPassword(entry) ? "srv.refused" : "srv.signin"), "waiting", null);
        if (session is { State: MultiServer.ServerState.KeyChanged })
            return (ViewerText.Get("srv.key"), "failed", ViewerText.Get("changed.title"));
        return (ViewerText.Get(current ? "srv.form" : "srv.waiting"), null, null);
    }

    /// <summary>
    /// Does nothing while busy. Passing null clears the form so another server can be entered.
    /// </summary>
    private void UseServer(MultiServer.ServerEntry entry)
    {
        if (IsBusy) return;
        var previous = _entry;
        // When the user leaves a saved server that has no hub session, a reconnect is started for
        // it without awaiting, so it is not dropped just because another row was picked.
        if (previous != null && entry?.Id != previous.Id
            && _platform.Hub.Sessions.All(s => s.Id != previous.Id)
            && MultiServer.ServerStore.Load().Any(s => s.Id == previous.Id))
            _platform.Hub.For(previous).ReconnectAsync();
        _entry = entry;
        _confirmRemove = null;
        ServerBox.Text = entry?.Address ?? "";
        SerialBox.Text = entry?.Serial ?? "";
        UserBox.Text = entry?.Username ?? "";
        RememberBox.IsChecked = entry?.Remember ?? true;
        // A password is read from the store only for entries that remember it, otherwise the box
        // is blank.
        PasswordBox.Text = entry == null || !entry.Remember ? "" : MultiServer.ServerStore.ReadPassword(entry.Id) ?? "";
        // A stored "network" method opens on the "ip" tab, and an empty form opens on discovery
        // ("network").
        SelectMethod(entry == null ? "network" : entry.Method == "network" ? "ip" : entry.Method);
        ShowError(null);
        RebuildServerRows();
        FocusFirstEmpty();
    }

    /// <summary>
    /// Removal needs two clicks: the first arms `_confirmRemove` for this entry with a 5-second
    /// deadline, and only a second click on the same entry removes it. The server being connected
    /// to cannot be removed.
    /// </summary>
    private void RemoveServer(MultiServer.ServerEntry entry)
    {
        if (IsBusy && _entry?.Id == entry.Id) return;
        if (_confirmRemove != entry.Id)
        {
            _confirmRemove = entry.Id;
            _confirmUntil = DateTime.UtcNow.AddSeconds(5);
            RebuildServerRows();
            return;
        }
        _confirmRemove = null;
        var session = _platform.Hub.Sessions.FirstOrDefault(s => s.Id == entry.Id);
        if (session != null) _platform.Hub.Remove(session);
        MultiServer.ServerStore.Remove(entry.Id);
        // Clears the cached list so the next rebuild reads the store again.
        _servers = null;
        if (_entry?.Id == entry.Id)
        {
            _entry = null;
            // If the removed server was the one in the form, the first remaining saved server is
            // loaded, or an empty form if none is left.
            UseServer(MultiServer.ServerStore.Load().FirstOrDefault());
        }
        RebuildServerRows();
    }

    private void RetryAll()
    {
        // Goes over a copy of the session list. The form's own server is connected again only if
        // its password is remembered and stored, so no sign-in is tried without credentials.
        foreach (var session in _platform.Hub.Sessions.ToList()) session.RetryNow();
        if (!IsBusy && _entry is { Remember: true } mine && MultiServer.ServerStore.ReadPassword(mine.Id) != null)
            ConnectAsync();
        RebuildServerRows();
    }

    public ConnectView()
        : this(new ViewerPlatform(), ConnectMode.Connect)
    {
    }

    /// <summary>
    /// `session` is only used in Reauth mode, and `close`, when set, replaces closing the window in
    /// `RequestClose`.
    /// </summary>
    internal ConnectView(ViewerPlatform platform, ConnectMode mode, MultiServer.ServerSession session = null, Action close = null)
    {
        _platform = platform;
        _mode = mode;
        _reauth = session;
        _close = close;
        InitializeComponent();
        Wire();
        NameField.IsVisible = mode == ConnectMode.AddServer;
        // Reauth locks the method tabs and the address and serial boxes, so only the credentials
        // can change for the existing entry.
        if (mode == ConnectMode.Reauth && session != null)
        {
            var entry = _entry = session.Entry;
            ServerBox.Text = entry.Address;
            SerialBox.Text = entry.Serial;
            UserBox.Text = entry.Username;
            RememberBox.IsChecked = entry.Remember || ServerStore_Read(entry) != null;
            SelectMethod(entry.Method == "network" ? "ip" : entry.Method);
            TabSerial.IsEnabled = TabCode.IsEnabled = TabNetwork.IsEnabled = TabIp.IsEnabled = false;
            SerialBox.IsReadOnly = ServerBox.IsReadOnly = true;
            var stored = ServerStore_Read(entry);
            if (stored != null) PasswordBox.Text = stored;
        }
        else
        {
            RememberBox.IsChecked = true;
            SelectMethod("network");
        }
        ApplyTexts();
        // This handler is removed only when `OnLanguageChanged` replaces the view.
        Loc.LanguageChanged += OnLanguageChanged;
        // Open animation: change class after mount so the transition
        // enters from the collapsed state instead of popping in whole.
        AttachedToVisualTree += (_, _) =>
        {
            Dispatcher.UIThread.Post(() => { Card.Classes.Remove("closed"); Card.Classes.Add("open"); }, DispatcherPriority.Render);
            // Focus is posted at Input priority, after the Render-priority class change above.
            Dispatcher.UIThread.Post(FocusFirstEmpty, DispatcherPriority.Input);
        };
    }

    /// <summary>
    /// Returns null whenever the entry does not remember its password, even if one is stored.
    /// </summary>
    private static string ServerStore_Read(MultiServer.ServerEntry entry) =>
        entry.Remember ? MultiServer.ServerStore.ReadPassword(entry.Id) : null;

    /// <summary>
    /// True while a connection attempt runs or while the shell is being opened for a session.
    /// </summary>
    internal bool IsBusy => _attempt != null || _opening;

    /// <summary>
    /// Hub change handler: once any session is online and signed in, it opens the shell for it. It
    /// prefers the stored active server and otherwise takes the first ready session.
    /// </summary>
    private void OnServersChanged()
    {
        if (_opening || _attempt != null || _platform.ShellOpen) return;
        var ready = _platform.Hub.Sessions.Where(s => s.State == MultiServer.ServerState.Online && s.Login != null).ToList();
        var session = ready.FirstOrDefault(s => s.Id == MultiServer.ServerStore.ReadActive()) ?? ready.FirstOrDefault();
        if (session == null) return;
        // Unsubscribing and setting `_opening` makes this hand-off happen once, and `IsBusy` then
        // blocks the form, language buttons and Escape-close.
        _platform.Hub.Changed -= OnServersChanged;
        _opening = true;
        SetBusy(true);
        var mine = _entry;
        // Keeps the server typed into the form reconnecting even though the shell opens on another
        // session.
        if (mine != null && _platform.Hub.Sessions.All(s => s.Id != mine.Id)) _platform.Hub.For(mine).ReconnectAsync();
        _platform.OpenShellFor(session, this);
    }

    private void Wire()
    {
        ConnectButton.Click += (_, _) =>
        {
            // The connect button cancels the attempt in progress instead of starting a second one.
            if (_attempt != null) { _attempt.Cancel(); return; }
            ConnectAsync();
        };
        CloseButton.Click += (_, _) => RequestClose();
        ThemeButton.Click += (_, _) => ThemeService.Instance.ToggleCommand.Execute(null);
        TabNetwork.Click += (_, _) => { SelectMethod("network"); FocusFirstEmpty(); };
        TabCode.Click += (_, _) => { SelectMethod("code"); FocusFirstEmpty(); };
        CodeBox.TextChanged += (_, _) =>
        {
            var text = TempCodeLogin.Format(CodeBox.Text);
            // Writes back only when the formatting changed, so the assignment's own `TextChanged`
            // sees equal text and stops, and the caret moves to the end.
            if (CodeBox.Text != text) { CodeBox.Text = text; CodeBox.CaretIndex = text.Length; }
        };
        TabIp.Click += (_, _) => { SelectMethod("ip"); FocusFirstEmpty(); };
        RefreshButton.Click += (_, _) => ScanAsync();
        DevicesList.SelectionChanged += (_, _) =>
        {
            if (_errorKey == "err.device") ShowError(null);
        };
        DevicesList.DoubleTapped += (_, _) =>
        {
            if (DevicesList.SelectedItem != null) UserBox.Focus();
        };
        TabSerial.Click += (_, _) => { SelectMethod("serial"); FocusFirstEmpty(); };
        foreach (var button in new[] { LangFa, LangEn, LangAr }) button.Click += OnLanguage;
        RememberBox.IsCheckedChanged += (_, _) =>
        {
            // Unticking Remember deletes the stored password at once, without waiting for a
            // connect.
            if (RememberBox.IsChecked != true && _entry != null)
                MultiServer.ServerStore.DeletePassword(_entry.Id);
        };
        RetryAllButton.Click += (_, _) => RetryAll();
        AddOtherButton.Click += (_, _) => UseServer(null);
        // Stops the row timer and drops both hub subscriptions, so a detached view no longer
        // reacts to hub changes.
        DetachedFromVisualTree += (_, _) =>
        {
            _rowsTimer?.Stop();
            _platform.Hub.Changed -= RebuildServerRows;
            _platform.Hub.Changed -= OnServersChanged;
        };
        TrustAccept.Click += (_, _) => _trustAnswer?.TrySetResult(true);
        TrustDecline.Click += (_, _) => _trustAnswer?.TrySetResult(false);
        foreach (var box in new[] { ServerBox, SerialBox, UserBox, PasswordBox })
            box.TextChanged += (_, _) => { if (ReferenceEquals(box, FieldFor(_errorKey))) ShowError(null); };
        // Tunnel routing lets this view see Escape and Enter before the focused text box handles
        // them.
        AddHandler(
            KeyDownEvent,
            OnKey,
            RoutingStrategies.Tunnel);
        Card.PointerPressed += (_, e) =>
        {
            // Only the standalone Connect window can be dragged by its card.
            if (_mode != ConnectMode.Connect) return;
            if (e.GetCurrentPoint(this).Properties.IsLeftButtonPressed && TopLevel.GetTopLevel(this) is Window window)
                window.BeginMoveDrag(e);
        };
    }

    private void OnKey(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            // Escape declines a pending trust prompt first, then cancels an attempt, and only then
            // closes. While the shell is opening it does nothing more.
            e.Handled = true;
            // A code waiting for an answer is a decision, not a form to abandon.
            if (_trustAnswer != null) _trustAnswer.TrySetResult(false);
            else if (_attempt != null) _attempt.Cancel();
            else if (!_opening) RequestClose();
        }
        else if (e.Key == Key.Enter && e.KeyModifiers == KeyModifiers.None && e.Source is TextBox && _trustAnswer == null)
        {
            e.Handled = true;
            // Enter with no modifiers in any text box connects, except while a trust prompt is
            // waiting for an answer.
            ConnectAsync();
        }
    }

    /// <summary>
    /// Plays the closing animation and closes 200 ms later, through the host's callback when given,
    /// or else through the top-level window. `_closing` makes repeated requests do nothing.
    /// </summary>
    private void RequestClose()
    {
        if (_close is { } shellClose)
        {
            if (_closing) return;
            _closing = true;
            Card.Classes.Remove("open"); Card.Classes.Add("closed");
            DispatcherTimer.RunOnce(shellClose, TimeSpan.FromMilliseconds(200));
            return;
        }
        if (_closing || TopLevel.GetTopLevel(this) is not Window window) return;
        _closing = true;
        Card.Classes.Remove("open"); Card.Classes.Add("closed");
        DispatcherTimer.RunOnce(window.Close, TimeSpan.FromMilliseconds(200));
    }

    internal void CloseAfterHandOff() => RequestClose();

    // Skipped when GALLENIA_VIEWER_NO_DISCOVERY=1.
    private Task ScanAsync()
    {
        // A scan still running is returned instead of starting another.
        if (_scan is { IsCompleted: false }) return _scan;
        if (Environment.GetEnvironmentVariable("GALLENIA_VIEWER_NO_DISCOVERY") == "1")
        {
            ScanText.Text = ViewerText.Get("scan.empty");
            ScanText.IsVisible = true;
            // Storing a completed task keeps `_scan` non-null, so choosing the network tab later
            // does not start a scan.
            return _scan = Task.CompletedTask;
        }
        return _scan = ScanDevicesAsync();
    }

    private void SelectMethod(string method)
    {
        // Any value other than "serial", "network" or "code" becomes "ip".
        _method = method is "serial" or "network" or "code" ? method : "ip";
        TabCode.Classes.Set("active", _method == "code");
        CodeBox.IsVisible = _method == "code";
        TabNetwork.Classes.Set("active", _method == "network");
        TabIp.Classes.Set("active", _method == "ip");
        TabSerial.Classes.Set("active", _method == "serial");
        ServerBox.IsVisible = _method == "ip";
        SerialBox.IsVisible = _method == "serial";
        RefreshButton.IsVisible = NetworkPanel.IsVisible = _method == "network";
        // These errors belong to fields that may have just been hidden, so they are cleared.
        if (_errorKey == "err.address" || _errorKey == "err.serial" || _errorKey == "err.device") ShowError(null);
        ApplyTexts();
        // Discovery starts the first time the network tab is shown.
        if (_method == "network" && _scan == null) ScanAsync();
    }

    // One obvious place to type the moment the dialog opens.
    private void FocusFirstEmpty()
    {
        // The network tab has no address box, so focus goes to the user name, or to the password
        // once a name is filled in.
        if (_method == "network") { (string.IsNullOrEmpty(UserBox.Text) ? UserBox : PasswordBox).Focus(); return; }
        var address = _method == "ip" ? ServerBox : _method == "serial" ? SerialBox : CodeBox;
        (string.IsNullOrEmpty(address.Text) ? address
            : (string.IsNullOrEmpty(UserBox.Text) ? UserBox : PasswordBox)).Focus();
    }

    private void OnLanguage(object sender, RoutedEventArgs e)
    {
        // The button's `Tag` holds the language code. The choice is saved before `Loc.Set` raises
        // `LanguageChanged`.
        if (sender is not Button { Tag: string language } || IsBusy) return;
        ViewerStore.WritePreference("language", language);
        Loc.Set(language);
    }

    private void OnLanguageChanged()
    {
        Dispatcher.UIThread.Post(() =>
        {
            // Posted to the UI thread. When idle in Connect mode and hosted straight in a
            // `Window`, the view is replaced by a fresh one; otherwise the texts are only
            // reapplied in place.
            if (IsBusy || _mode != ConnectMode.Connect || Parent is not Window window) { ApplyTexts(); return; }
            Loc.LanguageChanged -= OnLanguageChanged;
            // The new view copies the typed fields and the current entry, then gets the same
            // method and error, so nothing the user entered is lost.
            var fresh = new ConnectView(_platform, ConnectMode.Connect)
            {
                ServerBox = { Text = ServerBox.Text },
                SerialBox = { Text = SerialBox.Text },
                UserBox = { Text = UserBox.Text },
                PasswordBox = { Text = PasswordBox.Text },
                RememberBox = { IsChecked = RememberBox.IsChecked },
                _entry = _entry,
            };
            fresh.SelectMethod(_method);
            if (_errorKey != null || _errorMessage != null) fresh.ShowError(_errorKey, _errorMessage);
            window.Content = fresh;
        });
    }

    /// <summary>
    /// Sets every visible string from the current language and state. It ends by reapplying the
    /// theme and showing the current error again in the new language.
    /// </summary>
    private void ApplyTexts()
    {
        // Peyda carries Persian and Arabic; the Latin language uses Inter.
        FontFamily = new FontFamily(Loc.Language == "en" ? "fonts:Inter#Inter" : "avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)");
        ProductText.Text = ViewerText.Get("product");
        EditionText.Text = ViewerText.Get("edition");
        TitleText.Text = ViewerText.Get("title");
        TabNetworkText.Text = ViewerText.Get("tab.network");
        TabCodeText.Text = ViewerText.Get("tab.code");
        CodeBox.Watermark = "123 456";
        TabIpText.Text = ViewerText.Get("tab.ip");
        ToolTip.SetTip(RefreshButton, ViewerText.Get("scan.refresh"));
        // While a scan runs the status says so, and after a finished scan with no devices it shows
        // the empty message.
        if (_scan is { IsCompleted: false }) ScanText.Text = ViewerText.Get("scan.running");
        else if (_scan != null && DevicesList.ItemCount == 0) ScanText.Text = ViewerText.Get("scan.empty");
        TabSerialText.Text = ViewerText.Get("tab.serial");
        // The address label follows the tab: "ip" uses "server", and discovery falls through to
        // "network".
        AddressLabel.Text = ViewerText.Get(_method switch { "ip" => "server", "serial" => "serial", "code" => "code", _ => "network" });
        ServerBox.Watermark = ViewerText.Get("server.hint");
        SerialBox.Watermark = ViewerText.Get("serial.hint");
        UserLabel.Text = ViewerText.Get("username");
        PasswordLabel.Text = ViewerText.Get("password");
        RememberText.Text = ViewerText.Get("remember");
        ConnectText.Text = ViewerText.Get("connect");
        BusyText.Text = ViewerText.Get(_opening ? "opening" : "connecting");
        LangFa.Content = Loc.Literal("فا");
        LangEn.Content = Loc.Literal("EN");
        LangAr.Content = Loc.Literal("ع");
        foreach (var button in new[] { LangFa, LangEn, LangAr })
            button.Classes.Set("active", (string)button.Tag == Loc.Language);
        // A language is named in its own writing, so yours can still find it.
        ToolTip.SetTip(LangFa, Loc.Literal(Loc.NativeName("fa")));
        ToolTip.SetTip(LangEn, Loc.Literal(Loc.NativeName("en")));
        ToolTip.SetTip(LangAr, Loc.Literal(Loc.NativeName("ar")));
        ToolTip.SetTip(CloseButton, ViewerText.Get("close"));
        FingerprintLabel.Text = ViewerText.Get("fingerprint");
        TrustDeclineText.Text = ViewerText.Get("cancel");
        if (_mode != ConnectMode.Connect)
        {
            // A dialog over the running session has nothing to say about languages or the theme the window already uses.
            if (LangFa.Parent?.Parent is Control group) group.IsVisible = false;
            ThemeButton.IsVisible = false;
            // In Reauth mode the title adds the server's display name after the prompt.
            TitleText.Text = _mode == ConnectMode.AddServer ? Loc.T("افزودن سرور") : Loc.T("ورود دوباره") + " · " + _reauth?.Entry.DisplayName;
            if (_mode == ConnectMode.AddServer) ConnectText.Text = Loc.T("افزودن و اتصال");
            NameLabel.Text = Loc.T("نام نمایشی در این رایانه");
            NameBox.Watermark = Loc.T("مثلاً شعبهٔ شمال");
        }
        ApplyTheme();
        ShowError(_errorKey, _errorMessage);
    }
}
