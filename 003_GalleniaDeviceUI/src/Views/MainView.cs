/*
 * Runs the main shell view's behaviour around its view model. The view model's usage tracking and
 * display-mode polling run only while a shell is the DataContext and the view is attached, so the
 * DataContext and visual-tree handlers each start or stop them. Focus and key handlers on the top
 * level decide when the on-screen keyboard shows. Without a platform clipboard, a console
 * clipboard backs Ctrl+C/X/V. A field covered by the keyboard is scrolled and then lifted. Each
 * resize re-places the header, with a dense mode that has hysteresis.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Runtime.InteropServices;
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.VisualTree;

using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.ViewModels;
using Gallenia.Device.UI.Views;

namespace Gallenia.Device.UI.Views {
    public partial class MainView : UserControl {
        /// <summary>
        /// Tick time of the last left press on the logo and the length of the current run of quick
        /// presses.
        /// </summary>
        long _lastLogoClick;
        int _logoClicks;
        ShellViewModel _observedShell;

        /// <summary>
        /// Each left press within 600 ms of the previous one extends the run, and the third opens
        /// the developer panel. Presses at 0, 500 and 1000 ms count 1, 2, 3 and open it; presses at
        /// 0 and 700 ms reset the count to 1. The count returns to 0 after opening, so a fourth
        /// press starts a new run.
        /// </summary>
        void OnLogoPressed(object sender, PointerPressedEventArgs e) {
            if (!e.GetCurrentPoint(this).Properties.IsLeftButtonPressed) return;
            long now = Environment.TickCount64;
            _logoClicks = now - _lastLogoClick <= 600 ? _logoClicks + 1 : 1;
            _lastLogoClick = now;
            if (_logoClicks < 3) return;
            _logoClicks = 0;
            if (DataContext is ShellViewModel shell) shell.ShowDeveloperAbout = true;
            DeveloperAboutClose.Focus();
            e.Handled = true;
        }

        void CloseDeveloperAbout(object sender, Avalonia.Interactivity.RoutedEventArgs e) {
            if (DataContext is ShellViewModel shell) shell.ShowDeveloperAbout = false;
        }
        /// <summary>
        /// The single control carrying a lift transform, undone before any new lift or on hide.
        /// </summary>
        Control _lifted;
        readonly Services.KeyboardAutoOpenPolicy _keyboardPolicy = new();
        /// <summary>
        /// Top level holding the focus and key handlers; kept so the same instance can remove them
        /// on detach.
        /// </summary>
        TopLevel _focusRoot;
        TextBox _keyboardTarget;
        /// <summary>
        /// Set while ToggleKeyboard focuses a box, so OnFieldFocus does not apply the auto-open
        /// policy to that focus.
        /// </summary>
        bool _manualFocus;
        bool _headerDense;
        /// <summary>
        /// Measured header row widths, NaN until each layout has been measured once.
        /// </summary>
        double _headerFullWidth = double.NaN;
        double _headerDenseWidth = double.NaN;
        bool _startupIntegrated;
        bool _startupInputAttached;
        TopLevel _startupInputRoot;

        /// <summary>
        /// The old shell is unsubscribed and stopped before the new one is taken up. Services are
        /// toggled here only while attached; otherwise the attach and detach overrides start and
        /// stop them.
        /// </summary>
        protected override void OnDataContextChanged(EventArgs e) {
            if (_observedShell != null) {
                _observedShell.PropertyChanged -= OnShellPropertyChanged;
                if (VisualRoot != null) {
                    _observedShell.Usage.Stop();
                    _observedShell.StopDisplayModePolling();
                }
            }
            base.OnDataContextChanged(e);
            _observedShell = DataContext as ShellViewModel;
            if (_observedShell != null) {
                _observedShell.PropertyChanged += OnShellPropertyChanged;
                if (VisualRoot != null) {
                    _observedShell.Usage.Start();
                    _observedShell.StartDisplayModePolling();
                }
            }
        }

        /// <summary>
        /// Reacts only when SystemOperationStarted turns true. Posting runs the teardown on the UI
        /// thread whatever thread raised the event. Keyboard, lift and focus are cleared, then
        /// focus goes to the progress overlay so keys no longer reach the fields beneath it.
        /// </summary>
        void OnShellPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if (e.PropertyName != nameof(ShellViewModel.SystemOperationStarted) || _observedShell?.SystemOperationStarted != true) return;
            Avalonia.Threading.Dispatcher.UIThread.Post(() => {
                Keyboard.Attach(null);
                Keyboard.IsVisible = false;
                KeepFieldAboveKeyboard(null);
                TopLevel.GetTopLevel(this)?.FocusManager?.ClearFocus();
                SystemProgressOverlay.Focus();
            });
        }

        /// <summary>
        /// The previous view is released only when it differs, so assigning the same view again
        /// keeps its DataContext.
        /// </summary>
        public static void Replace(ContentControl host, MainView next) {
            if (host.Content is MainView previous && previous != next) previous.Release();
            host.Content = next;
        }

        /// <summary>
        /// Clearing DataContext goes through OnDataContextChanged, which unsubscribes from the
        /// shell and stops its services while the view is still attached.
        /// </summary>
        void Release() {
            MainPageHost.PageTransition = null;
            DataContext = null;
        }

        public MainView() {
            InitializeComponent();
            AlarmNoticeItems.ItemTemplate = new Avalonia.Controls.Templates.FuncDataTemplate<AlarmNotice>((_, _) => BuildAlarmNotice());
            InfoSheet.CloseRequested += (_, _) => (DataContext as ShellViewModel)?.CloseInfoCommand.Execute(null);
            DeveloperAboutOverlay.AddHandler(InputElement.KeyDownEvent, (_, e) => { if (e.Key == Key.Escape) { CloseDeveloperAbout(this, e); e.Handled = true; } }, RoutingStrategies.Tunnel);
            // handledEventsToo lets Enter submit even when the TextBox itself has handled the key.
            LoginCard.AddHandler(InputElement.KeyDownEvent, SubmitLoginWithEnter, RoutingStrategies.Tunnel, handledEventsToo: true);
            // Responsive state is updated and applied before the header is relaid out for the new
            // size.
            SizeChanged += (_, _) => {
                Controls.Responsive.State.Update(Bounds.Width, Bounds.Height);
                Controls.Responsive.State.Apply(this);
                UpdateTopChromeLayout();
            };
            // The header also relays out when either strip changes size, since their widths feed
            // the fit check.
            TopUtilities.SizeChanged += (_, _) => UpdateTopChromeLayout();
            TopNavigation.SizeChanged += (_, _) => UpdateTopChromeLayout();
            // The pointer type of each press switches touch mode; tunnelling with handledEventsToo
            // sees the press before any child control can consume it.
            AddHandler(PointerPressedEvent, (_, e) => {
                Controls.Responsive.State.SetTouch(e.Pointer.Type == PointerType.Touch || e.Pointer.Type == PointerType.Pen);
                Controls.Responsive.State.Apply(this);
            }, RoutingStrategies.Tunnel, handledEventsToo: true);
            AddHandler(PointerPressedEvent, (_, _) => (DataContext as ShellViewModel)?.MarkActivity(), RoutingStrategies.Tunnel, handledEventsToo: true);
            AddHandler(KeyDownEvent, (_, _) => (DataContext as ShellViewModel)?.MarkActivity(), RoutingStrategies.Tunnel, handledEventsToo: true);

            // The keyboard asks for the focused element at the time of use rather than holding a
            // reference.
            Keyboard.FocusedElement = () => TopLevel.GetTopLevel(this)?.FocusManager?.GetFocusedElement();
            Keyboard.HideRequested += (_, _) => HideKeyboard();
            AddHandler(Controls.TextBoxKeyboard.ToggleRequestedEvent, (_, args) => {
                if (args.Source is TextBox box) ToggleKeyboard(box);
                args.Handled = true;
            });
        }

        /// <summary>
        /// Handlers go on the top level so focus changes and keys from anywhere in the window reach
        /// this view. The static EvdevKeyboard events are unsubscribed on detach.
        /// </summary>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e) {
            base.OnAttachedToVisualTree(e);
            _observedShell?.Usage.Start();
            _observedShell?.StartDisplayModePolling();
            _focusRoot = TopLevel.GetTopLevel(this);
            _focusRoot?.AddHandler(InputElement.GotFocusEvent, OnFieldFocus, RoutingStrategies.Bubble, handledEventsToo: true);
            _focusRoot?.AddHandler(InputElement.KeyDownEvent, OnDesktopKeyDown, RoutingStrategies.Tunnel, handledEventsToo: true);
            Services.EvdevKeyboard.LayoutChanged += Keyboard.SetPersian;
            Services.EvdevKeyboard.Activity += OnPhysicalKeyboardActivity;
        }

        /// <summary>
        /// The browser build never auto-opens. For an editable TextBox the policy weighs the
        /// current time and whether a physical keyboard is present; any other focus target hides
        /// the keyboard.
        /// </summary>
        void OnFieldFocus(object sender, GotFocusEventArgs args) {
            if (_manualFocus || Services.UiPlatform.IsBrowser) return;
            if (args.Source is TextBox box && !box.IsReadOnly) {
                if (_keyboardPolicy.CanAutoOpen(DateTimeOffset.UtcNow, Services.EvdevKeyboard.HasKeyboard)) ShowKeyboard(box);
                else HideKeyboard();
            } else {
                HideKeyboard();
            }
        }

        /// <summary>
        /// Recording the physical key time lets the policy refuse auto-open on later focus changes.
        /// </summary>
        void OnPhysicalKeyboardActivity() {
            _keyboardPolicy.PhysicalInput(DateTimeOffset.UtcNow);
            HideKeyboard();
        }

        /// <summary>
        /// Enter with no modifiers from any TextBox in the login card submits, but only while the
        /// login shows, is not busy and the command can run. The key is marked handled only when
        /// the command executes.
        /// </summary>
        void SubmitLoginWithEnter(object sender, KeyEventArgs args) {
            if (args.Key != Key.Enter || args.KeyModifiers != KeyModifiers.None || args.Source is not TextBox) return;
            if (DataContext is not ShellViewModel { ShowLogin: true, LoginBusy: false } shell || !shell.LoginCommand.CanExecute(null)) return;
            args.Handled = true;
            shell.LoginCommand.Execute(null);
        }

        /// <summary>
        /// Keys not sent by the on-screen keyboard count as physical activity. The clipboard
        /// fallback needs no platform clipboard, a TextBox source and exactly Control among Alt,
        /// Control and Meta. Ctrl+Shift+V passes; Ctrl+Alt+V does not.
        /// </summary>
        void OnDesktopKeyDown(object sender, KeyEventArgs args) {
            if (!Keyboard.IsSendingInput) OnPhysicalKeyboardActivity();
            if (_focusRoot?.Clipboard is not null || args.Source is not TextBox box
                || (args.KeyModifiers & (KeyModifiers.Alt | KeyModifiers.Control | KeyModifiers.Meta)) != KeyModifiers.Control) return;
            // Password boxes never copy or cut, but pasting into them works.
            bool password = box.PasswordChar != '\0';
            string selected = box.SelectedText;
            switch (args.Key) {
                // Copy and cut are marked handled even when nothing is copied, so the box does not
                // act on the key itself.
                case Key.C or Key.Insert:
                    if (!password && !string.IsNullOrEmpty(selected)) Services.ConsoleClipboard.Text = selected;
                    args.Handled = true;
                    break;
                case Key.X:
                    if (!password && !box.IsReadOnly && !string.IsNullOrEmpty(selected)) {
                        Services.ConsoleClipboard.Text = selected;
                        box.SelectedText = "";
                    }
                    args.Handled = true;
                    break;
                case Key.V:
                    if (!box.IsReadOnly) {
                        var text = Services.ConsoleClipboard.Text;
                        if (text is { Length: > 0 }) {
                            // "a\r\nb" becomes "a\nb"; a single-line box keeps only "a".
                            text = text.Replace("\r\n", "\n").Replace('\r', '\n');
                            if (!box.AcceptsReturn) text = text.Split('\n')[0];
                            box.SelectedText = text;
                        }
                    }
                    args.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// A second toggle on the same box hides the keyboard. Otherwise the box is focused with
        /// _manualFocus set, so the policy cannot hide it, and the finally block clears the flag
        /// even if Focus throws.
        /// </summary>
        void ToggleKeyboard(TextBox box) {
            if (box.IsReadOnly) return;
            if (Keyboard.IsVisible && _keyboardTarget == box) HideKeyboard();
            else {
                _manualFocus = true;
                try { box.Focus(); } finally { _manualFocus = false; }
                ShowKeyboard(box);
            }
        }

        /// <summary>
        /// The lift is measured at Background priority, after layout with the keyboard visible. It
        /// is skipped if the keyboard was hidden or moved to another box in the meantime.
        /// </summary>
        void ShowKeyboard(TextBox box) {
            _keyboardTarget = box;
            Keyboard.Attach(box);
            Keyboard.IsVisible = true;
            Avalonia.Threading.Dispatcher.UIThread.Post(() => {
                if (Keyboard.IsVisible && _keyboardTarget == box) KeepFieldAboveKeyboard(box);
            }, DispatcherPriority.Background);
        }

        /// <summary>
        /// Hiding also removes any lift, so no card stays shifted.
        /// </summary>
        void HideKeyboard() {
            Keyboard.IsVisible = false;
            Keyboard.Attach(null);
            _keyboardTarget = null;
            KeepFieldAboveKeyboard(null);
        }

        /// <summary>
        /// Overlap is the field's bottom plus a 16-pixel margin minus the keyboard's top: a field
        /// bottom at 620 and keyboard top at 600 give 36.
        /// </summary>
        void KeepFieldAboveKeyboard(TextBox box) {
            if (_lifted != null) { _lifted.RenderTransform = null; _lifted = null; }
            if (box == null || !Keyboard.IsVisible || !box.IsEffectivelyVisible) return;
            if (Keyboard.Parent is not Visual root) return;

            // Both edges are measured in the keyboard's parent panel.
            var field = box.TranslatePoint(new Point(0, box.Bounds.Height), root);
            var top = Keyboard.TranslatePoint(new Point(0, 0), root);
            if (field == null || top == null) return;
            double overlap = field.Value.Y + 16 - top.Value.Y;
            if (overlap <= 0) return;

            // A field below the fold can be brought up by scrolling alone; only lift the
            // card when the ancestors cannot move it enough.
            foreach (var scroll in box.GetVisualAncestors().OfType<ScrollViewer>()) {
                double room = Math.Max(0, scroll.Extent.Height - scroll.Viewport.Height - scroll.Offset.Y);
                double step = Math.Min(overlap, room);
                if (step > 0) scroll.Offset = scroll.Offset.WithY(scroll.Offset.Y + step);
                overlap -= step;
                if (overlap <= 0) return;
            }

            // The lifted card is the outermost ancestor clearly smaller than the keyboard's
            // parent, never the whole window.
            var card = box.GetVisualAncestors().OfType<Control>()
                .TakeWhile(c => c != root)
                .LastOrDefault(c => c.Bounds.Height < root.Bounds.Height * 0.97
                    && c.Bounds.Width < root.Bounds.Width * 0.9);
            if (card == null) return;

            _lifted = card;
            // A render transform moves only the drawing, so layout and other controls keep their
            // places.
            card.RenderTransform = new TranslateTransform(0, -overlap);
        }

        /// <summary>
        /// Mirrors the attach override; HideKeyboard also drops any lift.
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e) {
            // Close the info popup before the view leaves the tree.
            InfoPopup.IsOpen = false;
            _focusRoot?.RemoveHandler(InputElement.GotFocusEvent, OnFieldFocus);
            _focusRoot?.RemoveHandler(InputElement.KeyDownEvent, OnDesktopKeyDown);
            _focusRoot = null;
            Services.EvdevKeyboard.LayoutChanged -= Keyboard.SetPersian;
            Services.EvdevKeyboard.Activity -= OnPhysicalKeyboardActivity;
            HideKeyboard();
            _observedShell?.Usage.Stop();
            _observedShell?.StopDisplayModePolling();
            base.OnDetachedFromVisualTree(e);
        }

        // Below 700 px the phone layout is used. Otherwise navigation stays in the header
        // row while it fits and moves to its own full-width row below when it does not.
        void UpdateTopChromeLayout() {
            bool phone = Bounds.Width < 700;
            bool stackedNavigation = !phone && !HeaderRowFits();
            // The phone layout always uses the full-size header spacing.
            if (phone && _headerDense) SetHeaderDense(false);
            Grid.SetRow(TopNavigation, phone ? 2 : stackedNavigation ? 1 : 0);
            Grid.SetColumn(TopNavigation, stackedNavigation ? 0 : 1);
            Grid.SetColumnSpan(TopNavigation, stackedNavigation ? 3 : 1);
            TopNavigation.Margin = stackedNavigation ? new Thickness(0, 8, 0, 0) : new Thickness();
            TopChrome.Margin = new Thickness(phone ? 12 : 24, 12, phone ? 12 : 24, 8);
            // Navigation may use the width minus the horizontal margins: 1000 wide on desktop
            // gives 952.
            TopNavigation.MaxWidth = Math.Max(0, Bounds.Width - (phone ? 24 : 48));
            Grid.SetRow(TopUtilities, phone ? 1 : 0);
            Grid.SetColumn(TopUtilities, phone ? 0 : 2);
            Grid.SetColumnSpan(TopUtilities, phone ? 3 : 1);
            TopUtilities.Orientation = phone ? Orientation.Vertical : Orientation.Horizontal;
            TopUtilities.HorizontalAlignment = phone ? HorizontalAlignment.Center : HorizontalAlignment.Stretch;
            TopUtilities.Spacing = phone ? 8 : _headerDense ? 10 : 20;
            AccountName.MaxWidth = phone ? 64 : 120;
            // Separators are recognised by a width of 1.
            foreach (var separator in TopUtilities.Children.OfType<Border>().Where(b => b.Width == 1)) separator.IsVisible = !phone;
            // Width 600 gives a sheet of 552; a width of 300 is clamped up to 320 and 2000 down to
            // 800.
            InfoSheet.Width = Math.Min(800, Math.Max(320, Bounds.Width - 48));
            InfoSheet.MaxHeight = Math.Min(900, Math.Max(200, Bounds.Height - 48));
        }

        // The full-size width is only measured in the full-size layout and the dense width
        // only in the dense one. Leaving the dense layout needs an 8-pixel margin over the
        // full-size width, so the header does not switch back and forth on every pixel.
        bool HeaderRowFits() {
            double rowWidth = SingleRowHeaderWidth();
            if (!_headerDense) {
                _headerFullWidth = rowWidth;
                if (Bounds.Width >= rowWidth) return true;
                if (double.IsNaN(_headerDenseWidth) || Bounds.Width >= _headerDenseWidth) {
                    SetHeaderDense(true);
                    return true;
                }
                return false;
            }
            _headerDenseWidth = rowWidth;
            if (!double.IsNaN(_headerFullWidth) && Bounds.Width >= _headerFullWidth + 8) {
                SetHeaderDense(false);
                return true;
            }
            if (Bounds.Width >= rowWidth) return true;
            SetHeaderDense(false);
            return false;
        }

        /// <summary>
        /// Spacing and each usage view change with the flag, and later width measurements reflect
        /// them.
        /// </summary>
        void SetHeaderDense(bool dense) {
            _headerDense = dense;
            TopUtilities.Spacing = dense ? 10 : 20;
            foreach (var usage in TopUtilities.Children.OfType<Info.SystemUsageView>()) usage.Dense = dense;
        }
    }
}
