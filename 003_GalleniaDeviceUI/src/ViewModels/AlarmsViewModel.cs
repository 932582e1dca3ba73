using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media.Imaging;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;

namespace Gallenia.Device.UI.ViewModels;

/// <summary>
/// The Alarms section: all of this model's notification rules in one screen, cards with a live
/// master switch at the top. Saving replaces the entire list; the master switch is a single action of
/// its own, because it also confirms the device took it.
/// </summary>
public sealed partial class AlarmsViewModel : ObservableObject
{
    /// <summary>
    /// Resolved on every use because the device behind the app can change under this view model.
    /// </summary>
    private readonly Func<AgentClient> _agent;
    private readonly Func<LicenseSummary?> _license;
    private readonly Action _openLicense;
    private readonly Func<IReadOnlyList<MelbeliaRecipientRow>> _recipients;
    private readonly Action<AlarmArmState>? _armChanged;

    [ObservableProperty]
    private bool _licensed;

    [ObservableProperty]
    private bool _loaded;

    [ObservableProperty]
    private bool _saved;

    [ObservableProperty]
    private bool _armed;

    [ObservableProperty]
    private bool _busy;

    [ObservableProperty]
    private string? _error;

    [ObservableProperty]
    private string? _message;

    [ObservableProperty]
    private AlarmEditor? _editor;

    /// <summary>
    /// A null value marks a channel that is claimed or has failed, so readers and Reset must allow
    /// for null.
    /// </summary>
    private readonly Dictionary<int, Bitmap> _thumbnails = new();
    private readonly HashSet<int> _thumbnailFailed = new();
    private readonly SemaphoreSlim _thumbnailGate = new( 3 );
    /// <summary>
    /// Set while Apply or a rollback sets row states, so Toggle does not treat them as user changes
    /// and save.
    /// </summary>
    private bool _applying;
    /// <summary>
    /// The last answer applied, compared by LoadAsync so an unchanged reload leaves the screen
    /// alone.
    /// </summary>
    private AlarmSettings? _last;

    public AlarmsViewModel( Func<AgentClient> agent, Func<LicenseSummary?> license, Action openLicense,
        Func<IReadOnlyList<MelbeliaRecipientRow>> recipients, Action<AlarmArmState>? armChanged = null )
    {
        _agent = agent;
        _license = license;
        _openLicense = openLicense;
        _recipients = recipients;
        _armChanged = armChanged;

        // A device that has never been asked says "armed": offering to disarm something the user
        // never knew was armed is the worse default. Loading the real state replaces this.
        _armed = true;
    }

    /// <summary>The saved rules, in the order shown and stored.</summary>
    public ObservableCollection<AlarmRow> Alarms { get; } = new();

    /// <summary>Whether the editor is open; the list steps back and the form takes its place.</summary>
    public bool Editing => Editor is not null;

    /// <summary>Whether the list is the screen showing.</summary>
    public bool Listing => Loaded && Editor is null;

    /// <summary>Whether the device has nothing yet and the list should say so.</summary>
    public bool NoAlarms => Listing && Alarms.Count == 0;

    /// <summary>
    /// Whether unsaved rules are on screen that the device has not been told about. Drives the note
    /// under the list that names the obligation instead of trusting the reader to remember it.
    /// </summary>
    public bool Preview => Listing && !Saved && Alarms.Count > 0;

    /// <summary>Whether any rule only applies while armed, which decides if the master switch matters.</summary>
    public bool HasArmedAlarms => Alarms.Any( a => a.Rule.Enabled && a.Rule.ArmedOnly );

    /// <summary>The banner's two facts, titled plainly.</summary>
    public string ArmTitle => Armed ? "سیستم مسلح است" : "سیستم غیرمسلح است";

    public string ArmText => Armed
        ? "هشدارهای «فقط در حالت مسلح» فعال‌اند."
        : "هشدارهای «فقط در حالت مسلح» تا مسلح شدن دوباره خاموش‌اند؛ بقیه کار می‌کنند.";

    /// <summary>The cameras the device reports.</summary>
    internal CameraInfo[] Cameras { get; private set; } = Array.Empty<CameraInfo>();

    /// <summary>The camera groups the device reports; empty when it could not list them.</summary>
    internal CameraGroup[] Groups { get; private set; } = Array.Empty<CameraGroup>();

