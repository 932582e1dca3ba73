/*
 * Holds the controls of one server's flyout menu and passes each action on to a ServerTree: rename
 * from a text box (by button or Enter), reconnect, sign in as, and a two-click remove. AddButton
 * builds an icon-and-label button into the shared panel and wires its click to a callback, and
 * FindGeometry looks up an icon resource through the owning panel. Every action closes the flyout,
 * either before or after calling the tree. The extension methods create a short-lived RowMenu with
 * only the one field they need set, so menu items are built and styled in one place.
 */
using System;
using System.Collections.Generic;
using Avalonia.Media;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Threading;
using Gallenia.Device.UI.Controls;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>The server list, with a menu per server for rename, reconnect, sign-in and removal.</summary>
public partial class ServerTreePanel : UserControl
{
    /// <summary>State of one server's menu: the rename box, the action buttons and the two-step remove.</summary>
    internal sealed class RowMenu
    {
        public ServerTree tree;
        public ServerRow row;
        public TextBox nameBox;
        public Flyout flyout;
        public StackPanel panel;
        public ServerTreePanel owner;
        /// <summary>
        /// Set by the first Remove click; nothing shown here resets it, so any later click removes
        /// the server at once.
        /// </summary>
        public bool confirm;
        public Button remove;

        internal void Rename()
        {
            tree.Rename(row, nameBox.Text);
            flyout.Hide();
        }

        internal void NameKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Rename();
                // Marking the key as handled keeps Enter from also reaching other handlers once
                // the rename has run.
                e.Handled = true;
            }
        }

        internal void RenameClick(object sender, RoutedEventArgs e)
        {
            Rename();
        }

        internal Button AddButton(string text, Geometry icon, Action act)
        {
            var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
            var symbol = new Symbol { Data = icon };
            symbol.Classes.Add("small");
            content.Children.Add(symbol);
            var label = new TextBlock { Text = Loc.T(text) };
            label.VerticalAlignment = VerticalAlignment.Center;
            content.Children.Add(label);

            var button = new Button();
            button.Content = content;
            button.Classes.Add("subtle");
            button.HorizontalAlignment = HorizontalAlignment.Stretch;
            button.HorizontalContentAlignment = HorizontalAlignment.Left;
            button.Padding = new Thickness(8, 6);
            // The automation name gets the unlocalized text key, while the visible label gets the
            // localized text.
            AutomationProperties.SetName(button, text);
            button.Click += (_, _) => act();
            panel.Children.Add(button);
            return button;
        }

        internal Geometry FindGeometry(string key)
        {
            if (!owner.TryFindResource(key, out var value))
            {
                // A missing key returns null, and the as cast below also returns null for a
                // resource that is not a Geometry.
                return null;
            }
            return value as Geometry;
        }

        internal void Reconnect()
        {
            tree.Reconnect(row);
            flyout.Hide();
        }

        internal void SignInAs()
        {
            // The flyout closes before the sign-in starts, as in Remove, while Rename and
            // Reconnect close it afterwards.
            flyout.Hide();
            tree.SignInAs(row);
        }

        internal void Remove(object sender, RoutedEventArgs e)
        {
            // Two clicks: the first only asks for confirmation.
            if (!confirm)
            {
                confirm = true;
                remove.Classes.Add("danger-text");
                // This relies on the layout AddButton builds, where the label is the second child
                // after the symbol; with other content the danger style still applies but the text
                // stays the same.
                if (remove.Content is StackPanel content && content.Children[1] is TextBlock label)
                {
                    label.Text = Loc.T("حذف شود؟ دوباره بزنید");
                }
                return;
            }
            flyout.Hide();
            tree.Remove(row);
        }

        internal void FocusName()
        {
            nameBox.Focus();
            nameBox.SelectAll();
        }

        internal void FocusRemove()
        {
            remove.Focus();
        }
    }
}

/// <summary>The menu rows <see cref="ServerTreePanel"/> builds, drawn the way <see cref="ServerTreePanel.RowMenu"/> draws them.</summary>
internal static class RowMenuExtensions
{
    internal static Button MenuItem(this StackPanel panel, string text, Geometry icon, Action act) =>
        new ServerTreePanel.RowMenu { panel = panel }.AddButton(text, icon, act);

    internal static Geometry MenuIcon(this ServerTreePanel owner, string key) =>
        new ServerTreePanel.RowMenu { owner = owner }.FindGeometry(key);
}
