// Stand-in for the app's backend: the API under index.php/index/... (server time, WeChat users and their
// orders, VIP plans and memberships, pre-pay and paid orders, redeem codes, points, gift exchange) and the
// storage that serves the encrypted config.json and the content files under res/. Seed data is read from
// data/ beside the binary; what changes is kept in memory while it runs. Any host name is answered.
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.FileProviders;

public class BackendServer
{
    const long Month = 2592000; // ConfigKeys.ONE_MONTH_SECONDS
    const string Vip = "vip"; // UserVO.vipInfo(): the o_product of a membership
    static readonly JsonSerializerOptions Options = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    class Account
    {
        public JsonNode Profile;
        public int Points;
        public long VipBegin, VipEnd;
        public HashSet<string> Cpids = new();
        public JsonObject VipOrder = new();
        public JsonArray Orders = new(), Exchanges = new();
    }

    readonly JsonObject seed;
    readonly JsonNode catalogue;
    readonly Dictionary<string, Account> accounts = new();
    readonly Dictionary<string, JsonObject> pending = new();
    readonly HashSet<string> usedCodes = new();

    public static void Main()
    {
        string url = Environment.GetEnvironmentVariable("SERVER_URL") ?? "http://127.0.0.1:5080";
        var app = Start(url);
        Console.WriteLine("Backend stand-in listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }

    // Starts the server on url (port 0 picks a free port: read app.Urls) and returns once it listens.
    public static WebApplication Start(string url)
    {
        string dir = Path.Combine(AppContext.BaseDirectory, "data");
        var builder = WebApplication.CreateBuilder(new[] { "--hostBuilder:reloadConfigOnChange=false" });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls(url);
        var app = builder.Build();
        var server = new BackendServer(dir, Now());
        // The catalogue encrypted as SOLTEBEX_Decrypt.decrypt reads it: AES-CBC, PKCS7, its key and IV, base64.
        using var aes = Aes.Create();
        aes.Key = Encoding.UTF8.GetBytes("REPLACE_WITH_KEY");
        string config = Convert.ToBase64String(aes.EncryptCbc(Encoding.UTF8.GetBytes(server.catalogue.ToJsonString(Options)),
            Encoding.UTF8.GetBytes("0123456789ABCDEF")));
        app.UseStaticFiles(new StaticFileOptions { FileProvider = new PhysicalFileProvider(Path.Combine(dir, "res")), RequestPath = "/res" });
        app.MapGet("/config.json", () => config);
        app.Map("/index.php/index/{c}/{a}", async (HttpContext ctx, string c, string a) =>
        {
            string text = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
            JsonObject body;
            try { body = (text.Trim().Length > 0 ? JsonNode.Parse(text) : null) as JsonObject ?? new JsonObject(); }
            catch (JsonException) { return Results.BadRequest(); }
            JsonNode answer;
            lock (server) answer = server.Answer((c + "/" + a).ToLowerInvariant(), body, Now());
            return answer == null ? Results.NotFound() : Results.Text(answer.ToJsonString(Options), "application/json; charset=utf-8");
        });
        app.Start();
        return app;
    }

    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    BackendServer(string dir, long now)
    {
        seed = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "seed.json"))).AsObject();
        catalogue = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "catalogue.json")));
        foreach (var u in seed["users"].AsArray())
        {
            var acc = new Account { Profile = u["profile"], Points = (int)u["jifen"] };
            Grant(acc, (int)u["vipmonths"], now);
            accounts[(string)u["profile"]["openid"]] = acc;
        }
    }

    JsonNode Answer(string path, JsonObject b, long now)
    {
        string openid = S(b, path == "orderkc/orderkc_save" ? "o_userid" : "openid");
        var acc = accounts.GetValueOrDefault(openid);
        var unknown = Code(1, "用户不存在");
        switch (path)
        {
            case "wxuser/cxservertime":
                return new JsonObject { ["servertime"] = now.ToString() };
            case "wxuser/cxuser":
                if (S(b, "token") != "") return acc?.Profile.DeepClone() ?? new JsonObject();
                return new JsonObject { ["viporder"] = acc?.VipOrder.DeepClone() ?? new JsonObject(), ["otherorder"] = acc?.Orders.DeepClone() ?? new JsonArray() };
            case "wxuser/cxuserlevel":
                var plans = seed["plans"].DeepClone().AsArray();
                foreach (var p in plans) p.AsObject().Remove("months");
                return plans;
            case "wxuser/cxuserisvalid":
                if (acc == null || acc.VipEnd <= now) return new JsonObject { ["code"] = 1 };
                return new JsonObject { ["code"] = 0, ["begindate"] = acc.VipBegin.ToString(), ["enddate"] = acc.VipEnd.ToString() };
            case "apporder/apporder_save":
                if (!long.TryParse(S(b, "total_fee"), out long fee) || fee <= 0)
                    return new JsonObject { ["return_code"] = "FAIL", ["return_msg"] = "total_fee missing or not a number of fen" };
                string prepay = "wx" + Guid.NewGuid().ToString("N");
                pending[prepay] = b;
                return new JsonObject { ["return_code"] = "SUCCESS", ["return_msg"] = "OK", ["prepay_id"] = prepay, ["nonce_str"] = Guid.NewGuid().ToString("N")[..16] };
            case "orderkc/orderkc_save":
                if (acc == null) return unknown;
                string product = S(b, "o_otherorder"), price = S(b, "o_price");
                if (!double.TryParse(price, out _)) return Code(1, "o_price missing or not a number");
                string paid = pending.FirstOrDefault(p => S(p.Value, "total_fee") == price).Key;
                if (S(b, "o_product") == Vip)
                {
                    var plan = seed["plans"].AsArray().FirstOrDefault(p => p["t_id"].ToString() == product);
                    if (plan == null) return Code(1, "没有这个会员套餐");
                    Grant(acc, plan, price, now);
                }
                else
                {
                    var item = Find(catalogue, product);
                    if (item == null) return Code(1, "没有这个产品");
                    acc.Orders.Add(new JsonObject { ["user_otherproduct_id"] = product, ["user_otherproduct_name"] = item["name"].DeepClone(),
                        ["user_otherproduct_price"] = price, ["user_otherproduct_begintime"] = Time(b, "o_begintime", now),
                        ["user_otherproduct_endtime"] = Time(b, "o_endtime", now), ["user_otherproduct_ordertime"] = Time(b, "o_time", now) });
                }
                if (paid != null) pending.Remove(paid);
                return new JsonObject { ["code"] = 0 };
            case "jifen/jifen_duihuanma":
                if (acc == null) return unknown;
                string code = S(b, "code");
                if (usedCodes.Contains(code)) return Code(2, "兑换码已被使用");
                if (seed["codes"][code] is not JsonNode months) return Code(3, "兑换码无效");
                usedCodes.Add(code);
                // Recorded as the membership order of the plan with those months; nothing was paid.
                Grant(acc, seed["plans"].AsArray().First(p => (int)p["months"] == (int)months), "0", now);
                return Code(0, "兑换成功，获得" + months + "个月会员");
            case "jifen/jifen_query":
                return new JsonObject { ["jifen"] = acc?.Points ?? 0 };
            case "jifen/jifen_save":
                if (acc == null) return unknown;
                string[] ids = S(b, "cpid").Split(','), points = S(b, "jifen").Split(',');
                int added = 0;
                for (int i = 0; ids.Length == points.Length && i < ids.Length; i++)
                    if (int.TryParse(points[i], out int n) && n >= 0 && ids[i] != "" && acc.Cpids.Add(ids[i]))
                    {
                        acc.Points += n;
                        added = 1;
                    }
                return new JsonObject { ["jifen"] = acc.Points, ["isadd"] = added };
            case "jifen/jifen_duihuan":
                if (acc == null) return unknown;
                if (new[] { "sjr", "tel", "add" }.Any(k => S(b, k) == "")) return Code(1, "收件人信息不能为空");
                if (!int.TryParse(S(b, "jifen"), out int cost)) return Code(1, "jifen missing or not a number");
                if (acc.Exchanges.Any(e => now - (long)e["time"] < Month)) return Code(2, "每月只能申请一次积分兑换"); // ConfigKeys.EXCHANGE_MONTH_LIMITIED
                if (acc.Points < cost) return Code(3, "积分不足");
                acc.Points -= cost;
                var record = b.DeepClone().AsObject();
                record["time"] = now;
                acc.Exchanges.Add(record);
                return Code(0, "兑换申请已提交，礼品将寄往您填写的地址");
        }
        return null;
    }

    static string S(JsonObject b, string key) => b[key]?.ToString() ?? "";

    static string Time(JsonObject b, string key, long now) => (long.TryParse(S(b, key), out long t) ? t : now).ToString();

    static JsonObject Code(int code, string meg) => new() { ["code"] = code, ["meg"] = meg };

    // A membership runs on from its end while it lasts, else starts now.
    static void Grant(Account acc, int months, long now)
    {
        if (acc.VipEnd <= now) acc.VipBegin = acc.VipEnd = now;
        acc.VipEnd += months * Month;
    }

    // A plan's membership, recorded as the user's membership order.
    static void Grant(Account acc, JsonNode plan, string price, long now)
    {
        Grant(acc, (int)plan["months"], now);
        acc.VipOrder = new JsonObject { ["uservipproduct"] = plan["t_id"].ToString(), ["uservipproductname"] = plan["t_title"].DeepClone(), ["uservipprice"] = price,
            ["uservipbegintime"] = acc.VipBegin.ToString(), ["uservipendtime"] = acc.VipEnd.ToString(), ["userordertime"] = now.ToString() };
    }

    // The catalogue object (picture-lesson item, quiz lesson, animation) with this id and a name.
    static JsonNode Find(JsonNode node, string id) => node switch
    {
        JsonObject o when o["name"] != null && o["id"]?.ToString() == id => o,
        JsonObject o => o.Select(p => Find(p.Value, id)).FirstOrDefault(x => x != null),
        JsonArray a => a.Select(x => Find(x, id)).FirstOrDefault(x => x != null),
        _ => null
    };
}