    /// <summary>
    /// Loads snapshots for the editor's tiles, a few at a time: the device's JPEG capture serializes
    /// and a wide site has dozens of cameras. Snapshots already loaded are reused.
    /// </summary>
    internal async Task LoadThumbnailsAsync( IReadOnlyList<AlarmCameraTile> tiles )
    {
        // Captured once so that after the awaits below a switch to another device can be detected
        // by reference.
        var agent = Agent;
        foreach ( var c in tiles )
            if ( _thumbnails.TryGetValue( c.Channel, out var bitmap ) && bitmap is not null )
                c.Thumbnail = bitmap;

        // ToArray fixes the set of tiles to fetch before any task claims a channel. Only live
        // tiles without a cached, claimed or failed entry are requested.
        await Task.WhenAll( tiles.Where( t => t.Live && !_thumbnails.ContainsKey( t.Channel ) ).ToArray()
            .Select( async tile =>
            {
                _thumbnails[ tile.Channel ] = null!;    // Claimed: a second editor load does not refetch.
                // At most three snapshots are fetched and decoded at once; the rest wait here.
                await _thumbnailGate.WaitAsync();
                try
                {
                    var bytes = await agent.GetCameraSnapshotAsync( tile.Channel );
                    var decoded = await Task.Run( () =>
                    {
                        using var stream = new MemoryStream( bytes );
                        // Decoding runs off the UI thread, scaled to 240 pixels wide.
                        return Avalonia.Media.Imaging.Bitmap.DecodeToWidth( stream, 240,
                            Avalonia.Media.Imaging.BitmapInterpolationMode.HighQuality );
                    } );

                    // The device may have changed while decoding ran; its channel numbers mean nothing
                    // here now, so the image is dropped instead of cached.
                    if ( !ReferenceEquals( agent, Agent ) )
                    {
                        decoded.Dispose();
                        return;
                    }
                    _thumbnails[ tile.Channel ] = decoded;
                    tile.Thumbnail = decoded;
                }
                catch ( Exception )
                {
                    // The null claim stays in the cache, so this channel is not asked for again
                    // until RetryFailedThumbnails clears it.
                    _thumbnailFailed.Add( tile.Channel );
                }
                finally { _thumbnailGate.Release(); }
            } ) );
    }

    /// <summary>Per-camera detection zones for this device, kept through every save of the list.</summary>
    internal List<AlarmCameraZones> Zones { get; private set; } = new();

    /// <summary><c>true</c> when this install may send a rule's alerts through Melbelia, one of a rule's destinations.</summary>
    internal bool MelbeliaLicensed => _license() is { } l && ModuleFeatures.Has( l, "melbelia" );

    /// <summary>Whether the install holds a named feature.</summary>
    internal bool FeatureLicensed( string feature ) => _license() is { } l && ModuleFeatures.Has( l, feature );

    /// <summary>The install's Melbelia recipients, in the Melbelia section's order, for a rule's picker.</summary>
    internal IReadOnlyList<MelbeliaRecipientRow> Recipients => _recipients();

    internal AgentClient Agent => _agent();

    /// <summary>Re-announces the states derived from the list and the editor.</summary>
    private void Notify()
    {
        // Any new property derived from Loaded, Saved, Editor or Alarms must be added here or the
        // view goes stale.
        foreach ( var name in new[] { nameof( Editing ), nameof( Listing ), nameof( NoAlarms ),
            nameof( Preview ), nameof( HasArmedAlarms ) } )
            OnPropertyChanged( name );
    }

    public void RefreshLicense()
    {
        var l = _license();
        // The section works only when the license holds the "alarm" feature. No license counts as
        // unlicensed.
        Licensed = l is not null && ModuleFeatures.Has( l, "alarm" );
    }

    public void Reset()
    {
        Editor = null;
        Alarms.Clear();
        Zones = new();
        Cameras = Array.Empty<CameraInfo>();
        Groups = Array.Empty<CameraGroup>();
        Loaded = false;
        Saved = false;
        Error = Message = null;
        _last = null;
        // Null entries are claims or failures with no bitmap to dispose.
        foreach ( var bitmap in _thumbnails.Values )
            bitmap?.Dispose();
        _thumbnails.Clear();
        _thumbnailFailed.Clear();
    }

