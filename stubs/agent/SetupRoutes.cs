// Stand-in for the device's agent service: system, setup, settings, licence (no pack; the licence
// server always refuses), disks with their prepare job, auth, users and recovery.
using System.Text.Json.Nodes;
using Gallenia.Device.Contracts;

namespace Gallenia.Stubs.Agent;

public static class Api
{
    public static IResult Error(int status, string message) => Results.Json(new ApiMessage(message), statusCode: status);
    public static User? UserOf(HttpContext ctx) => ctx.Items["user"] as User;
    /// <summary>Before setup there are no accounts and the wizard acts as the owner.</summary>
    public static bool Admin(HttpContext ctx, Store s) => !s.SetupCompleted || UserOf(ctx)?.Role == "admin";
    public static IResult Forbidden() => Error(403, "این کار فقط برای مدیر مجاز است.");
    /// <summary>A module route's refusal: the stand-in's licence grants no module.</summary>
    public static IResult Unlicensed(string feature) => Error(403, $"ماژول «{ModuleFeatures.Name(feature)}» در مجوز این دستگاه فعال نیست.");
    public static DateTimeOffset Now => DateTimeOffset.Now;

    /// <summary>A singleton document: GET returns what the last PUT stored (or the default).</summary>
    public static void Document<T>(WebApplication app, Store s, string route, Func<T> fallback, bool echo = true)
    {
        app.MapGet(route, () => { lock (s.Gate) return s.Documents.TryGetValue(route, out var d) ? Results.Json(d) : Results.Json(fallback()); });
        app.MapPut(route, async (HttpContext ctx) =>
        {
            var body = await System.Text.Json.JsonSerializer.DeserializeAsync<T>(ctx.Request.Body, Store.Json)
                ?? throw new ArgumentException("بدنهٔ درخواست خالی است.");
            var node = System.Text.Json.JsonSerializer.SerializeToNode(body, Store.Json);
            lock (s.Gate) s.Documents[route] = node;
            return echo ? Results.Json(node) : Results.Ok();
        });
    }
}

