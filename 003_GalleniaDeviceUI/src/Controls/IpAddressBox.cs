/*
 * Edits an IPv4 address as four text boxes that are kept in step with the two-way Text property.
 * Typed characters, '.' and Backspace are caught by tunnel handlers and sent to Input, which
 * builds the would-be octet and accepts it only if it is valid. Text that arrives any other way
 * goes through Changed, which rolls back to the last accepted value. Publish joins the boxes back
 * into Text. The _updating flag stops these writes from re-entering OnPropertyChanged and Changed.
 */
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Media;
namespace Gallenia.Device.UI.Controls;

// A dotted-quad field: four octet boxes sharing one Text of "a.b.c.d" or "". The dots sit in their own columns between the boxes.
public sealed class IpAddressBox : UserControl
{

public static readonly StyledProperty<string> TextProperty =
 AvaloniaProperty.Register<IpAddressBox, string>(nameof(Text), "", defaultBindingMode: BindingMode.TwoWay);

public static readonly StyledProperty<bool> IsReadOnlyProperty =
 AvaloniaProperty.Register<IpAddressBox, bool>(nameof(IsReadOnly));

public string Text
{
 get => GetValue(TextProperty);
 set => SetValue(TextProperty, value);
}

public bool IsReadOnly
{
 get => GetValue(IsReadOnlyProperty);
 set => SetValue(IsReadOnlyProperty, value);
}

public IReadOnlyList<TextBox> Octets => _boxes;

// The box holding the caret.
public int ActiveOctet { get; private set; }

private readonly TextBox[] _boxes = new TextBox[4];
/// <summary>
/// Set while code itself writes box texts or Text, so that the resulting TextChanged and
/// property-change callbacks ignore those writes.
/// </summary>
private bool _updating;
/// <summary>
/// Holds the last accepted text for each box; Changed restores a box from here when it receives
/// something that is not an octet.
/// </summary>
private readonly string[] _previous = ["", "", "", ""];

public IpAddressBox()
{
 FlowDirection = FlowDirection.LeftToRight;
 Styles.Add((global::Avalonia.Styling.IStyle)global::Avalonia.Markup.Xaml.AvaloniaXamlLoader.Load(new Uri("avares://gallenia-ui/Views/System/NetworkIpAddressBox.axaml"), null));
 var row = new Grid
 {
  ColumnDefinitions = new ColumnDefinitions("*,Auto,*,Auto,*,Auto,*"),
  ColumnSpacing = 0
 };
 for (var index = 0; index < 4; index++)
 {
  // A per-iteration copy is needed because every lambda would otherwise share the single loop
  // variable and see its final value, 4.
  int captured = index;
  var box = new TextBox
  {
   MinWidth = 48, HorizontalContentAlignment = HorizontalAlignment.Center,
   Classes = { "latin", "ip-octet" }
  };
  // The accessible name includes the box's position as a digit picked by index from a
  // four-character string.
  AutomationProperties.SetName(box, $"بخش {"۱۲۳۴"[index]} نشانی شبکه");
  // Tunnel handlers run before the TextBox's own handling of text, Backspace and '.'.
  box.AddHandler(InputElement.TextInputEvent, (_, e) =>
  {
   if (e.Text != null)
   {
    Input(captured, e.Text);
    // Marking the event handled stops the TextBox from inserting the raw text itself, so only text
    // that Input validated reaches the box.
    e.Handled = true;
   }
  }, RoutingStrategies.Tunnel);
  box.AddHandler(InputElement.KeyDownEvent, (_, e) =>
  {
   if (IsReadOnly)
   {
    return;
   }
   // Backspace with no selection at the start of a box jumps to the end of the previous box
   // instead of deleting. In the first box it falls through to the TextBox's normal handling.
   if (e.Key == Key.Back && box.SelectionStart == box.SelectionEnd && box.CaretIndex == 0 && captured > 0)
   {
    FocusOctet(captured - 1, false);
    e.Handled = true;
    return;
   }
   // The keypad and main-keyboard period keys get the same handling as a typed '.'.
   if (e.Key is Key.Decimal or Key.OemPeriod)
   {
    Input(captured, ".");
    e.Handled = true;
   }
  }, RoutingStrategies.Tunnel);
  box.GotFocus += (_, _) => ActiveOctet = captured;
  box.TextChanged += (_, _) => Changed(captured);
  _boxes[index] = box;
  // Boxes sit in columns 0, 2, 4 and 6, and dots in columns 1, 3 and 5.
  Grid.SetColumn(box, index * 2);
  row.Children.Add(box);
  if (index < 3)
  {
   var dot = new TextBlock { Text = ".", VerticalAlignment = VerticalAlignment.Center, Classes = { "latin" } };
   Grid.SetColumn(dot, index * 2 + 1);
   row.Children.Add(dot);
  }
 }
 Content = new Border { Child = row, Classes = { "ip-field" } };
}

protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
{
 base.OnPropertyChanged(change);
 // The box elements stay null until the constructor loop fills them, so a Text change that arrives
 // earlier is skipped.
 if (change.Property == TextProperty && !_updating && _boxes[0] != null)
 {
  _updating = true;
  // No validation happens here. For example, "10.0.5" leaves the fourth box empty, and any parts
  // beyond the fourth are ignored.
  var parts = (Text ?? "").Split('.');
  for (var i = 0; i < 4; i++)
  {
   _boxes[i].Text = _previous[i] = parts.ElementAtOrDefault(i) ?? "";
  }
  _updating = false;
 }
 if (change.Property == IsReadOnlyProperty)
 {
  Classes.Set("readonly", IsReadOnly);
  foreach (var box in _boxes)
  {
   if (box != null)
   {
    box.IsReadOnly = IsReadOnly;
   }
  }
 }
}

// Persian and Arabic-Indic digits become Latin. They are digits the user typed; the Farsi keyboard produces them from ordinary key presses.
private static string Normalize(string text)
 => new(text.Select(c => c is >= '\u06F0' and <= '\u06F9' ? (char)('0' + c - '\u06F0') : c is >= '\u0660' and <= '\u0669' ? (char)('0' + c - '\u0660') : c).ToArray());

/// <summary>
/// Empty text counts as an octet. "256" fails, while "007" passes. The parse cannot throw because
/// the value is at most three ASCII digits.
/// </summary>
private static bool Octet(string value)
 => value.Length <= 3 && value.All(c => c is >= '0' and <= '9') && (value.Length == 0 || int.Parse(value, System.Globalization.CultureInfo.InvariantCulture) <= 255);

public bool PasteAddress(string text)
{
 if (IsReadOnly || !IsEffectivelyEnabled)
 {
  return false;
 }
 var parts = Normalize(text.Trim()).Split('.');
 // Exactly four non-empty valid parts are required, so "1.2.3" and "1..3.4" both return false.
 if (parts.Length != 4 || parts.Any(p => p.Length == 0 || !Octet(p)))
 {
  return false;
 }
 _updating = true;
 for (var i = 0; i < 4; i++)
 {
  // Round-tripping each part through int drops leading zeros, so "010" is shown as "10".
  _boxes[i].Text = _previous[i] = int.Parse(parts[i], System.Globalization.CultureInfo.InvariantCulture).ToString(System.Globalization.CultureInfo.InvariantCulture);
 }
 _updating = false;
 Publish();
 FocusOctet(3, false);
 return true;
}

public void Input(int index, string text)
{
 if (IsReadOnly || !IsEffectivelyEnabled)
 {
  return;
 }
 text = Normalize(text);
 var box = _boxes[index];
 // Any input with exactly three dots is treated as a whole address. If PasteAddress rejects it,
 // nothing changes.
 if (text.Count(c => c == '.') == 3)
 {
  // A pasted dotted quad, anywhere in the field.
  PasteAddress(text);
  return;
 }
 if (text == ".")
 {
  // A dot moves on to the next octet, but only once this one holds something.
  if (!string.IsNullOrEmpty(box.Text))
  {
   // Math.Min means a dot typed in the last box only reselects that box.
   FocusOctet(Math.Min(3, index + 1), true);
  }
  return;
 }
 var current = box.Text ?? "";
 // A backward selection has SelectionStart greater than SelectionEnd, so the two are ordered
 // first. Example: typing "5" at caret 1 in "12" gives "152".
 var selectionStart = Math.Min(box.SelectionStart, box.SelectionEnd);
 var selectionEnd = Math.Max(box.SelectionStart, box.SelectionEnd);
 var next = current[..selectionStart] + text + current[selectionEnd..];
 if (!Octet(next))
 {
  return;
 }
 box.Text = next;
 box.CaretIndex = selectionStart + text.Length;
 box.SelectionStart = box.SelectionEnd = box.CaretIndex;
 _previous[index] = next;
 Publish();
 // A full three-digit octet moves on by itself and selects the next box's text, so further typing
 // replaces it.
 if (next.Length == 3 && index < 3)
 {
  FocusOctet(index + 1, true);
 }
}

// Text that reached a box without passing Input: a dotted quad is pasted whole, anything that is no octet is rolled back.
private void Changed(int index)
{
 if (_updating)
 {
  return;
 }
 var candidate = Normalize(_boxes[index].Text ?? "");
 if (candidate.Count(c => c == '.') == 3 && PasteAddress(candidate))
 {
  return;
 }
 _updating = true;
 // In read-only mode, even a valid edit is rolled back.
 if (!Octet(candidate) || IsReadOnly)
 {
  _boxes[index].Text = _previous[index];
 }
 else
 {
  _boxes[index].Text = _previous[index] = candidate;
 }
 _updating = false;
 Publish();
}

private void Publish()
{
 _updating = true;
 // If every box is empty, Text becomes "" rather than "...". Partly filled boxes give values such
 // as "192.168..".
 SetCurrentValue(TextProperty, _boxes.All(b => string.IsNullOrEmpty(b.Text)) ? "" : string.Join('.', _boxes.Select(b => b.Text ?? "")));
 _updating = false;
}

private void FocusOctet(int index, bool select)
{
 ActiveOctet = index;
 var box = _boxes[index];
 box.Focus();
 if (select)
 {
  box.SelectAll();
 }
 else
 {
  // Without selection, the caret lands at the end of the box's text.
  box.CaretIndex = box.Text?.Length ?? 0;
  box.SelectionStart = box.SelectionEnd = box.CaretIndex;
 }
}
}