    /// <summary>
    /// Loads the device's rules, cameras and camera groups. Does nothing while the feature is
    /// unlicensed, so a section with nothing to do makes no requests.
    /// </summary>
    public async Task LoadAsync( CancellationToken ct )
    {
        RefreshLicense();
        if ( !Licensed || Editing )     // The editor never is interrupted by a slow answer turning up.
            return;

        var settings = await Agent.GetAlarmsAsync( ct );
        var cameras = await Agent.GetCamerasAsync( ct );
        CameraGroup[] groups;
        // Groups are optional: a failure leaves them empty. Failures listing rules or cameras
        // still throw, and cancellation always does.
        try { groups = await Agent.GetCameraGroupsAsync( ct ); }
        catch ( Exception ) when ( !ct.IsCancellationRequested ) { groups = Array.Empty<CameraGroup>(); }
        // The editor may have opened during the awaits; its form must not be replaced under the
        // user.
        if ( ct.IsCancellationRequested || Editing )
            return;

        // Cameras and groups refresh even when the rules turn out unchanged below.
        Cameras = cameras.ToArray();
        Groups = groups;

        // A reload arriving with the same rules must not close the editor or scroll the page.
        if ( Loaded && WorkspaceViewModel.SameAnswer( _last, settings, AgentJson.Default.AlarmSettings ) )
            return;

        _last = settings;
        Apply( settings );
    }

    /// <summary>Fills the cards from a settings answer; the single place a loaded device becomes the screen.</summary>
    private void Apply( AlarmSettings settings )
    {
        _last = settings;
        // Cleared in finally, so a throwing row cannot leave every later toggle ignored.
        _applying = true;
        try
        {
            Saved = settings.Saved;
            Armed = settings.Armed;
            Zones = settings.Zones.ToList();
            Alarms.Clear();
            foreach ( var a in settings.Alarms )
                Alarms.Add( new AlarmRow( this, a ) );
            Loaded = true;
        }
        finally { _applying = false; }
        // Clearing and refilling Alarms raises no change for the derived properties, so they are
        // announced here.
        Notify();
    }

    /// <summary>The device's name for a channel, falling back to "کانال N" for one it has not named.</summary>
    internal string CameraName( int channel )
    {
        var name = Cameras.FirstOrDefault( c => c.Channel == channel )?.Name;
        return string.IsNullOrEmpty( name )
            ? "کانال " + PersianDisplay.Digits( channel.ToString( System.Globalization.CultureInfo.InvariantCulture ) )
            : name;
    }

    /// <summary>Runs one action against the device, showing its outcome on the page.</summary>
    private async Task Run( Func<CancellationToken, Task> work, string? done = null )
    {
        // A second action while one runs is dropped without a message.
        if ( Busy )
            return;
        Busy = true;
        Error = null;
        Message = null;
        try
        {
            // Actions are never cancelled, so a refresh started here runs to the end.
            await work( CancellationToken.None );
            if ( done is not null )
                Message = done;
        }
        catch ( Exception ex ) when ( ex is InvalidOperationException or AgentApiException )
        {
            Error = ex.Message;
        }
        catch ( Exception )
        {
            Error = "انجام نشد؛ ارتباط با دستگاه را بررسی و دوباره تلاش کنید.";
        }
        finally
        {
            Busy = false;
        }
    }

    /// <summary>Saves the whole list with the current arm state and shows what the device answered.</summary>
    private async Task SaveList( IEnumerable<AlarmRule> alarms, IEnumerable<AlarmCameraZones> zones, CancellationToken ct )
    {
        // The current arm state goes out with the list, so saving rules keeps whatever the switch
        // shows.
        var saved = await Agent.SaveAlarmsAsync(
            new AlarmSettings { Armed = Armed, Alarms = alarms.ToArray(), Zones = zones.ToArray() }, ct );
        // The screen is rebuilt from the device's answer, not from what was sent.
        Apply( saved );

        // The master switch lives outside this view model, so the rest of the app hears about it here.
        _armChanged?.Invoke( new AlarmArmState( Armed, HasArmedAlarms ) );
    }

    [RelayCommand]
    private void OpenLicense() => _openLicense();

    [RelayCommand]
    private Task RefreshAsync() => Run( LoadAsync );

    [RelayCommand]
    private Task SaveAllAsync() => Run(
        ct => SaveList( Alarms.Select( a => a.Rule ), Zones, ct ),
        "هشدارها ذخیره شدند و از این پس به جای اعلان‌های قبلی کار می‌کنند." );

