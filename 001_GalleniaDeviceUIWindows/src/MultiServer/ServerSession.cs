using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Media;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>
/// One saved server's connection as a VIEW sees it now, and how it
/// becomes that connection over time: connect once, keep checking the
/// route while online, and when the route falls away reconnect in
/// place. The card does not disappear and come back; its state says
/// what is true and when the next attempt will be.
///
/// The states are deliberately few, because each one is a sentence the
/// user reads:
///   Connecting  - we are connecting now
///   Online      - reading, live
///   Offline     - the route failed; we are retrying on a schedule
///   SignIn      - the stored password was refused or is missing; ask again
///   KeyChanged  - the stored key does not match; a human decides
/// </summary>
sealed class ServerSession : IDisposable, ILiveSource
{
  /// <summary>
  /// Attempt spacing while the device is off the network: quick at first,
  /// then relaxed, and always jittered so many clients do not reconnect
  /// in lockstep.
  /// 2, 5, 10, 30, 60 seconds, plus up to a second of jitter each time.
  /// </summary>
  static readonly TimeSpan[] Backoff =
  {
    TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(5), TimeSpan.FromSeconds(10),
    TimeSpan.FromSeconds(30), TimeSpan.FromSeconds(60), // while off the network
  };

  // One route handler for the Agent's whole life. A recovery swaps the
  // connection under it, so everything holding the Agent follows it.
  readonly RouteHandler _route = new();
  /// <summary>
  /// Cancelled only by Dispose; it ends the monitor loop, a running reconnect and a pending renew.
  /// </summary>
  readonly CancellationTokenSource _life = new();
  /// <summary>
  /// 0/1 flags claimed with Interlocked.Exchange, so at most one renew and one reconnect run at a
  /// time.
  /// </summary>
  int _renewing, _reconnecting;
  /// <summary>
  /// Set only after a successful renew. A burst of 401s from parallel requests then costs one
  /// login, not one each.
  /// </summary>
  DateTime _renewedAt;
  bool _monitoring;
  /// <summary>
  /// Non-null only while a reconnect sleeps in backoff; RetryNow cancels it to skip the rest of the
  /// wait.
  /// </summary>
  CancellationTokenSource? _wake;

  public ServerSession(ServerEntry entry)
  {
    Entry = entry;
    // The Agent is built once around this session's route handler, so Adopt can swap connections
    // without replacing the Agent.
    Agent = AgentClient.CreateRemote(RouteHandler.Placeholder, _route);
    // A 401 after the session token ran out. With a remembered
    // password, signing in again quietly is all that is needed.
    Agent.SessionExpired += () => _ = RenewAsync();
  }

  public ServerEntry Entry { get; private set; }
  public string Id => Entry.Id;
  /// <summary>
  /// Dock slot: the session's 0-based position among the panes
  /// currently docked.
  /// </summary>
  public int Slot { get; init; }
  public AgentClient Agent { get; }

  /// <summary>
  /// The current connection, as held by the route handler.
  /// </summary>
  public ViewerConnection? Connection => _route.Current;
  public LoginResponse? Login { get; private set; }
  public ServerState State { get; private set; }
  /// <summary>A short machine key for the status line.</summary>
  public string? Detail { get; private set; }
  /// <summary>The next retry while offline.</summary>
  public DateTimeOffset? NextAttempt { get; private set; }
  public DateTimeOffset? LastOnline { get; private set; }

  public string? RouteKey => Connection?.RouteKey;

  public event Action? Changed;

  /// <summary>
  /// Raised when the stored password was refused. The switcher
  /// opens its sign-in flow with this server selected.
  /// </summary>
  public Action? SignInNeeded { get; set; }

  public void Rename(ServerEntry entry)
  {
    Entry = entry;
    Raise();
  }
  // A saved server in the live set: the adapter between a session and
  // the live-source view of it.
  string ILiveSource.Key => Id;
  string ILiveSource.Name => Entry.DisplayName;
  IBrush ILiveSource.Color => ServerPalette.Solid(Entry.Color);
  LoginResponse? ILiveSource.Session => Login;
  string? ILiveSource.Route => State == ServerState.Online ? RouteKey : null;
  LiveSourceState ILiveSource.State => State switch
  {
    ServerState.Online => LiveSourceState.Online,
    ServerState.Offline => LiveSourceState.Offline,
    ServerState.SignIn => LiveSourceState.SignIn,
    ServerState.KeyChanged => LiveSourceState.KeyChanged,
    _ => LiveSourceState.Connecting,
  };

