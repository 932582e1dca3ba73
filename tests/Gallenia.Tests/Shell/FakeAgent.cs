using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Gallenia.Tests.Shell;

/// <summary>
/// The agent's HTTP side for shell tests: each route answers from a small table, everything else
/// is a 404 with the agent's {"message"} body.
/// </summary>
sealed class FakeAgent : HttpMessageHandler
{
    public readonly Dictionary<string, Func<HttpRequestMessage, HttpResponseMessage>> Routes = new();
    public readonly List<string> Calls = [];

    public void Json(string route, string json, HttpStatusCode status = HttpStatusCode.OK) =>
        Routes[route] = _ => Reply(status, json);

    public static HttpResponseMessage Reply(HttpStatusCode status, string json) =>
        new(status) { Content = new StringContent(json, Encoding.UTF8, "application/json") };

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        var key = request.Method.Method + " " + request.RequestUri!.AbsolutePath.TrimStart('/');
        lock (Calls) Calls.Add(key);
        return Task.FromResult(Routes.TryGetValue(key, out var answer)
            ? answer(request)
            : Reply(HttpStatusCode.NotFound, "{\"message\":\"not found\"}"));
    }

    private HttpListener? _listener;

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
}
