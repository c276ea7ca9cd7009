// Stand-in for the app's server, which cannot be had here: every route the API client (API/)
// calls, with the form fields and headers it sends and answers in the shape of API.Responses.
// State lives in memory, seeded from the file given as --accounts, else from accounts.json beside
// it (every account on the Free plan with empty wallets); one line per request goes to stdout.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.ClearProviders();
var app = builder.Build();
var seed = JsonDocument.Parse(File.ReadAllText(builder.Configuration["accounts"] ?? Path.Combine(AppContext.BaseDirectory, "accounts.json"))).RootElement;
var currentVersion = Version.Parse(seed.GetProperty("CurrentVersion").GetString()!);
var accounts = seed.GetProperty("Accounts").Deserialize<List<Account>>()!;
var companies = accounts.Where(a => a.Company != null).GroupBy(a => a.Company!)
    .ToDictionary(g => g.Key, g => new Wallet { Balance = g.Where(a => a.IsAdmin).Sum(a => a.CompanyBalance) });
var companyKeys = new ConcurrentDictionary<string, KeyPair>();
var installTokens = new ConcurrentDictionary<string, Account>();
var userTokens = new ConcurrentDictionary<string, Account>();
var pending = new ConcurrentDictionary<string, (Wallet Wallet, int Amount)>();
var backups = new ConcurrentDictionary<string, string>();

Account? ByEmail(string email) => accounts.FirstOrDefault(a => a.Email.Equals(email.Trim(), StringComparison.OrdinalIgnoreCase));
List<string> Split(string? list) => (list ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList();
object User(Account a) => new { a.Id, CompanyId = a.Company, a.IsAdmin, a.First, a.Last };
object? Company(Account a) => a.Company == null ? null : new { Name = a.Company, SubscriptionType = a.Plan, SubscriptionExpire = "2099-12-31", IsRecording = a.Recording };
object Keys(Account a) => new { Personal = a.Keys, Company = a.IsAdmin && a.Company != null ? companyKeys.GetValueOrDefault(a.Company) : null };
object Fail(string error, bool reAuth = false) => new { Success = false, Error = error, ReAuth = reAuth };

// Routes that send the user token: a missing or unknown one asks the client to sign in again.
void Route(string path, Func<IFormCollection, Account, (object Answer, string Line)> handle) =>
    app.MapPost(path, async (HttpRequest request) =>
    {
        var form = await request.ReadFormAsync();
        if (!userTokens.TryGetValue(form["token"].ToString(), out var account))
            return Answer(path, Fail("Sesja wygasła", true), "no session");
        lock (accounts)
        {
            var (answer, line) = handle(form, account);
            return Answer(path, answer, account.Email + " " + line);
        }
    });

IResult Answer(string path, object answer, string line)
{
    Console.WriteLine($"{path} {line}");
    return Results.Json(answer);
}

app.MapPost("/api/auth", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    var account = ByEmail(form["email"].ToString());
    if (account == null || account.LoginHash != form["password"].ToString())
        return Answer("/api/auth", Fail("Niepoprawny e-mail lub hasło"), form["email"] + " refused");
    var installToken = Guid.NewGuid().ToString("N");
    var userToken = Guid.NewGuid().ToString("N");
    installTokens[installToken] = account;
    userTokens[userToken] = account;
    return Answer("/api/auth", new { Success = true, User = User(account), Company = Company(account), InstallAuthToken = installToken, UserAuthToken = userToken, Keys = Keys(account) },
        account.Email + " signed in from " + form["computer"]);
});

app.MapPost("/api/upload", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    if (!installTokens.TryGetValue(form["token"].ToString(), out var account))
        return Answer("/api/upload", Fail("Sesja wygasła", true), "no session");
    if (!string.IsNullOrEmpty(form["keys[personal][public]"]))
        account.Keys = new KeyPair(form["keys[personal][public]"]!, form["keys[personal][private]"]!);
    if (!string.IsNullOrEmpty(form["keys[company][public]"]) && account.IsAdmin && account.Company != null)
        companyKeys[account.Company] = new KeyPair(form["keys[company][public]"]!, form["keys[company][private]"]!);
    return Answer("/api/upload", new { Success = true, Keys = Keys(account) }, account.Email + " keys stored");
});

Route("/api/download-keys", (form, account) =>
{
    var mode = int.Parse(form["downloadMode"]!); // 0 RESTRICT, 1 NO_RESTRICT, 2 CompanyKeys
    var keys = mode == 2
        // The company key is listed under its holders, the company's admins, each with their own id.
        ? accounts.Where(a => a.IsAdmin && a.Company != null && a.Company == account.Company && companyKeys.ContainsKey(a.Company))
            .Select(a => new KeyInstance(a.Email, a.Id, null, companyKeys[a.Company!].Public, 0)).ToList()
        : Split(form["emails"]).Select(email =>
        {
            var owner = ByEmail(email);
            var problem = !Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$") ? 1
                : owner == null ? 2
                : mode == 0 && owner.Plan == 0 && account.Plan == 0 ? 4
                : owner.Keys == null ? 3 : 0;
            return problem != 0 ? new KeyInstance(email, owner?.Id, null, null, problem)
                : new KeyInstance(email, owner!.Id, owner.Keys!.Public, owner.Company == null ? null : companyKeys.GetValueOrDefault(owner.Company)?.Public, 0);
        }).ToList();
    return (new { Success = true, Keys = keys, User = User(account), Company = Company(account), Tracking = account.Recording },
        $"mode {mode}: " + string.Join(", ", keys.Select(k => $"{k.Email}={k.Action}")));
});

