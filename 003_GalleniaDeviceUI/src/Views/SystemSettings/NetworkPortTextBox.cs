/*
 * A text box that keeps the standard text box theme but rejects any text input event whose text
 * contains a character other than the digits 0 to 9.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;

namespace Gallenia.Device.UI.Views.SystemSettings;

public sealed class NetworkPortTextBox : TextBox
{
    /// <summary>
    /// Returning TextBox as the style key lets the default TextBox theme apply to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(TextBox);

    protected override void OnTextInput(Avalonia.Input.TextInputEventArgs e)
    {
        // The whole chunk is dropped if any character is not a digit, so "8a" inserts nothing;
        // null text is passed on to the base.
        if (e.Text?.Any(c => c is < '0' or > '9') == true)
        {
            e.Handled = true;
            return;
        }

        base.OnTextInput(e);
    }
}
