/*
 * Builds a client for a remote agent over a supplied handler, with session expiry detection but no
 * change feed.
 */
using Gallenia.Device.Contracts;
using System.Net.Http.Json;
using System.Text.Json.Nodes;

namespace Gallenia.Device.UI.Services;

public sealed partial class AgentClient
{
    public static AgentClient CreateRemote(
        Uri baseAddress,
        HttpMessageHandler handler) =>
        WithExpiry(handler, baseAddress);
}