  /// <summary>
  /// ReconnectAsync posts this to the UI thread.
  /// </summary>
  public void Adopt(ViewerConnection connection, LoginResponse login)
  {
    // Install the new route FIRST, so the handler never reports
    // no-route in between; the old connection is disposed a few
    // seconds later.
    var old = _route.Current;
    // The token goes onto the connection before it becomes current, so the first request on the
    // new route is already signed in.
    connection.Token = login.Token;
    _route.Current = connection;
    Login = login;
    Agent.SetSessionToken(login.Token);
    State = ServerState.Online;
    Detail = null;
    NextAttempt = null;
    LastOnline = DateTimeOffset.Now;
    // Remember the route that actually worked.
    var routeKey = connection.RouteKey;
    // The store is written only when the working route differs from the saved one.
    if (Entry.LastRoute != routeKey)
    {
      Entry.LastRoute = routeKey;
      ServerStore.Update(Entry);
    }
    // Re-adopting the same connection must not schedule it for disposal.
    if (old != null && !ReferenceEquals(old, connection))
      DisposeLater(old);
    Raise();
    // Safe on every adopt: the monitor starts once per session.
    StartMonitor();
    _ = LearnDeviceNameAsync();
  }

  /// <summary>
  /// The device's own host name, once it answers, is stored as the
  /// device name when it is usable and differs from the saved one.
  /// </summary>
  async Task LearnDeviceNameAsync()
  {
    // Best effort: any failure or the 10-second cap leaves the saved device name unchanged.
    try
    {
      using var budget = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
      budget.CancelAfter(TimeSpan.FromSeconds(10));
      var sys = await Agent.GetSystemAsync(budget.Token).ConfigureAwait(false);
      var name = sys.Hostname?.Trim() ?? "";
      // Accepted only at 1 to 64 characters, not "localhost", and different from the saved name.
      if (name.Length is > 64 or 0 || name.Equals("localhost", StringComparison.OrdinalIgnoreCase)
        || name == Entry.DeviceName)
        return;
      // Entry is read by the UI, so it is changed and saved there.
      Avalonia.Threading.Dispatcher.UIThread.Post(() =>
      {
        Entry.DeviceName = name;
        ServerStore.Update(Entry);
        Raise();
      });
    }
    catch (Exception) { }
  }

  // The route-to-state check: every 15 seconds while online, ask the
  // device for its system info. Two failures in a row start a
  // reconnect; an answer from the agent, even a refusal, counts as
  // reachable.
  void StartMonitor()
  {
    // Never reset, so there is one monitor loop per session, ending only when _life is cancelled.
    if (_monitoring) return;
    _monitoring = true;
    _ = Task.Run(async () =>
    {
      int failures = 0;
      while (!_life.IsCancellationRequested)
      {
        try { await Task.Delay(TimeSpan.FromSeconds(15), _life.Token).ConfigureAwait(false); }
        catch (OperationCanceledException) { break; }
        // Counting stops while not online or while a reconnect owns the route, so an old failure
        // cannot combine with a new one.
        if (State != ServerState.Online || Volatile.Read(ref _reconnecting) == 1)
        {
          failures = 0; continue;
        }
        try
        {
          using var budget = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
          // The 8-second budget keeps each check inside the 15-second interval. Worst case, an
          // outage starts a reconnect about 2 × (15 + 8) = 46 seconds after it begins.
          budget.CancelAfter(TimeSpan.FromSeconds(8));
          await Agent.GetSystemAsync(budget.Token).ConfigureAwait(false);
          failures = 0;
        }
        catch (OperationCanceledException) when (_life.IsCancellationRequested) { break; }
        catch (AgentApiException) { failures = 0; } // 401/403: the agent answered - expiry is the expiry handler's job
        catch (Exception)
        {
          // One failure is a blip. Two in a row is an outage; recover
          // now rather than letting the next real call discover it.
          if (++failures >= 2) { failures = 0; _ = ReconnectAsync(); }
        }
      }
    });
  }

