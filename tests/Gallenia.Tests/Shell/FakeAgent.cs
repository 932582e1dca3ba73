using System.Net;
using System.Net.Sockets;
using System.Text;
using Gallenia.Device.Contracts;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.ViewModels;

namespace Gallenia.Tests.Shell;

/// <summary>
/// The agent's HTTP side as the UI's own AgentClient reaches it: each route answers from a small table and every
/// request is kept as "METHOD route body". Any other route is a 404 with the agent's {"message"} body, or, for an
/// agent made by <see cref="Empty"/>, an empty list to a GET and {} to anything else.
/// </summary>
sealed class FakeAgent : HttpMessageHandler
{
    public readonly Dictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> Routes = new();
    public readonly List<string> Calls = [];
    private bool _answersEmpty;

    /// <summary>An agent with nothing stored: routes not in the table answer as empty.</summary>
    public static FakeAgent Empty() => new() { _answersEmpty = true };

    public void Json(string route, string json, HttpStatusCode status = HttpStatusCode.OK) =>
        Routes[route] = _ => Reply(status, json);

    /// <summary>The route answers with the JSON made from the request's body.</summary>
    public void Answer(string route, Func<string, string> json) =>
        Routes[route] = request => Reply(HttpStatusCode.OK, json(request.Content?.ReadAsStringAsync().Result ?? ""));

    public static HttpResponseMessage Reply(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    public bool Called(string prefix)
    {
        lock (Calls) return Calls.Any(call => call.StartsWith(prefix, StringComparison.Ordinal));
    }

    /// <summary>The body of the last request on the route.</summary>
    public string Sent(string route)
    {
        lock (Calls) return Calls.Last(call => call.StartsWith(route + " ", StringComparison.Ordinal))[(route.Length + 1)..];
    }

    protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var key = request.Method.Method + " " + request.RequestUri!.AbsolutePath.TrimStart('/');
        var body = request.Content is null ? "" : await request.Content.ReadAsStringAsync(ct);
        lock (Calls) Calls.Add((key + " " + body).Trim());
        if (Routes.TryGetValue(key, out var answer)) return answer(request);
        if (_answersEmpty) return Reply(HttpStatusCode.OK, request.Method == HttpMethod.Get ? "[]" : "{}");
        return Reply(HttpStatusCode.NotFound, "{\"message\":\"not found\"}");
    }

    private HttpListener? _listener;

    /// <summary>Raised when the agent is disposed, for what a test started against it.</summary>
    public event Action? Stopped;

    /// <summary>Answers the same routes over HTTP on a free loopback port, for a client the program builds itself;
    /// stopped when the agent is disposed.</summary>
    public Uri Serve()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = new Uri($"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/");
        probe.Stop();
        var listener = _listener = new HttpListener { Prefixes = { url.ToString() } };
        listener.Start();
        var invoker = new HttpMessageInvoker(this, disposeHandler: false);
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch (Exception) { return; }
                using var body = new MemoryStream();
                await ctx.Request.InputStream.CopyToAsync(body);
                var request = new HttpRequestMessage(new HttpMethod(ctx.Request.HttpMethod), ctx.Request.Url) { Content = new ByteArrayContent(body.ToArray()) };
                using var reply = await invoker.SendAsync(request, CancellationToken.None);
                ctx.Response.StatusCode = (int)reply.StatusCode;
                ctx.Response.ContentType = "application/json";
                await reply.Content.CopyToAsync(ctx.Response.OutputStream);
                ctx.Response.Close();
            }
        });
        return url;
    }

    protected override void Dispose(bool disposing)
    {
        _listener?.Close();
        Stopped?.Invoke();
        base.Dispose(disposing);
    }

    /// <summary>A set-up recorder whose admin signs in with "right-password".</summary>
    public static FakeAgent SetUpRecorder()
    {
        var agent = new FakeAgent();
        agent.Json("GET api/system", """{"deviceSerial":"GL-1","model":"NVR","firmwareVersion":"1.0","hostname":"nvr","timeZone":"UTC","setupCompleted":true}""");
        agent.Json("GET api/settings/language", """{"language":"fa"}""");
        agent.Json("GET api/cameras", "[]");
        agent.Json("POST api/auth/logout", "{}");
        agent.Routes["POST api/auth/login"] = request =>
            request.Content!.ReadAsStringAsync().Result.Contains("right-password")
                ? Reply(HttpStatusCode.OK, """{"token":"t1","username":"admin","role":"admin","channels":[]}""")
                : Reply(HttpStatusCode.Unauthorized, """{"message":"نام کاربری یا رمز عبور نادرست است."}""");
        return agent;
    }

    /// <summary>The workspace of a user signed in with this role.</summary>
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
