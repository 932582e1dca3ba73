/*
 * Builds the server-row avatar in code and supplies two converters for route rows. Every visual
 * property is bound against the data context, so the row item must expose ToolTip, IsMuted,
 * AvatarBrush, AvatarBorderBrush, Short, ShortNameBrush, IsWarning and IsDanger. Boolean flags
 * switch style classes instead of setting colours, leaving appearance to styles.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Threading;

namespace Gallenia.Device.UI.Windows.MultiServer;

public partial class ServerTreePanel : UserControl
{
    // Server avatar: a 34px square holding the short name in a badge, with a
    // status dot in the bottom-right corner.
    private static Control BuildServerAvatar()
    {
        var root = new Panel
        {
            Width = 34,
            Height = 34,
            HorizontalAlignment = HorizontalAlignment.Center,
        };
        root.Bind(ToolTip.TipProperty, new Binding("ToolTip"));
        // Bound through a resource observable, so the background follows later changes to the
        // "Clear" resource.
        root.Bind(Panel.BackgroundProperty, root.GetResourceObservable("Clear"));

        var avatar = new Border
        {
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center,
        };
        avatar.Classes.Add("server-avatar");
        // The same IsMuted flag is also bound onto the dot below, so both parts take the "muted"
        // class together.
        avatar.BindClass("muted", new Binding("IsMuted"), null);
        avatar.Bind(Border.BackgroundProperty, new Binding("AvatarBrush"));
        avatar.Bind(Border.BorderBrushProperty, new Binding("AvatarBorderBrush"));

        var shortName = new TextBlock();
        shortName.Bind(TextBlock.TextProperty, new Binding("Short"));
        shortName.Classes.Add("server-short");
        shortName.Bind(TextBlock.ForegroundProperty, new Binding("ShortNameBrush"));
        avatar.Child = shortName;
        root.Children.Add(avatar);

        var dot = new Ellipse();
        dot.Classes.Add("status-dot");
        // Each flag toggles its own class independently, so warning, danger and muted can all be
        // set at once.
        dot.BindClass("warning", new Binding("IsWarning"), null);
        dot.BindClass("danger", new Binding("IsDanger"), null);
        dot.BindClass("muted", new Binding("IsMuted"), null);
        dot.HorizontalAlignment = HorizontalAlignment.Right;
        dot.VerticalAlignment = VerticalAlignment.Bottom;
        // Added after the badge, so the dot draws on top of it.
        root.Children.Add(dot);

        return root;
    }
}

public static class ServerTreeConverters
{
    // Inter for Latin routes, Peyda for Persian ones. PeydaWeb is named explicitly
    // rather than relying on it being the app default.
    public static readonly IValueConverter RouteFont = new FuncValueConverter<bool, FontFamily>(
        latin => new FontFamily(latin
            ? "fonts:Inter#Inter"
            : "avares://gallenia-ui/Assets/Fonts#PeydaWeb(FaNum)"));
    /// <summary>
    /// Exact, case-sensitive match: "Local" or any other value gives false.
    /// </summary>
    public static readonly IValueConverter IsLocal = new FuncValueConverter<string, bool>(
        kind => kind == "local");
}