  // A 401 with a remembered password is the token expiring. Sign in
  // again with the stored password and the user never hears of it.
  async Task RenewAsync()
  {
    // A renew within 5 seconds of the last success, or while one is running, is dropped.
    if (DateTime.UtcNow - _renewedAt < TimeSpan.FromSeconds(5)
      || Interlocked.Exchange(ref _renewing, 1) == 1)
      return;
    try
    {
      // Null when remembering is off or no password is stored; both mean asking the user.
      var pass = Entry.Remember ? ServerStore.ReadPassword(Entry.Id) : null;
      if (pass == null) { SetState(ServerState.SignIn, "err.password"); Avalonia.Threading.Dispatcher.UIThread.Post(() => SignInNeeded?.Invoke()); return; }
      try
      {
        var login = await Agent.LoginAsync(new LoginRequest(Entry.Username, pass), _life.Token).ConfigureAwait(false);
        Login = login;
        Agent.SetSessionToken(login.Token);
        _renewedAt = DateTime.UtcNow;
        RequestTrace.Note("session renewed silently");
        Raise();
      }
      catch (AgentApiException)
      {
        SetState(ServerState.SignIn, "err.password");
        Avalonia.Threading.Dispatcher.UIThread.Post(() => SignInNeeded?.Invoke());
      }
      catch (Exception) when (!_life.IsCancellationRequested)
      {
        // The route went away mid-renew: the same reconnect any other
        // failed call starts.
        _ = ReconnectAsync();
      }
    }
    finally { Volatile.Write(ref _renewing, 0); }
  }

  /// <summary>
  /// Offline, then back. Runs until it connects, the password turns out
  /// to be wrong, or the key turns out to have changed - those two
  /// do not get better by trying again. Safe to call any number of
  /// times: a reconnect already in flight is the one we keep.
  /// </summary>
  public async Task ReconnectAsync()
  {
    // A second caller returns at once and leaves the running loop in charge.
    if (Interlocked.Exchange(ref _reconnecting, 1) == 1)
      return;
    try
    {
      // A known-live card turns Offline immediately rather than showing Connecting.
      if (State == ServerState.Online)
        SetState(ServerState.Offline, "err.unreachable");

      for (int attempt = 0; !_life.IsCancellationRequested; attempt++)
      {
        // Read on every attempt, so a password stored while this loop runs is picked up on the
        // next try.
        var pass = Entry.Remember ? ServerStore.ReadPassword(Entry.Id) : null;
        if (pass == null)
        {
          SetState(ServerState.SignIn, "err.password");
          return;
        }

        // Hold the last learned detail.
        if (attempt == 0 || State != ServerState.Offline)
          SetState(State == ServerState.Offline ? ServerState.Offline
            : ServerState.Connecting, Detail);

        ServerSignIn.Outcome outcome;
        try
        {
          // Never block forever: after 45 seconds the loop decides
          // afresh instead of hanging this spinner.
          using var budget = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
          // A budget timeout lands in the general catch below as err.generic and is backed off
          // like any other miss.
          budget.CancelAfter(TimeSpan.FromSeconds(45));
          outcome = await ServerSignIn.ConnectAsync(
            Entry, pass, key =>
            {
              // Step keys only replace the detail while Connecting, so an Offline card keeps
              // showing its last error.
              if (State == ServerState.Connecting)
                SetState(ServerState.Connecting, key);
            }, budget.Token).ConfigureAwait(false);
        }
        catch (OperationCanceledException) when (_life.IsCancellationRequested)
        {
          return;
        }
        catch (Exception e)
        {
          outcome = new ServerSignIn.Outcome(null, null, "err.generic");
          RequestTrace.Note("reconnect failed: " + e.GetType().Name);
        }

        if (outcome.Connection is { } connection && outcome.Login is { } login)
        {
          // Adopt touches UI-bound state, so it runs on the UI thread.
          Avalonia.Threading.Dispatcher.UIThread.Post(() => Adopt(connection, login));
          return;
        }
        // A changed key and a refused password both end the loop; retrying cannot fix either.
        if (outcome.KeyChanged)
        {
          SetState(ServerState.KeyChanged, "err.declined");
          return;
        }
        if (outcome.Rejected)
        {
          SetState(ServerState.SignIn, outcome.ErrorKey);
          Avalonia.Threading.Dispatcher.UIThread.Post(() => SignInNeeded?.Invoke());
          return;
        }

        // The device is still off the network: back off.
        var wait = Backoff[Math.Min(attempt, Backoff.Length - 1)]
          + TimeSpan.FromMilliseconds(Random.Shared.Next(0, 1000));
        // Set before SetState so the single Changed event already carries the time. Example:
        // attempt 0 waits 2.0 to 3.0 s, and attempt 4 onward waits 60 to 61 s.
        NextAttempt = DateTimeOffset.Now + wait;
        SetState(ServerState.Offline, outcome.ErrorKey ?? "err.unreachable");
        var wake = _wake = CancellationTokenSource.CreateLinkedTokenSource(_life.Token);
        try { await Task.Delay(wait, wake.Token).ConfigureAwait(false); }
        catch (OperationCanceledException)
        {
          // A RetryNow cancel falls through to the next attempt at once. The attempt count still
          // grows, so the backoff does not restart.
          if (_life.IsCancellationRequested) return; // disposed mid-wait
        }                                            // else: Retry now
        finally { _wake = null; wake.Dispose(); }
      }
    }
    finally { Volatile.Write(ref _reconnecting, 0); }
  }

