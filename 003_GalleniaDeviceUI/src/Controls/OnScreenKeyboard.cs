using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;

namespace Gallenia.Device.UI.Controls;

/// <summary>
/// The console's on-screen keyboard. Its keys never take focus: text goes to the attached text
/// box (or the focused one) as the same text and key events a physical keyboard raises, so the
/// box's own editing rules and the Enter handlers above it apply.
/// </summary>
public sealed class OnScreenKeyboard : Border
{
    static readonly string[] Persian = ["1234567890", "ضصثقفغعهخحجچ", "شسیبلاتنمکگ", "ظطزرذدپو.ژ"];
    static readonly string[] English = ["1234567890", "qwertyuiop", "asdfghjkl", "zxcvbnm.@-"];

    TextBox? _target;
    bool _persian = true;
    bool _shift;
    readonly StackPanel _rows = new() { Spacing = 6, HorizontalAlignment = HorizontalAlignment.Center };

    public OnScreenKeyboard()
    {
        Classes.Add("keyboard");
        Child = _rows;
        Build();
    }

    /// <summary>Where text goes when no text box is attached.</summary>
    public Func<IInputElement?>? FocusedElement { get; set; }

    /// <summary>True while a key of this keyboard is being delivered.</summary>
    public bool IsSendingInput { get; private set; }

    public event EventHandler? HideRequested;

    public void Attach(TextBox? target) => _target = target;

    public void SetPersian(bool persian)
    {
        if (_persian == persian) return;
        _persian = persian;
        Build();
    }

    void Build()
    {
        _rows.Children.Clear();
        foreach (var keys in _persian ? Persian : English)
        {
            var row = Row();
            foreach (var key in keys)
            {
                var text = !_persian && _shift ? char.ToUpperInvariant(key).ToString() : key.ToString();
                row.Children.Add(Key(text, () => Send(text)));
            }
            _rows.Children.Add(row);
        }
        var last = Row();
        if (!_persian) last.Children.Add(Key("⇧", () => { _shift = !_shift; Build(); }, 56));
        last.Children.Add(Key(_persian ? "EN" : "فا", () => { _persian = !_persian; _shift = false; Build(); }, 56));
        last.Children.Add(Key(" ", () => Send(" "), 260));
        last.Children.Add(Key("⌫", () => Press(Avalonia.Input.Key.Back), 64));
        last.Children.Add(Key("↵", () => Press(Avalonia.Input.Key.Enter), 64));
        last.Children.Add(Key("⌄", () => HideRequested?.Invoke(this, EventArgs.Empty), 56));
        _rows.Children.Add(last);
    }

    static StackPanel Row() => new() { Orientation = Orientation.Horizontal, Spacing = 6, HorizontalAlignment = HorizontalAlignment.Center, FlowDirection = Avalonia.Media.FlowDirection.LeftToRight };

    static Button Key(string text, Action press, double width = 44)
    {
        var button = new Button { Content = text, Width = width, Height = 44, Focusable = false, HorizontalContentAlignment = HorizontalAlignment.Center, VerticalContentAlignment = VerticalAlignment.Center };
        button.Classes.Add("key");
        button.Click += (_, e) => { press(); e.Handled = true; };
        return button;
    }

    TextBox? Target => _target ?? FocusedElement?.Invoke() as TextBox;

    void Send(string text)
    {
        if (Target is not { } box) return;
        Deliver(box, new TextInputEventArgs { RoutedEvent = InputElement.TextInputEvent, Text = text, Source = box });
        if (_shift) { _shift = false; Build(); }
    }

    void Press(Key key)
    {
        if (Target is not { } box) return;
        Deliver(box, new KeyEventArgs { RoutedEvent = InputElement.KeyDownEvent, Key = key, Source = box });
    }

    void Deliver(TextBox box, RoutedEventArgs args)
    {
        IsSendingInput = true;
        try { box.RaiseEvent(args); }
        finally { IsSendingInput = false; }
    }
}