public static class SetupRoutes
{
    public static void Map(WebApplication app, Store s)
    {
        app.MapGet("/api/system", () => new SystemInfo(s.Serial, "Gallenia NVR (stand-in)", "1.0.0", s.Hostname, s.TimeZone, s.SetupCompleted));
        app.MapGet("/api/settings/language", () => new LanguageSetting(s.Language));
        app.MapPut("/api/settings/language", (LanguageSetting l) =>
        {
            if (l.Language is not ("fa" or "en" or "ar")) return Api.Error(400, "زبان پشتیبانی نمی‌شود.");
            s.Language = l.Language;
            return Results.Ok();
        });
        app.MapGet("/api/settings/startup", () => s.Startup);
        app.MapPut("/api/settings/startup", (StartupSettings body) =>
        {
            body.Validate();
            lock (s.Gate) s.Startup = body;
            return body;
        });

        app.MapPost("/api/setup/complete", async (CompleteSetupRequest req) =>
        {
            if (s.SetupCompleted) return Api.Error(409, "دستگاه پیش‌تر راه‌اندازی شده است.");
            if (string.IsNullOrWhiteSpace(req.AdminPassword) || req.AdminPassword.Length < 6)
                return Api.Error(400, "رمز مدیر باید دست‌کم ۶ نویسه باشد.");
            lock (s.Gate)
            {
                var folders = s.DiskFolders().ToList();
                foreach (var d in req.RecordingDisks ?? [])
                {
                    var folder = folders.FirstOrDefault(f => Store.VolumeId(f) == d || s.Disk(f).Serial == d || f == d);
                    if (folder is null || !Store.Prepared(folder)) return Api.Error(400, $"هارد {d} آماده نیست.");
                    s.RecordingDisks.Add(Store.VolumeId(folder));
                }
                s.TimeZone = string.IsNullOrWhiteSpace(req.TimeZone) ? s.TimeZone : req.TimeZone;
                foreach (var c in req.Cameras ?? [])
                    s.Cameras.Add(new Cam
                    {
                        Channel = c.Channel, Host = c.Host, Username = c.Username ?? "", Password = c.Password ?? "", Name = $"دوربین {c.Channel}",
                        RequestedEnabled = c.RequestedEnabled, AudioEnabled = c.AudioEnabled
                    });
                // The setup names no account: the admin gets the user name the device UI's login card offers.
                s.Users["daadbin"] = new User("daadbin", req.AdminPassword, "admin", [], true, null);
                s.SetupCompleted = true;
            }
            await s.RefreshAsync();
            return Results.Ok();
        });

        // Licence: the model's base channels and no pack. Installing, syncing and the demo are
        // sent to a licence server that refuses every request; the last refused sync is the licence's issue.
        LicenseIssue? syncRefused = null;
        app.MapGet("/api/license", () => new LicenseSummary(s.Serial, s.BaseChannels, [], s.TotalChannels, false, syncRefused is { } i ? [i] : [], [],
            DemoAvailable: true, OnlineLicensing: true, OfflineActivation: true, UsbKeys: []));
        IResult Refused() => Api.Error(403, "سرور لایسنس درخواست را نپذیرفت.");
        app.MapPost("/api/license/packs", Refused);
        app.MapPost("/api/license/demo", Refused);
        app.MapPost("/api/license/sync", () =>
        {
            syncRefused = new("sync-refused", "سرور لایسنس آخرین همگام‌سازی را نپذیرفت.", null);
            return Refused();
        });
        app.MapPost("/api/license/request", Refused);
        app.MapPost("/api/license/refresh", () => Results.Ok()); // re-reads local keys: there are none

        // Disks: folders under GALLENIA_STUB_DISKS; "prepare" wipes a folder and marks it as a volume.
        app.MapGet("/api/disks", () => s.DiskFolders().Select(s.Disk).ToList());
        app.MapPost("/api/disks/prepare", (PrepareDisksRequest req) =>
        {
            var disks = req.DiskPaths.Select(path => s.DiskFolders().Select(s.Disk).FirstOrDefault(d => d.Path == path)).ToList();
            if (disks.Any(d => d is null)) return Api.Error(400, "هارد انتخاب‌شده پیدا نشد.");
            if (disks.Any(d => d!.HasData) && !req.ConfirmErase) return Api.Error(409, "روی هارد داده هست؛ پاک‌شدن آن را تأیید کنید.");
            if (req.ExpectedDisks?.FirstOrDefault(e => !disks.Any(d => e.MatchesIdentity(d!.Serial, e.ObservedAt))) is { } moved)
                return Api.Error(409, $"هارد {moved.Serial} جابه‌جا شده است؛ فهرست را تازه کنید.");
            var job = new Job();
            job.Status = new DiskJobStatus(job.Id, "queued", 0, null, "در صف");
            lock (s.Gate) s.Jobs[job.Id] = job;
            _ = Task.Run(async () =>
            {
                var i = 0;
                try
                {
                    // Each folder is wiped, given its recordings tree, then marked as this device's volume.
                    foreach (var d in disks)
                    {
                        var step = 100 / disks.Count;
                        job.Status = new DiskJobStatus(job.Id, "running", i * step, d!.Path, $"پاک‌کردن {d.Serial}");
                        foreach (var e in Directory.EnumerateFileSystemEntries(d.Path))
                            if (Directory.Exists(e)) Directory.Delete(e, true); else File.Delete(e);
                        await Task.Delay(700);
                        job.Status = new DiskJobStatus(job.Id, "running", i * step + step / 2, d.Path, $"قالب‌بندی {d.Serial}");
                        Directory.CreateDirectory(Path.Combine(d.Path, "recordings"));
                        await Task.Delay(700);
                        File.WriteAllText(Path.Combine(d.Path, ".gallenia-volume"), d.Serial);
                        i++;
                    }
                    job.Status = new DiskJobStatus(job.Id, "done", 100, null, "هاردها آماده شدند");
                }
                catch (Exception ex) { job.Status = new DiskJobStatus(job.Id, "failed", i * 100 / disks.Count, disks[i]!.Path, ex.Message); }
            });
            return Results.Json(job.Status);
        });
        app.MapGet("/api/disks/jobs/{id}", (string id) =>
        {
            lock (s.Gate) return s.Jobs.TryGetValue(id, out var j) && j.Status is DiskJobStatus st ? Results.Json(st) : Api.Error(404, "کار پیدا نشد.");
        });

        // Auth and users.
        // The viewer's LAN login adds the temporary code the device shows; it must match.
        // The "login" alert is for repeated failed logins: every third failure in a row under one name.
        var failures = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
        app.MapPost("/api/auth/login", (JsonObject req) =>
        {
            lock (s.Gate)
            {
                var name = (string?)req["username"] ?? "";
                if (!s.Users.TryGetValue(name, out var u) || u.Password != (string?)req["password"] || !u.Enabled)
                {
                    if ((failures[name] = failures.GetValueOrDefault(name) + 1) % 3 == 0) s.Alert("login", null, $"{failures[name]} ورود ناموفق پیاپی با نام {name}");
                    return Api.Error(401, "نام کاربری یا رمز نادرست است.");
                }
                failures.Remove(name);
                if ((string?)req["tempCode"] is { } code && !(s.TempCode is { Active: true } tc && tc.Code == code && tc.ExpiresAt > DateTimeOffset.Now))
                    return Api.Error(401, "کد موقت دستگاه نادرست یا منقضی است.");
                var token = Store.NewToken();
                s.Tokens[token] = u.Name;
                return Results.Json(new LoginResponse(token, u.Name, u.Role, u.Channels)
                {
                    CameraIds = s.Cameras.Where(c => u.Role == "admin" || u.Channels.Contains(c.Channel)).Select(c => c.Id).ToList(),
                    Features = UserFeatures.Effective(u.Role, u.Features)
                });
            }
        });
        app.MapPost("/api/auth/logout", (HttpContext ctx) =>
        {
            lock (s.Gate) s.Tokens.Remove(ctx.Request.Headers.Authorization.ToString().Replace("Bearer ", ""));
            return Results.Ok();
        });
        UserInfo Info(User u) => new(u.Name, u.Role, u.Channels, u.Enabled, u.Features);
        app.MapGet("/api/users", () => { lock (s.Gate) return s.Users.Values.Select(Info).ToList(); });
        app.MapPost("/api/users", (HttpContext ctx, CreateUserRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            if (string.IsNullOrWhiteSpace(req.Username) || (req.Password ?? "").Length < 6) return Api.Error(400, "نام کاربری یا رمز معتبر نیست.");
            lock (s.Gate)
            {
                if (s.Users.ContainsKey(req.Username)) return Api.Error(409, "این نام کاربری وجود دارد.");
                var u = s.Users[req.Username] = new User(req.Username, req.Password!, req.Role, req.Channels ?? [], true, req.Features);
                return Results.Json(Info(u));
            }
        });
        app.MapPut("/api/users/{name}", (HttpContext ctx, string name, UpdateUserRequest req) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            lock (s.Gate)
            {
                if (!s.Users.TryGetValue(name, out var u)) return Api.Error(404, "کاربر پیدا نشد.");
                if (u.Role == "admin" && (req.Role != "admin" || !req.Enabled) && s.Users.Values.Count(x => x.Role == "admin" && x.Enabled) == 1)
                    return Api.Error(400, "آخرین مدیر را نمی‌توان برداشت.");
                u = s.Users[name] = u with { Role = req.Role, Channels = req.Channels ?? [], Enabled = req.Enabled, Features = req.Features };
                if (!u.Enabled) foreach (var t in s.Tokens.Where(t => t.Value == name).ToList()) s.Tokens.Remove(t.Key);
                return Results.Json(Info(u));
            }
        });
        app.MapDelete("/api/users/{name}", (HttpContext ctx, string name) =>
        {
            if (!Api.Admin(ctx, s)) return Api.Forbidden();
            lock (s.Gate)
            {
                if (!s.Users.TryGetValue(name, out var u)) return Api.Error(404, "کاربر پیدا نشد.");
                if (u.Role == "admin" && s.Users.Values.Count(x => x.Role == "admin") == 1) return Api.Error(400, "آخرین مدیر را نمی‌توان حذف کرد.");
                s.Users.Remove(name);
                foreach (var t in s.Tokens.Where(t => t.Value == name).ToList()) s.Tokens.Remove(t.Key);
                return Results.Ok();
            }
        });
        app.MapPost("/api/users/{name}/password", (HttpContext ctx, string name, ChangePasswordRequest req) =>
        {
            var me = Api.UserOf(ctx);
            lock (s.Gate)
            {
                if (!s.Users.TryGetValue(name, out var u)) return Api.Error(404, "کاربر پیدا نشد.");
                if (me?.Name != u.Name && !Api.Admin(ctx, s)) return Api.Forbidden();
                if (me?.Name == u.Name && u.Password != req.CurrentPassword) return Api.Error(400, "رمز فعلی نادرست است.");
                if ((req.NewPassword ?? "").Length < 6) return Api.Error(400, "رمز تازه باید دست‌کم ۶ نویسه باشد.");
                s.Users[name] = u with { Password = req.NewPassword! };
                return Results.Ok();
            }
        });

        // Recovery goes through the vendor's service, which this stand-in has no line to.
        var challenge = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(6));
        app.MapPost("/api/recovery/challenge", () => new RecoveryChallengeResponse(s.Serial, challenge, Api.Now.AddMinutes(15)));
        app.MapPost("/api/recovery/request-online", (OnlineRecoveryRequest r) => new OnlineRecoveryResponse(challenge, false, "سرویس بازیابی در دسترس نیست."));
        app.MapPost("/api/recovery/reset", (RecoveryResetRequest r) => Api.Error(400, "کد بازیابی نادرست است."));
    }
}