    [RelayCommand]
    private void NewAlarm()
    {
        if ( !Licensed )
            return;

        RetryFailedThumbnails();
        // The default shape: a person trigger, only while armed, sent to the live view, the app and,
        // where licensed, Melbelia. The page then reads a working rule, not an empty one.
        Editor = new AlarmEditor( this,
            new AlarmRule( "a" + Guid.NewGuid().ToString( "N" )[ ..10 ], "", true )
            {
                Triggers = new[] { "person" },
                ArmedOnly = true,
                Destinations = new AlarmDestinations { Melbelia = MelbeliaLicensed, Live = true, App = true },
            }, isNew: true );
        Error = Message = null;
    }

    internal void Edit( AlarmRow row )
    {
        RetryFailedThumbnails();
        Editor = new AlarmEditor( this, row.Rule, isNew: false );
        Error = Message = null;
    }

    /// <summary>
    /// Forgets failed snapshot attempts so the next editor asks for them again; snapshots that
    /// loaded stay cached.
    /// </summary>
    private void RetryFailedThumbnails()
    {
        foreach ( var channel in _thumbnailFailed )
            _thumbnails.Remove( channel );
        _thumbnailFailed.Clear();
    }

    [RelayCommand]
    private void CancelEditor()
    {
        Editor = null;
        Error = null;
    }

    [RelayCommand]
    private Task SaveEditorAsync() => Run( async ct =>
    {
        if ( Editor is not { } editor )
            return;

        var rule = editor.Build();
        var rules = Alarms.Select( a => a.Rule ).ToList();
        // An edited rule keeps its place in the list; a new one goes to the end.
        var index = rules.FindIndex( a => a.Id == rule.Id );
        if ( index >= 0 )
            rules[ index ] = rule;
        else
            rules.Add( rule );

        // The editor's zones replace the stored ones, so zone edits are saved along with the rule.
        await SaveList( rules, editor.WorkingZones(), ct );
        // Reached only when the save succeeded. On failure the editor stays open with its input
        // and the error.
        Editor = null;
    }, "هشدار ذخیره شد." );

    /// <summary>
    /// Rows are matched by reference, so only this card's rule is left out.
    /// </summary>
    internal Task Delete( AlarmRow row ) => Run( ct =>
        SaveList( Alarms.Where( a => a != row ).Select( a => a.Rule ), Zones, ct ), "هشدار حذف شد." );

    /// <summary>
    /// Turns one rule's enabled state in the saved list. Ignored while the page is filling itself in,
    /// so loading the cards does not save anything. When the save fails, the switch goes back to
    /// what the device still says.
    /// </summary>
    internal async Task Toggle( AlarmRow row, bool enabled )
    {
        if ( _applying )
            return;

        // Run drops the action while another one runs, so the switch must go back then too.
        var dropped = Busy;
        await Run( ct => SaveList(
            Alarms.Select( a => a == row ? a.Rule with { Enabled = enabled } : a.Rule ), Zones, ct ),
            enabled ? "هشدار روشن شد." : "هشدار خاموش شد." );

        if ( dropped || Error is not null )        // Put the toggle back where the device still says it is.
        {
            _applying = true;
            // Set under _applying so restoring the switch does not start another save.
            row.Enabled = row.Rule.Enabled;
            _applying = false;
        }
    }

    [RelayCommand]
    private Task ToggleArmAsync() => Run( async ct =>
    {
        // The switch shows what the device answered, which may differ from the state asked for.
        var state = await Agent.SetArmedAsync( !Armed, ct );
        Armed = state.Armed;
        _armChanged?.Invoke( state );
    } );

    /// <summary>Shows an arm state that was changed elsewhere in the app.</summary>
    public void ShowArmState( AlarmArmState state ) => Armed = state.Armed;

    partial void OnLoadedChanged( bool value ) => Notify();
    partial void OnSavedChanged( bool value ) => Notify();

    partial void OnArmedChanged( bool value )
    {
        OnPropertyChanged( nameof( ArmTitle ) );
        OnPropertyChanged( nameof( ArmText ) );
    }

    partial void OnEditorChanged( AlarmEditor? oldValue, AlarmEditor? newValue )
    {
        // The replaced editor is disposed, whether it was closed, saved or swapped for another.
        oldValue?.Dispose();
        Notify();
    }
}
