using System.Net;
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
