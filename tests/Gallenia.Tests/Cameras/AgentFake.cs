using System.Net;
using System.Text;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Tests.Cameras;

/// <summary>
/// The agent as the UI's own AgentClient reaches it: answers the routes a test names with the JSON it
/// was given (an empty list for any other GET) and records each request.
/// </summary>
sealed class AgentFake : HttpMessageHandler
{
    public Dictionary<string, string> Json { get; } = [];
    public List<string> Calls { get; } = [];

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var key = request.Method + " " + request.RequestUri!.AbsolutePath.TrimStart('/');
        var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(ct);
        lock (Calls) Calls.Add((key + " " + body).Trim());
        var json = Json.GetValueOrDefault(key) ?? (request.Method == HttpMethod.Get ? "[]" : "{}");
        return new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
    }

    public WorkspaceViewModel Workspace(string role = "admin")
    {
        var shell = new ShellViewModel(AgentClient.CreateRemote(new Uri("http://127.0.0.1:9/"), this))
        {
            Session = new LoginResponse("token", role, role, [])
        };
        return new WorkspaceViewModel(shell);
    }

    public static string Cameras(int count) => "[" + string.Join(",", Enumerable.Range(1, count).Select(ch =>
        $$"""{"channel":{{ch}},"name":"Cam {{ch}}","host":"127.0.0.{{ch}}","username":"admin","hasPassword":true,"enabled":true,"licensed":true,"rtspUrl":"","state":"online","manufacturer":"","model":"","cameraId":"{{new Guid(ch, 0, 0, new byte[8])}}"}""")) + "]";
}
