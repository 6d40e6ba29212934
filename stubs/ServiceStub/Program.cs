// Stand-in for the Pelrovex cloud service (auth server, core API, socket server, web pages),
// used by the desktop client's tests and by hand. Start it with
//   dotnet run --project stubs/ServiceStub -- --urls http://127.0.0.1:5080
// or  dotnet stubs/ServiceStub/bin/Debug/net10.0/ServiceStub.dll --urls http://127.0.0.1:PORT
// Options: --Data <file> (default: data.json beside this project), --AccessTokenLifetimeSeconds <n>
// (default 900), --SigningKey <text>. State lives in memory only; the data file is never written.
using System.IdentityModel.Tokens.Jwt;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Serialization;
using Cysabex.WebSocketCommands;
using Cysabex.WebSocketCommands.Implementation;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Pelrovex.Common.Enums;
using Pelrovex.DataContracts.Data;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var cfg = builder.Configuration;
var st = Store.Load(Path.GetFullPath(cfg["Data"] ?? Store.DefaultDataPath()));
var lifetime = cfg.GetValue("AccessTokenLifetimeSeconds", 900);
// HS256 wants 32 bytes, so any configured text is hashed to that length
var key = new SymmetricSecurityKey(SHA256.HashData(Encoding.UTF8.GetBytes(cfg["SigningKey"] ?? "pelrovex-service-stub")));
var jwt = new JwtSecurityTokenHandler { MapInboundClaims = false };
var wsJson = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
const StringComparison IC = StringComparison.OrdinalIgnoreCase;

var app = builder.Build();
app.UseWebSockets();

// ---- tokens and callers ----

string Issue(string login)
{
    var now = DateTime.UtcNow;
    return jwt.CreateEncodedJwt(new SecurityTokenDescriptor
    {
        Subject = new ClaimsIdentity([new Claim("sub", login), new Claim("name", login)]),
        NotBefore = now, IssuedAt = now, Expires = now.AddSeconds(lifetime),
        SigningCredentials = new SigningCredentials(key, SecurityAlgorithms.HmacSha256)
    });
}

// Login of a valid, unexpired access token issued here, else null
string? JwtLogin(string? token)
{
    try
    {
        var p = jwt.ValidateToken(token, new TokenValidationParameters
        {
            ValidateIssuer = false, ValidateAudience = false, ClockSkew = TimeSpan.Zero, IssuerSigningKey = key
        }, out _);
        return p.FindFirst("sub")?.Value;
    }
    catch (Exception) { return null; }
}

// The Rdp mode's system token is trusted as the login it names: this stand-in has no real
// system secret to check it against
User? TokenUser(string? token)
{
    var prefix = WebSocketConstants.InternalSystemTokenWithLoginPrefix;
    if (string.IsNullOrEmpty(token)) return null;
    return st.User(token.StartsWith(prefix) ? token[prefix.Length..] : JwtLogin(token));
}

// Bearer (client mode JWT or Rdp system token) or Basic login:password (cloud/enterprise mode)
User? Caller(HttpContext c, bool bearerOnly = false)
{
    var h = c.Request.Headers.Authorization.ToString();
    if (h.StartsWith("Bearer ", IC)) return TokenUser(h[7..].Trim());
    if (bearerOnly || !h.StartsWith("Basic ", IC)) return null;
    try
    {
        var s = Encoding.UTF8.GetString(Convert.FromBase64String(h[6..].Trim()));
        var i = s.IndexOf(':');
        var u = i < 0 ? null : st.User(s[..i]);
        return u != null && u.Password == s[(i + 1)..] ? u : null;
    }
    catch (FormatException) { return null; }
}

// A fresh access token plus a one-time refresh token
(string JsonWebToken, string RefreshToken) Pair(string login)
{
    var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
    lock (st) st.Refresh[refresh] = login;
    return (Issue(login), refresh);
}

// ---- replies ----

