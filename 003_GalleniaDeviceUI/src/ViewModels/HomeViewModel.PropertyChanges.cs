/*
 * Reacts to property changes on the home page through generated partial hooks, keeping the tour,
 * audio, paging and wall state in step with the current selection. Choosing a saved layout resets
 * focus, sub-stream, audio, tour and paging, and for a named layout clears the wall shape and
 * turns the tour on at that layout's interval. Tour and aspect settings are saved on each change,
 * and grid-related properties are re-announced when columns or focus change. Setting a wall target
 * updates selection marks and polls that wall's tour through a 250 ms background timer.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading.Tasks;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Walls;

namespace Gallenia.Device.UI.ViewModels;

public sealed partial class HomeViewModel : PageViewModel
{
    partial void OnSelectedSavedLayoutChanged(SavedLiveView value)
    {
        CloseTilePicker();
        UseSubStream = false;
        Focused = null;
        StopAudio();
        StopTour();
        PageIndex = 0;
        if (NamedLayout is { } view)
        {
            _wallShape = null;
            foreach (var existing in WallShapes)
            {
                existing.IsSelected = false;
            }

            SelectedDenseLayout = null;
            // A saved interval that matches no preset still gets used, so a 45-second layout
            // yields a new TourInterval(45) if no 45 preset exists.
            SelectedTourInterval = TourIntervals.FirstOrDefault(interval =>
                                       interval.Seconds == view.IntervalSeconds) ?? new TourInterval(view.IntervalSeconds);
            TourEnabled = true;
        }

        UpdateColumns();
        NotifySavedLayoutCommands();
        NotifyCustomized();
    }

    partial void OnSelectedTourIntervalChanged(TourInterval value)
    {
        ResetTourProgress();
        SaveSettings();
    }

    partial void OnOriginalAspectChanged(bool value)
    {
        SaveSettings();
        UpdatePage();
    }

    partial void OnTourEnabledChanged(bool value)
    {
        SaveSettings();
        SyncTourTimer();
        if (!value)
        {
            CancelTourPreload();
        }

        // The page is refreshed only when a tour timer exists at this point.
        if (_tourTimer != null)
        {
            UpdatePage();
        }
    }

    partial void OnColumnsChanged(int value)
    {
        UseSubStream = false;
        // IsSingleView and the grid properties are derived from Columns, so bindings must be told
        // to re-read them.
        OnPropertyChanged(nameof(IsSingleView));
        OnPropertyChanged(nameof(DenseTiles));
        OnPropertyChanged(nameof(LargeGrid));
        OnPropertyChanged(nameof(SmallGrid));
    }

    partial void OnFocusedChanged(LiveTileViewModel? value)
    {
        CloseTilePicker();
        UseSubStream = false;
        OnPropertyChanged(nameof(IsSingleView));
        OnPropertyChanged(nameof(DenseTiles));
        OnPropertyChanged(nameof(LargeGrid));
        OnPropertyChanged(nameof(SmallGrid));
        UpdatePage();
    }

    partial void OnSelectedForContextChanged(LiveTileViewModel? value)
    {
        UpdateAudio();
    }

    partial void OnWallTargetChanged(string? value)
    {
        foreach (var choice in WallChoices)
        {
            choice.IsSelected = choice.Port == value;
        }

        foreach (var shape in WallShapes)
        {
            // A shape is marked only while a port is set and its Columns, Rows and Big all equal
            // the stored _wallShape.
            shape.IsSelected = value is not null && _wallShape is { } wall &&
                               wall.Columns == shape.Columns && wall.Rows == shape.Rows && wall.Big == shape.Big;
        }

        SyncTourTimer();
        if (value is null)
        {
            // A cleared target stops polling but keeps the timer for reuse.
            _wallTimer?.Stop();
            return;
        }

        // The timer is created once; later target changes just restart it.
        _wallTimer ??= new DispatcherTimer(TimeSpan.FromMilliseconds(250),
            DispatcherPriority.Background, (_, _) =>
        {
            if (WallTarget is not { } port)
            {
                return;
            }

            // With a 250 ms tick, each two-second hold is renewed until every open overlay closes.
            if (TilePicker is not null || IsLayoutEditorOpen || IsTileMenuOpen || Focused is not null ||
                Shell.IsDialogOpen)
            {
                WallHost.HoldTour(port, TimeSpan.FromSeconds(2));
            }

            TourProgress = WallHost.ProgressOf(port);
        });
        _wallTimer.Start();
    }
}