Route("/api/wallet-status", (form, account) =>
{
    var company = account.IsAdmin && account.Company != null ? companies[account.Company] : null;
    return (new
    {
        Success = true,
        PersonalBalance = account.Wallet.Balance, PersonalBlocked = account.Wallet.Blocked, PersonalMsgCost = account.MsgCost, PersonalMsgReward = account.MsgReward,
        CompanyAccess = company != null, CompanyBalance = company?.Balance ?? 0, CompanyBlocked = company?.Blocked ?? 0, CompanyMsgCost = account.MsgCost, CompanyMsgReward = account.MsgReward
    }, $"personal {account.Wallet.Balance}/{account.Wallet.Blocked}");
});

Route("/api/send-init", (form, account) =>
{
    var useCompany = bool.Parse(form["isCompanyAccount"]!);
    var wallet = !useCompany ? account.Wallet : account.IsAdmin && account.Company != null ? companies[account.Company] : null;
    if (wallet == null)
        return (Fail("Brak dostępu do portfela firmowego"), "no company wallet");
    var amount = Split(form["recipients"]).Count * (account.MsgCost - account.MsgReward + int.Parse(form["openingPrice"]!));
    if (wallet.Balance - wallet.Blocked < amount)
        return (Fail("Brak wystarczających środków w portfelu"), $"refused {amount}");
    wallet.Blocked += amount;
    var token = Guid.NewGuid().ToString("N");
    pending[token] = (wallet, amount);
    return (new { Success = true, ConfirmationToken = token }, $"blocked {amount} for {form["fileId"]} ({form["expireAfter"]} days)");
});

Route("/api/send-confirm", (form, account) =>
{
    if (!pending.TryRemove(form["confirmationToken"].ToString(), out var send))
        return (Fail("Nieznana wysyłka"), "unknown dispatch");
    send.Wallet.Blocked -= send.Amount;
    send.Wallet.Balance -= send.Amount;
    return (new { Success = true }, $"charged {send.Amount}");
});

Route("/api/send-message", (form, account) =>
{
    var recipients = Split(form["recipients"]);
    var unknown = recipients.Where(r => ByEmail(r) == null).ToList();
    if (unknown.Count > 0 || form.Files["fileContent"] == null)
        return (Fail("Nie można wysłać wiadomości do: " + string.Join(", ", unknown)), "refused");
    return (new { Success = true }, $"sent {form["fileId"]} {form["fileName"]} ({form.Files["fileContent"]!.Length} B) to {string.Join(", ", recipients)}");
});

Route("/api/invite", (form, account) => (new { Success = true }, "invited " + string.Join(", ", Split(form["emails"]))));
Route("/api/remind", (form, account) => (new { Success = true }, $"reminded {form["email"]} type {form["type"]}"));
Route("/api/add-record", (form, account) => (new { Success = true }, "record " + form["record"]));
Route("/api/decrypt-confirm", (form, account) => (new { Success = true }, $"confirmed {form["fileId"]} at {form["createdAt"]}"));
Route("/api/log-report", (form, account) => (new { Success = true }, $"log {form["fileName"]} ({form["logContent"].ToString().Length} chars)"));
Route("/api/update", (form, account) =>
{
    var needUpdate = Version.Parse(form["version"]!) < currentVersion;
    return (new { Success = true, NeedUpdate = needUpdate, CurrentVersion = currentVersion.ToString(), User = User(account), Company = Company(account) },
        $"version {form["version"]}, update {needUpdate}");
});

app.MapPost("/api/crash-report", async (HttpRequest request) =>
    Answer("/api/crash-report", new { Success = true }, $"crash ({(await request.ReadFormAsync())["crashData"].ToString().Length} chars)"));

app.MapPost("/api/config-backup", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    backups[form["email"].ToString()] = form["backup"].ToString();
    return Answer("/api/config-backup", new { Success = true }, form["email"] + " backup stored");
});

app.MapGet("/api/config-backup", (HttpRequest request) =>
{
    var email = request.Headers["X-DALTARIA-EMAIL"].ToString();
    return Answer("/api/config-backup", new { Success = true, NeedBackup = !backups.ContainsKey(email) }, email + " backup asked");
});

app.Run();

class Account
{
    public string Id { get; } = Guid.NewGuid().ToString();
    public string Email { get; set; } = "";
    public string Password { get; set; } = "";
    public string First { get; set; } = "";
    public string Last { get; set; } = "";
    public string? Company { get; set; }
    public bool IsAdmin { get; set; }
    public int Plan { get; set; } // Shared.Enums.Subscription: 0 Free, 1 Trial, 2 Pro
    public bool Recording { get; set; }
    public int PersonalBalance { init => Wallet.Balance = value; }
    public int CompanyBalance { get; set; }
    public int MsgCost { get; set; }
    public int MsgReward { get; set; }
    public Wallet Wallet { get; } = new();
    public KeyPair? Keys { get; set; }

    // PasswordService.HashForLogin: PBKDF2-HMAC-SHA512 of the password, salted with the lower-case email.
    public string LoginHash => Convert.ToHexStringLower(Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(Password), Encoding.UTF8.GetBytes(Email.ToLower()), 10, HashAlgorithmName.SHA512, 64));
}

class Wallet
{
    public int Balance { get; set; }
    public int Blocked { get; set; }
}

record KeyPair(string Public, string Private);
record KeyInstance(string Email, string? UserId, string? PersonalPubKey, string? CompanyPubKey, int Action);