IResult Xml(object o, int status = 200) => Results.Text(Store.ToXml(o), "application/xml", Encoding.UTF8, status);
IResult Err(int code, string text) => Xml(new ErrorStucturedDTO { Code = code, Description = text }, code);
IResult Json(object o, int status = 200) => Results.Text(JsonConvert.SerializeObject(o), "application/json", Encoding.UTF8, status);
IResult Html(string title, string body) =>
    Results.Content($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{title}</title></head><body><h1>{title}</h1>{body}</body></html>", "text/html", Encoding.UTF8);
string Enc(string? s) => System.Net.WebUtility.HtmlEncode(s ?? "");

async Task<T?> Body<T>(HttpRequest r)
{
    using var sr = new StreamReader(r.Body);
    try { return JsonConvert.DeserializeObject<T>(await sr.ReadToEndAsync()); }
    catch (JsonException) { return default; }
}

// ---- socket pushes ----

string Cmd(WebSocketCommand cmd) => JsonConvert.SerializeObject(cmd, typeof(WebSocketCommand), wsJson);

// Sends the text to every open socket of the given logins
async Task Send(IEnumerable<(string Login, string Text)> outbox)
{
    foreach (var (login, text) in outbox)
    {
        Conn[] to;
        lock (st) to = st.Sockets.Where(s => s.Login.Equals(login, IC)).ToArray();
        foreach (var s in to)
        {
            await s.Gate.WaitAsync();
            try { await s.Ws.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default); }
            catch (Exception) { } // the peer is gone; its loop drops it
            finally { s.Gate.Release(); }
        }
    }
}

// To each user who may open the database (call under the lock)
List<(string, string)> ToAll(Db d, WebSocketCommand cmd)
{
    var text = Cmd(cmd);
    return st.Users.Where(u => st.CanOpen(u, d)).Select(u => (u.Login, text)).ToList();
}

// ---- auth server ----

app.MapPost("api/Identity/Authenticate", async (HttpContext c) =>
{
    var r = await Body<Creds>(c.Request);
    var u = st.User(r?.Username);
    if (u == null || u.Password != r!.Password) return Err(400, "Неверный логин или пароль");
    var p = Pair(u.Login);
    return Json(new { p.JsonWebToken, p.RefreshToken });
});

// Anonymous: the caller's access token has usually expired. Each refresh token works once.
app.MapPost("api/Identity/RefreshAccessToken", async (HttpContext c) =>
{
    var r = await Body<Creds>(c.Request);
    string? login = null;
    lock (st) if (r?.RefreshToken != null) st.Refresh.Remove(r.RefreshToken, out login);
    if (login == null) return Json(new { JsonWebToken = (string?)null, RefreshToken = (string?)null, IsSuccess = false });
    var p = Pair(login);
    return Json(new { p.JsonWebToken, p.RefreshToken, IsSuccess = true });
});

app.MapPost("api/Identity/CheckCurrentTokenValidity", async Task<IResult> (HttpContext c) =>
    Results.Text(JwtLogin((await Body<Creds>(c.Request))?.JsonWebToken) != null ? "true" : "false"));

app.MapGet("api/Identity/TestConnection", (HttpContext c) =>
    Caller(c, bearerOnly: true) != null ? Results.Text("OK") : Results.StatusCode(401));

// ---- core API: every api_v2 route needs a caller ----

var api = app.MapGroup("api_v2").AddEndpointFilter(async (f, next) =>
{
    var u = Caller(f.HttpContext);
    if (u == null) return Results.StatusCode(401);
    f.HttpContext.Items["me"] = u;
    return await next(f);
});
User Me(HttpContext c) => (User)c.Items["me"]!;
string Q(HttpContext c, string name) => c.Request.Query[name].ToString(); // keys are case-insensitive

