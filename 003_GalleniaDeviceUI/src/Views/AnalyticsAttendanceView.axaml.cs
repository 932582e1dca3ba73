/*
 * Handles the attendance view's user actions. Tapping a row, or pressing Enter or Space on the
 * selected row, runs the view model's open-event command, but only for rows that have an event.
 * The export handler writes the displayed rows as CSV by one of three routes. In the browser,
 * UTF-8 bytes with a preamble go through the platform save call. Where the storage provider can
 * save, a save picker is used. Otherwise the view model's export command runs. BuildCsv produces
 * the text for both file routes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Device.UI.Views;

/// <summary>
/// Attendance table and CSV export.
/// </summary>
public partial class AnalyticsAttendanceView : UserControl
{
    public AnalyticsAttendanceView()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Handled is set only when the command runs, so taps on rows without an event keep bubbling.
    /// </summary>
    private void OnOpenAttendanceEvent(object? sender, TappedEventArgs e)
    {
        if (sender is Control { DataContext: AttendanceRowViewModel row } && row.HasEvent &&
            DataContext is AnalyticsViewModel model)
        {
            model.OpenAttendanceEventCommand.Execute(row);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Acts on the ListBox's selected item, so nothing happens when no row is selected.
    /// </summary>
    private void OnAttendanceKeyDown(object? sender, KeyEventArgs e)
    {
        if (e.Key is Key.Enter or Key.Space)
        {
            if (sender is ListBox { SelectedItem: AttendanceRowViewModel row } && row.HasEvent &&
                DataContext is AnalyticsViewModel model)
            {
                model.OpenAttendanceEventCommand.Execute(row);
                e.Handled = true;
            }
        }
    }

    private async void OnExportCsv(object? sender, RoutedEventArgs e)
    {
        if (DataContext is not AnalyticsViewModel model) return;

        // This path passes raw bytes, so the UTF-8 preamble is prepended by hand; a failure only
        // sets a status message and never falls through to the picker.
        if (UiPlatform.IsBrowser)
        {
            try
            {
                await UiPlatform.Current.SaveAsync(
                    TopLevel.GetTopLevel(this),
                    "Gallenia-attendance.csv",
                    "text/csv",
                    System.Text.Encoding.UTF8.GetPreamble().Concat(
                        Encoding.UTF8.GetBytes(BuildCsv(model.AttendanceDisplayRows))).ToArray());
            }
            catch (Exception)
            {
                model.AttendanceMessage = "ذخیرهٔ فایل انجام نشد.";
            }
            return;
        }
        var provider = TopLevel.GetTopLevel(this)?.StorageProvider;
        if (provider is not { CanSave: true })
        {
            // With no top level or no save-capable provider, export is handed to the view model's
            // command.
            model.ExportAttendanceCommand.Execute(null);
            return;
        }
        var csv = BuildCsv(model.AttendanceDisplayRows);
        try
        {
            var file = await provider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "ذخیرهٔ گزارش حضور و غیاب",
                SuggestedFileName = $"attendance-{model.AttendanceDateText.Replace('/', '-')}.csv",
                DefaultExtension = "csv",
                FileTypeChoices =
                [
                    new FilePickerFileType("CSV")
                    {
                        Patterns = ["*.csv"]
                    }
                ],
                ShowOverwritePrompt = true
            });
            // A null file means the picker was cancelled; no message is shown.
            if (file is null) return;
            await using var stream = await file.OpenWriteAsync();
            // Truncates an existing file so a shorter report leaves no leftover bytes from the old
            // content.
            stream.SetLength(0);
            // UTF8Encoding(true) writes a byte order mark, matching the browser path.
            await using var writer = new StreamWriter(stream, new UTF8Encoding(true));
            await writer.WriteAsync(csv);
            model.AttendanceMessage = "گزارش حضور و غیاب ذخیره شد.";
        }
        catch (Exception)
        {
            model.AttendanceMessage = "ذخیرهٔ گزارش ممکن نشد؛ دسترسی و فضای حافظه را بررسی کنید.";
        }
    }

    /// <summary>Neutralize spreadsheet formulas and quote every CSV field.</summary>
    public static string BuildCsv(IEnumerable<AttendanceRowViewModel> rows)
    {
        static string Cell(string text)
        {
            // The check ignores leading whitespace, so "  =1+1" also gets the apostrophe, which
            // goes before the untrimmed text.
            if (text.TrimStart().StartsWith('=') || text.TrimStart().StartsWith('+') ||
                text.TrimStart().StartsWith('-') || text.TrimStart().StartsWith('@'))
                text = "'" + text;
            // Embedded quotes are doubled: a"b becomes "a""b".
            return "\"" + text.Replace("\"", "\"\"") + "\"";
        }

        // The header's Arabic commas become ASCII commas, giving five columns in the same order as
        // the row fields. Rows are joined with CRLF and a final CRLF follows, so an empty sequence
        // yields only the header line.
        return "نام،گروه،ورود،آخرین حضور،وضعیت".Replace('،', ',') + "\r\n" +
               string.Join("\r\n",
                   rows.Select(r => string.Join(",",
                       new[] { r.Name, r.Group, r.Arrival, r.LastSeen, r.Status }.Select(Cell)))) + "\r\n";
    }
}
