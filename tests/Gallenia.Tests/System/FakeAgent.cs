using System.Net;
using System.Text;

namespace Gallenia.Tests.SystemTabs;

/// <summary>Answers the agent's routes from a table in memory and keeps what was sent.</summary>
internal sealed class FakeAgent : HttpMessageHandler
{
    public readonly Dictionary<string, Func<string, string>> Routes = new();
    public readonly List<(string Route, string Body)> Sent = new();

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var route = request.Method.Method + " " + request.RequestUri!.AbsolutePath.TrimStart('/');
        var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(ct);
        Sent.Add((route, body));
        if (!Routes.TryGetValue(route, out var answer))
            return new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("{\"message\":\"no route\"}", Encoding.UTF8, "application/json") };
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(answer(body), Encoding.UTF8, "application/json") };
    }
}