  /// <summary>
  /// The card's Retry button. Cuts a sleeping backoff short; otherwise
  /// starts the reconnect.
  /// </summary>
  public void RetryNow()
  {
    // Online needs no retry, and KeyChanged waits for a person's decision.
    if (State is ServerState.Online or ServerState.KeyChanged)
      return;
    if (Volatile.Read(ref _reconnecting) == 1)
    {
      // A reconnect is already running: wake it from its wait.
      try { _wake?.Cancel(); }
      catch (ObjectDisposedException) { }
      return;
    }
    _ = ReconnectAsync();
  }

  void SetState(ServerState state, string? detail)
  {
    State = state;
    Detail = detail;
    // A retry time only means something while Offline.
    if (state != ServerState.Offline)
      NextAttempt = null;
    Raise();
  }

  /// <summary>
  /// Changed handlers always run on the UI thread, called directly there or posted from elsewhere.
  /// </summary>
  void Raise()
  {
    // Sessions are touched from background tasks as well as the UI.
    if (Avalonia.Threading.Dispatcher.UIThread.CheckAccess())
      Changed?.Invoke();
    else
      Avalonia.Threading.Dispatcher.UIThread.Post(() => Changed?.Invoke());
  }

  /// <summary>
  /// A replaced connection is kept alive ten seconds past the swap, so
  /// a request already in flight on it can finish.
  /// </summary>
  static void DisposeLater(ViewerConnection connection)
  {
    // Disposal errors here have no one to report to and are dropped.
    _ = Task.Delay(TimeSpan.FromSeconds(10)).ContinueWith(_ =>
    {
      try { connection.Dispose(); } catch (Exception) { }
    }, TaskScheduler.Default);
  }

  public void Dispose()
  {
    // Connections already handed to DisposeLater still dispose on their own timer.
    _life.Cancel();
    try { _route.Current?.Dispose(); }
    catch (Exception) { }
  }
}

/// <summary>
/// How a route is ESTABLISHED, separate from what it is FOR: a saved
/// serial goes through the serial ladder, a typed address is used
/// directly, and an unreachable address is looked for on the network.
/// </summary>
static class ServerSignIn
{
  /// <summary>Where sign-in lands: a connection, or why there is none.</summary>
  public sealed record Outcome(
    ViewerConnection? Connection, LoginResponse? Login,
    string? ErrorKey = null, string? ErrorMessage = null,
    bool KeyChanged = false, bool Rejected = false);