// A user may read only their own data
api.MapGet("AccountUserImpersonateData/GetByAccountUserLogin", (HttpContext c) =>
{
    var u = st.User(Q(c, "login"));
    if (u == null) return Err(404, $"Пользователь {Q(c, "login")} не найден");
    if (u != Me(c)) return Err(403, "Нет доступа к данным другого пользователя");
    lock (st)
    {
        var acc = st.Account(u.AccountId)!;
        return Xml(new AccountUserImpersonateDataDto
        {
            AccountUserProperties = new AccountUserCommonDataDto
            {
                Id = u.Id, AccountId = u.AccountId, Login = u.Login, FirstName = u.FirstName, LastName = u.LastName, Email = u.Email
            },
            AccountProperties = new AccountCommonDataDto { AccountCaption = acc.Caption, IndexNumber = acc.IndexNumber, Currency = "RUB" },
            AccountDatabasesBalance = new AccountBalanceDto { AccountBalance = acc.Balance },
            SegmentData = st.Segment,
            AccountUserRolesList = new AccountUserRolesListDto { Items = u.Roles },
            AccountDatabaseList = new AccountDatabaseListDTO(st.Dbs.Where(d => st.CanOpen(u, d)).Select(d => d.P).ToList())
        });
    }
});

api.MapGet("AccountDatabases/GetLaunchDatabaseInstructions", (HttpContext c) =>
{
    Guid.TryParse(Q(c, "accountDatabaseId"), out var dbId);
    Guid.TryParse(Q(c, "accountUserId"), out var userId);
    var u = st.Users.FirstOrDefault(x => x.Id == userId);
    lock (st)
    {
        var d = st.Db(dbId);
        var why = d == null ? $"Информационная база {dbId} не найдена"
            : u == null ? $"Пользователь {userId} не найден"
            : u != Me(c) ? "Нельзя запросить запуск от имени другого пользователя"
            : !st.CanOpen(u, d) ? $"Нет доступа к информационной базе «{d.P.Caption}»"
            : d.P.State != "Ready" ? $"Информационная база «{d.P.Caption}» не готова к запуску, состояние: {d.P.State}"
            : null;
        return Xml(why != null
            ? new AccountDatabaseLaunchInstructionsDto { ValidationErrorMessage = why }
            : new AccountDatabaseLaunchInstructionsDto
            {
                LaunchAllowed = true, Path1CClient = st.Platform.Path1CClient,
                Path1CClientX64 = st.Platform.Path1CClientX64, PlatformVersion = st.Platform.PlatformVersion
            });
    }
});

api.MapPost("AccountDatabases/FixationLastActivity", async (HttpContext c) =>
{
    var r = await Body<PostRequestSetActivityDateDTO>(c.Request);
    if (r == null) return Err(400, "Пустой или неверный запрос");
    lock (st)
    {
        var d = st.Db(r.AccountDatabaseID);
        if (d == null) return Err(404, $"Информационная база {r.AccountDatabaseID} не найдена");
        if (!st.CanOpen(Me(c), d)) return Err(403, $"Нет доступа к информационной базе «{d.P.Caption}»");
        d.P.LastActivityDate = DateTime.Now;
        st.Activities.Add(new { r.AccountDatabaseID, Caller = Me(c).Login, Time = d.P.LastActivityDate, r.LinkLaunchActionInfo });
    }
    return Xml(new BoolDTO(true));
});

// Settings dialog: checks the value, applies it to a database the caller may open, pushes the update
async Task<IResult> Change<T>(HttpContext c, Func<T, Guid> id, Func<T, string?> invalid, Action<T, AccountDatabasePropertiesDTO> apply)
{
    var r = await Body<T>(c.Request);
    if (r == null) return Err(400, "Пустой или неверный запрос");
    if (invalid(r) is { } why) return Err(400, why);
    List<(string, string)> outbox;
    lock (st)
    {
        var d = st.Db(id(r));
        if (d == null) return Err(404, $"Информационная база {id(r)} не найдена");
        if (!st.CanOpen(Me(c), d)) return Err(403, $"Нет доступа к информационной базе «{d.P.Caption}»");
        apply(r, d.P);
        outbox = ToAll(d, new UpdateDatabaseCommand { AccountDatabase = d.P });
    }
    await Send(outbox);
    return Xml(new BoolDTO(true));
}

