using Avalonia.Controls;
using Avalonia.Input;

namespace Gallenia.Device.UI.Windows;

/// <summary>
/// How the user is connecting: first sign-in, adding a server, or re-authenticating.
/// </summary>
internal enum ConnectMode { SignIn, AddServer, Reauth, Connect = SignIn }

/// <summary>Connection path. A pinned discovery hit (LAN discovery or the LAN addresses the cloud reports) is the LAN rung.</summary>
internal enum Rung { Lan, Direct, P2p, Relay, MdnsPinned = Lan, LanSweepPinned = Lan, Device }