  /// <param name="progress">
  /// Reports each step of the attempt by its status key. May be null.
  /// </param>
  public static async Task<Outcome> ConnectAsync(
    ServerEntry entry, string? password, Action<string>? progress, CancellationToken ct)
  {
    // Callers may pass null; steps below report without checking.
    progress ??= _ => { };
    ServerAddress? server = null;

    // A serial is the DEVICE's identity, so when one is saved the serial
    // ladder is tried first. Without a serial (an operator-typed address)
    // the address is the identity, so it is used directly.
    if (entry.Method == "serial" && entry.Serial.Length > 0)
    {
      // Success returns here. On failure, only ErrorKey "fallback.direct" continues, with the
      // address to try carried in ErrorMessage. Every other failure is returned, and err.password
      // is marked Rejected.
      var ladder = await SerialLadder.ConnectAsync(
        entry.Serial, entry.Username, password, progress, ct).ConfigureAwait(false);
      if (ladder.Connection is { } connection && ladder.Login is { } login)
      {
        connection.Token = login.Token;
        // Only Device and Lan rungs record the address in the device profile.
        if (connection.Rung is Rung.Device or Rung.Lan)
          ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(
            entry.Serial, connection.Server.Display));
        return new Outcome(connection, login);
      }
      // Only a direct fallback with an address to try goes on below;
      // anything else is already the answer.
      if (ladder.ErrorKey != "fallback.direct"
        || !ServerAddress.TryParse(ladder.ErrorMessage, out server))
        return new Outcome(null, null, ladder.ErrorKey, ladder.ErrorMessage,
          Rejected: ladder.ErrorKey == "err.password");
    }
    else if (!ServerAddress.TryParse(entry.Address, out server))
      return new Outcome(null, null, "err.address");

    // server is set here, either from the saved address or from the ladder's fallback.
    var connection1 = new ViewerConnection(server);
    var result = await connection1.SignInAsync(entry.Username, password, ct).ConfigureAwait(false);

    // The address is a lease, not the server's name: when it does not
    // answer, look for the saved serial elsewhere on the network.
    if (result.Failure is ViewerConnection.Failure.Unreachable
      or ViewerConnection.Failure.Timeout)
    {
      // FindAsync returns null for an empty serial, so typed-address entries are never moved.
      var found = await ServerRelocation.FindAsync(
        entry.Serial, server, ct).ConfigureAwait(false);
      if (found is { } at)
      {
        connection1.Dispose();
        // The pin saved for the old address goes with the device.
        connection1 = new ViewerConnection(at.Address, at.Fulfilment);
        result = await connection1.SignInAsync(entry.Username, password, ct).ConfigureAwait(false);
        // The new address is saved only once sign-in there succeeds.
        if (result.Failure == ViewerConnection.Failure.None)
        {
          entry.Address = at.Address.Display;
          ServerStore.Update(entry);
          ViewerStore.SaveDevice(new ViewerStore.DeviceProfile(
            entry.Serial, at.Address.Display));
        }
      }
    }

    switch (result.Failure)
    {
    case ViewerConnection.Failure.None:
      // Called only after a successful sign-in.
      connection1.Tls.CommitFirstUse();
      connection1.Token = result.Login!.Token;
      // A saved serial must match the one the device reports.
      string? realSerial = null;
      if (entry.Serial.Length > 0)
      {
        // A serial the device does not report (null) is accepted; only a different one is refused.
        realSerial = await connection1.ReadSerialAsync(result.Login.Token, ct).ConfigureAwait(false);
        if (realSerial is not null && realSerial != entry.Serial)
        {
          connection1.Dispose();
          return new Outcome(null, null, "err.serial.mismatch");
        }
      }
      return new Outcome(connection1, result.Login);

    // Each means the device is not the one trusted before, so a person must decide.
    case ViewerConnection.Failure.ChangedKey:
    case ViewerConnection.Failure.WrongDevice:
    case ViewerConnection.Failure.Declined:
      connection1.Dispose();
      return new Outcome(null, null, "err.declined", KeyChanged: true);

    case ViewerConnection.Failure.Rejected:
      connection1.Dispose();
      return new Outcome(null, null, "err.password",
        result.Message, Rejected: true);

    default:
      connection1.Dispose();
      // Any failure not named here is reported as err.notpatika.
      var key = result.Failure switch
      {
        ViewerConnection.Failure.Unreachable => "err.unreachable",
        ViewerConnection.Failure.Timeout => "err.timeout",
        ViewerConnection.Failure.NotSetUp => "err.notsetup",
        ViewerConnection.Failure.Tls => "err.tls",
        _ => "err.notpatika",
      };
      return new Outcome(null, null, key);
    }
  }
}