api.MapPost("AccountDatabases/ChangeLaunchType", Task<IResult> (HttpContext c) => Change<PostRequestLaunchTypeDTO>(c, r => r.AccountDatabaseID,
    r => r.IsValid ? null : $"Недопустимый тип запуска {r.LaunchType}", (r, p) => p.LaunchType = r.LaunchType));
// IsValid of PostRequestAppNameDTO is always false, so the value is checked here
api.MapPost("AccountDatabases/ChangeApplicationName", Task<IResult> (HttpContext c) => Change<PostRequestAppNameDTO>(c, r => r.AccountDatabaseID,
    r => r.ApplicationName is "8.2" or "8.3" ? null : $"Недопустимая версия платформы {r.ApplicationName}", (r, p) => p.ApplicationName = r.ApplicationName));
api.MapPost("AccountDatabases/ChangeDistributiveType", Task<IResult> (HttpContext c) => Change<PostRequestSetDistributiveTypeDTO>(c, r => r.AccountDatabaseID,
    r => Store.DistName(r.DistributiveType) != null ? null : $"Недопустимый тип дистрибутива {r.DistributiveType}",
    (r, p) => p.DistributionType = Store.DistName(r.DistributiveType)));
api.MapPost("AccountDatabases/ChangeLaunchParameters", Task<IResult> (HttpContext c) => Change<AccountDatabaseLaunchParametersDTO>(c, r => r.AccountDatabaseID,
    r => null, (r, p) => p.LaunchParameters = r.LaunchParameter));

// RDP sessions: only those of the caller's own account
api.MapGet("CloudTerminalServers/FindUserRdpSessionsByAccountID", (HttpContext c) =>
{
    if (!Guid.TryParse(Q(c, "AccountID"), out var acc)) return Err(400, "Не указан AccountID");
    if (acc != Me(c).AccountId) return Err(403, "Нет доступа к сессиям другого аккаунта");
    lock (st)
    {
        var t = new TerminalServerUserRdpSessionsTableDTO();
        t.TerminalServerUserRdpSessionsTable.Rows = st.RdpSessions.Where(s => s.AccountId == acc).Select(s => s.Dto()).ToList();
        return Xml(t);
    }
});

api.MapPost("CloudTerminalServers/CloseUserRdpSession", async (HttpContext c) =>
{
    var r = await Body<CloudTerminalServerPostRequestCloseDTO>(c.Request);
    if (r is not { IsValid: true }) return Err(400, "Неверные параметры сессии");
    lock (st)
        if (st.RdpSessions.RemoveAll(s => s.AccountId == Me(c).AccountId && s.TerminalServerID == r.TerminalServerID
                && s.UserRdpSessionID == r.UserRdpSessionID) == 0)
            return Err(404, $"Сессия {r.UserRdpSessionID} не найдена");
    return Xml(new BoolDTO(true));
});

api.MapGet("CloudTerminalServers/DropUserRdpSessions", (HttpContext c) =>
{
    lock (st) st.RdpSessions.RemoveAll(s => s.AccountId == Me(c).AccountId && s.UserName.Equals(Me(c).Login, IC));
    return Xml(new BoolDTO(true));
});

// "External IP" service: anonymous, like the public ones the client can be pointed at
app.MapGet("ip", (HttpContext c) =>
{
    var ip = c.Connection.RemoteIpAddress;
    return Results.Text((ip is { IsIPv4MappedToIPv6: true } ? ip.MapToIPv4() : ip)?.ToString() ?? "");
});

// ---- updates (anonymous) ----

app.MapGet("pelrovex-configuration/limits", (HttpContext c) =>
{
    var u = st.Update;
    var root = $"{c.Request.Scheme}://{c.Request.Host}/download/";
    return Json(new
    {
        Success = true,
        Data = new
        {
            u.Id, u.Version, u.AllowDownload,
            BitDepths = u.Files.Select(f => new { f.LinkAppType, f.BitDepth, DownloadLink = root + Uri.EscapeDataString(Path.GetFileName(f.File)) })
        }
    });
});

