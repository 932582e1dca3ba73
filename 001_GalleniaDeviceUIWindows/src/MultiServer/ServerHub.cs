using System.Collections.ObjectModel;
using System.Net.Http;
using Gallenia.Device.UI.Services;
using Gallenia.Device.UI.Windows.Remote;

namespace Gallenia.Device.UI.Windows.MultiServer;

/// <summary>یک <see cref="HttpMessageInvoker"/> ثابت برای هر ارتباط: مسیریاب همهٔ نخ‌های همزمان را به تونل همان سرور فعال می‌فرستد.</summary>
internal sealed class RouteHandler : HttpMessageHandler
{
    /// <summary>آدرس نگهبان که هرگز به شبکه نمی‌رسد.</summary>
    public static readonly Uri Placeholder = new("https://server.gallenia/");
    private volatile ViewerConnection? _current;
    private HttpMessageInvoker? _invoker;
    public ViewerConnection? Current
    {
        get => _current;
        // The invoker does not dispose the pipeline, which stays with the connection.
        set { _invoker = value is null ? null : new HttpMessageInvoker(value.Pipeline, false); _current = value; }
    }
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken ct)
    {
        // Both fields are read once, so a concurrent switch of Current cannot change the target
        // partway through a request.
        var connection = _current;
        var invoker = _invoker;
        if (connection is null || invoker is null)
            throw new HttpRequestException("این سرور هنوز وصل نیست.", null, System.Net.HttpStatusCode.ServiceUnavailable);
        // مسیر درخواست روی آدرس پایهٔ سرور فعال ساخته می‌شود.
        if (request.RequestUri is { } uri)
            request.RequestUri = new Uri(connection.Server.BaseUri,
                uri.IsAbsoluteUri ? uri.PathAndQuery : uri.OriginalString.TrimStart('/'));
        return invoker.SendAsync(request, ct);
    }
}

/// <summary>گزارندهٔ ترتیبی سرورهای آشنا و گزینشگر سرور فعال.</summary>
internal sealed class ServerHub
{
    private int _lastSlot;
    public ObservableCollection<ServerSession> Sessions { get; } = [];
    public ServerSession? Active { get; private set; }
    public event Action? Changed;

    public ServerSession For(ServerEntry entry)
    {
        // This returns the existing session for an Id, so repeated calls never add duplicates.
        var existing = Sessions.FirstOrDefault(s => s.Id == entry.Id);
        if (existing is not null) return existing;
        // Slots only grow and are never reused, even after a session is removed.
        var session = new ServerSession(entry) { Slot = ++_lastSlot };
        session.Changed += () => Changed?.Invoke();
        Sessions.Add(session);
        Changed?.Invoke();
        return session;
    }
    /// <summary>پیوند موفقِ سرور تازه: جلسه + واگذاری سرور فعال به این اگر سرور فعالی نبوده.</summary>
    public ServerSession Adopt(ServerEntry entry, ViewerConnection connection, Contracts.LoginResponse login)
    {
        var session = For(entry);
        session.Adopt(connection, login);
        // This is not persisted to the store, unlike SetActive.
        Active ??= session;
        return session;
    }
    public void Touch() => Changed?.Invoke();
    /// <summary>تغییر سرور فعال و ذخیرهٔ آن.</summary>
    public void SetActive(ServerSession session)
    {
        // Re-selecting the same session writes nothing and raises no event.
        if (ReferenceEquals(Active, session)) return;
        Active = session;
        ServerStore.SetActive(session.Id);
        Changed?.Invoke();
    }
    /// <summary>سروری که این عامل از آنِ اوست.</summary>
    public ServerSession? Owner(AgentClient agent)
        => Sessions.FirstOrDefault(s => ReferenceEquals(s.Agent, agent) || ReferenceEquals(s.Connection?.Agent, agent));
    /// <summary>حذف سرور به‌درخواست کاربر: فقط پس از حذف، سرور سالم بعدی را خودکار فعال می‌کند.</summary>
    public ServerSession? Forget(ServerSession session)
    {
        if (!Sessions.Contains(session)) return null;
        var wasActive = ReferenceEquals(Active, session);
        Remove(session);
        ServerStore.Remove(session.Id);
        if (wasActive)
        {
            // If no server qualifies, Active keeps the fallback that Remove chose, and the store
            // is left unchanged.
            var next = Sessions.FirstOrDefault(s => s.State == ServerState.Online && s.Login is not null);
            if (next is null) return null;
            Active = next;
            ServerStore.SetActive(next.Id);
            Changed?.Invoke();
            return next;
        }
        return null;
    }
    /// <summary>حذف سرور: جوراب و جلسه آبرومندانه بسته می‌شوند؛ اگر فعال بود سرور بعدی نگه داشته می‌شود.</summary>
    public void Remove(ServerSession session)
    {
        // Remove does not touch ServerStore; only Forget deletes the stored entry.
        Sessions.Remove(session);
        if (ReferenceEquals(Active, session))
            Active = Sessions.FirstOrDefault(s => s.State == ServerState.Online) ?? Sessions.FirstOrDefault();
        // Disposal comes after removal and reassignment of Active, so Active never points at a
        // disposed session.
        session.Dispose();
        Changed?.Invoke();
    }
}