app.MapPost("pelrovex-configuration/counter/increase", async (HttpContext c) =>
{
    var v = (await Body<Creds>(c.Request))?.Version;
    if (string.IsNullOrWhiteSpace(v)) return Json(new { Success = false, Message = "Не указана версия" }, 400);
    lock (st) st.Downloads[v] = st.Downloads.GetValueOrDefault(v) + 1;
    return Json(new { Success = true });
});

// HEAD gives the size; ranged GETs get 206 with the slice
app.MapMethods("download/{name}", ["GET", "HEAD"], (string name) =>
    st.Update.Files.FirstOrDefault(f => Path.GetFileName(f.File).Equals(name, IC)) is { } f && File.Exists(f.File)
        ? Results.File(f.File, "application/octet-stream", enableRangeProcessing: true)
        : Results.NotFound());

// ---- web pages (anonymous) ----

app.MapGet("signup", () => Html("Регистрация", "<p>Создание учётной записи в облаке.</p>"));
app.MapGet("resetpassword", () => Html("Восстановление пароля", "<p>Ссылка для сброса пароля будет отправлена на e-mail.</p>"));
app.MapGet("thinclient", () => Html("Тонкий клиент 1С", "<p>Дистрибутив тонкого клиента 1С:Предприятия здесь не хранится: это страница-заглушка облака.</p>"));
app.MapGet("billing", () =>
{
    lock (st) return Html("Баланс", "<ul>" + string.Concat(st.Accounts.Select(a => $"<li>{Enc(a.Caption)}: {a.Balance} руб.</li>")) + "</ul>");
});
app.MapGet("databases", () =>
{
    lock (st) return Html("Информационные базы", "<ul>" + string.Concat(st.Dbs.Select(d =>
        $"<li>{Enc(d.P.Caption)} ({Enc(d.P.AccountCaption)}): {Enc(d.P.State)}</li>")) + "</ul>");
});

// ---- admin (anonymous, for tests and by hand) ----

app.MapGet("admin/databases/{id:guid}", (Guid id) =>
{
    lock (st) return st.Db(id) is { } d ? Results.Text(d.ToJson(), "application/json", Encoding.UTF8) : Results.NotFound();
});

// Body: the database fields as in data.json, optionally with "SharedWith": [user ids]
app.MapPost("admin/databases", async (HttpContext c) =>
{
    var o = await Body<JObject>(c.Request);
    if (o == null) return Results.BadRequest();
    var d = Db.From(o);
    if (d.P.ID == Guid.Empty) d.P.ID = Guid.NewGuid();
    List<(string, string)> outbox;
    string json;
    lock (st)
    {
        if (st.Account(d.P.AccountID) is not { } acc) return Results.BadRequest($"unknown account {d.P.AccountID}");
        if (st.Db(d.P.ID) != null) return Results.Conflict($"database {d.P.ID} exists");
        d.P.AccountCaption = acc.Caption;
        if (d.P.CreationDate == default) d.P.CreationDate = DateTime.Now;
        st.Dbs.Add(d);
        var create = Cmd(new CreateDatabaseCommand { AccountDatabase = d.P });
        var grant = Cmd(new GrandAccessDatabaseCommand { AccountDatabase = d.P });
        outbox = st.Users.Where(u => st.CanOpen(u, d)).Select(u => (u.Login, u.AccountId == acc.Id ? create : grant)).ToList();
        json = d.ToJson();
    }
    await Send(outbox);
    return Results.Text(json, "application/json", Encoding.UTF8, 201);
});

// Body: the fields to change (ID and AccountID stay as they are)
app.MapPut("admin/databases/{id:guid}", async (Guid id, HttpContext c) =>
{
    var o = await Body<JObject>(c.Request);
    if (o == null) return Results.BadRequest();
    List<(string, string)> outbox;
    string json;
    lock (st)
    {
        if (st.Db(id) is not { } d) return Results.NotFound();
        var acc = d.P.AccountID;
        JsonConvert.PopulateObject(o.ToString(), d.P);
        (d.P.ID, d.P.AccountID) = (id, acc);
        outbox = ToAll(d, new UpdateDatabaseCommand { AccountDatabase = d.P });
        json = d.ToJson();
    }
    await Send(outbox);
    return Results.Text(json, "application/json", Encoding.UTF8);
});

app.MapDelete("admin/databases/{id:guid}", async (Guid id) =>
{
    List<(string, string)> outbox;
    lock (st)
    {
        if (st.Db(id) is not { } d) return Results.NotFound();
        outbox = ToAll(d, new DeleteDatabaseCommand { AccountDatabaseId = id });
        st.Dbs.Remove(d);
    }
    await Send(outbox);
    return Results.NoContent();
});

// Grant or revoke sharing; the user is told only when their access really changes
async Task<IResult> Share(Guid id, Guid userId, bool grant)
{
    var outbox = new List<(string, string)>();
    string json;
    lock (st)
    {
        if (st.Db(id) is not { } d || st.Users.FirstOrDefault(u => u.Id == userId) is not { } u) return Results.NotFound();
        var before = st.CanOpen(u, d);
        if (grant) d.SharedWith.Add(userId); else d.SharedWith.Remove(userId);
        if (before != st.CanOpen(u, d))
            outbox.Add((u.Login, Cmd(grant ? new GrandAccessDatabaseCommand { AccountDatabase = d.P } : new DeleteAccessDatabaseCommand { AccountDatabaseId = id })));
        json = d.ToJson();
    }
    await Send(outbox);
    return Results.Text(json, "application/json", Encoding.UTF8);
}
app.MapPost("admin/databases/{id:guid}/grant/{userId:guid}", (Guid id, Guid userId) => Share(id, userId, true));
app.MapPost("admin/databases/{id:guid}/revoke/{userId:guid}", (Guid id, Guid userId) => Share(id, userId, false));

app.MapGet("admin/activities", () => { lock (st) return Json(st.Activities.ToList()); });
app.MapGet("admin/downloads", () => { lock (st) return Json(new Dictionary<string, int>(st.Downloads)); });

// ---- socket: cookie "Token" = access JWT or Rdp system token ----

app.Map("/ws", async (HttpContext c) =>
{
    if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
    if (TokenUser(c.Request.Cookies["Token"]) is not { } u) { c.Response.StatusCode = 401; return; }
    using var ws = await c.WebSockets.AcceptWebSocketAsync();
    var conn = new Conn(u.Login, ws);
    lock (st) st.Sockets.Add(conn);
    try
    {
        // Nothing is expected from the client; read until it closes
        var buf = new byte[4096];
        while (ws.State == WebSocketState.Open)
            if ((await ws.ReceiveAsync(buf, c.RequestAborted)).MessageType == WebSocketMessageType.Close)
                await ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, default);
    }
    catch (Exception) { } // dropped or aborted
    finally { lock (st) st.Sockets.Remove(conn); }
});

app.Run();

// ---- state ----

#pragma warning disable CS0649 // fields filled from JSON

// Request bodies of the auth server and the download counter
class Creds
{
    public string? Username, Password, JsonWebToken, RefreshToken, Version;
}

class Account
{
    public Guid Id;
    public string Caption;
    public decimal Balance;
    public int IndexNumber;
}

class User
{
    public Guid Id, AccountId;
    public string Login, Password, FirstName, LastName, Email;
    public List<AccountUserGroup> Roles = new();
}

// A stored database: its properties as sent to the client, plus the users it is shared to
class Db
{
    public AccountDatabasePropertiesDTO P;
    public HashSet<Guid> SharedWith = new();

    public static Db From(JObject o) => new()
    {
        P = o.ToObject<AccountDatabasePropertiesDTO>()!,
        SharedWith = o["SharedWith"]?.ToObject<HashSet<Guid>>() ?? new()
    };

    public string ToJson()
    {
        var o = JObject.FromObject(P);
        o["SharedWith"] = JArray.FromObject(SharedWith);
        return o.ToString();
    }
}

class RdpSession
{
    public Guid AccountId, TerminalServerID;
    public int UserRdpSessionID, Downtime; // idle seconds
    public string SessionName, UserName, SessionStatus;
    public DateTime EntryTime;

    public UserRdpSessionsDTO Dto() => new()
    {
        UserRdpSessionID = UserRdpSessionID, SessionName = SessionName, UserName = UserName, SessionStatus = SessionStatus,
        Downtime = Downtime, EntryTime = EntryTime, TerminalServerID = TerminalServerID
    };
}

class Platform
{
    public string Path1CClient, Path1CClientX64, PlatformVersion;
}

// One installer entry; LinkAppType (CloudApp=1, ClientApp=2, CmdApp=3) and BitDepth (X86=1, X64=2) as ints
class UpdateFile
{
    public int LinkAppType, BitDepth;
    public string File;
}

class UpdateInfo
{
    public Guid Id;
    public string Version;
    public bool AllowDownload;
    public List<UpdateFile> Files = new();
}

record Conn(string Login, WebSocket Ws)
{
    public SemaphoreSlim Gate { get; } = new(1, 1); // one send at a time
}

// Everything the stub knows; lock on it. Users and accounts never change after loading.
class Store
{
    public List<Account> Accounts = new();
    public List<User> Users = new();
    public List<Db> Dbs = new();
    public CloudServicesSegmentDTO Segment = new();
    public Platform Platform = new();
    public List<RdpSession> RdpSessions = new();
    public UpdateInfo Update = new();
    public Dictionary<string, string> Refresh = new(); // unused refresh token -> login
    public List<object> Activities = new();
    public Dictionary<string, int> Downloads = new();
    public List<Conn> Sockets = new();

    // Access rule: a user may open a database of their own account, or one shared to them by id
    public bool CanOpen(User u, Db d) => d.P.AccountID == u.AccountId || d.SharedWith.Contains(u.Id);

    public User? User(string? login) => Users.FirstOrDefault(u => u.Login.Equals(login, StringComparison.OrdinalIgnoreCase));
    public Account? Account(Guid id) => Accounts.FirstOrDefault(a => a.Id == id);
    public Db? Db(Guid id) => Dbs.FirstOrDefault(d => d.P.ID == id);

    // Canonical DistributionType name, or null when the text names none
    public static string? DistName(string? s) => Enum.GetNames<DistributionType>().FirstOrDefault(n => n.Equals(s, StringComparison.OrdinalIgnoreCase));

    // The data file beside the project (its relative paths point into the source tree), else the copy in the output
    public static string DefaultDataPath()
    {
        var dir = typeof(Store).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().FirstOrDefault(a => a.Key == "StubDir")?.Value;
        var src = dir == null ? null : Path.Combine(dir, "data.json");
        return File.Exists(src) ? src : Path.Combine(AppContext.BaseDirectory, "data.json");
    }

    // Relative paths in the data file are resolved against the file's folder
    public static Store Load(string path)
    {
        var o = JObject.Parse(File.ReadAllText(path));
        var dir = Path.GetDirectoryName(path)!;
        var s = o.ToObject<Store>()!;
        s.Dbs = o["Databases"]?.Select(x => global::Db.From((JObject)x)).ToList() ?? new();
        foreach (var d in s.Dbs) d.P.AccountCaption = s.Account(d.P.AccountID)?.Caption;
        string? Abs(string? p) => string.IsNullOrEmpty(p) ? p : Path.GetFullPath(p, dir);
        s.Platform.Path1CClient = Abs(s.Platform.Path1CClient);
        s.Platform.Path1CClientX64 = Abs(s.Platform.Path1CClientX64);
        foreach (var f in s.Update.Files) f.File = Abs(f.File)!;
        return s;
    }

    public static string ToXml(object o)
    {
        var w = new Utf8Writer();
        new XmlSerializer(o.GetType()).Serialize(w, o);
        return w.ToString();
    }

    class Utf8Writer : StringWriter
    {
        public override Encoding Encoding => Encoding.UTF8;
    }
}
