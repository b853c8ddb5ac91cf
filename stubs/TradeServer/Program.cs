// Stand-in for the trading platform's server, which can't be had: the calls that the Torvavan
// client makes (JSON over HTTP, one POST a call, answered with { success, msg, data }) and the
// pages that the program opens in the browser, on MariaDB. Each start reloads schema.sql.
// The payment pages stand in for a payment service: nothing here marks a deposit paid; only a
// test's own call of MarkPaid does.
using System.Net;
using System.Text.Json.Serialization;
using MySqlConnector;

namespace TradeServer;

public record Req(string? token, string? loginName, string? password, int symbolID, int userType,
    int riskGroupIncID, decimal money, string? position, string? where, int page, int pageSize, string? order);

public static class Program
{
    public const string DefaultDb = "Server=localhost;Database=obtario;User ID=obtario;Password=obtario";

    public static void Main(string[] args)
    {
        var app = Create(args);
        LoadSchema(app.Configuration["Db"] ?? DefaultDb);
        app.Run();
    }

    /// <summary>Loads schema.sql: drops and creates the tables and views, then seeds them.</summary>
    public static void LoadSchema(string db)
    {
        Execute(db, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "schema.sql")));
    }

    /// <summary>Marks a pending deposit paid: credits the balance and writes a 入金 flow row.</summary>
    public static void MarkPaid(string db, int depositId)
    {
        Execute(db, @"UPDATE deposits d JOIN account a ON a.userID = d.userID
                        SET d.paid = 1, a.balance = a.balance + d.money WHERE d.depositID = @id AND d.paid = 0;
                      SET @done = ROW_COUNT();
                      INSERT INTO capitalflow (userID, type, money, balance, changeTime)
                        SELECT d.userID, 1, d.money, a.balance, UNIX_TIMESTAMP() FROM deposits d
                        JOIN account a ON a.userID = d.userID WHERE d.depositID = @id AND @done > 0",
            ("@id", depositId));
    }

    /// <summary>The server; args as for any ASP.NET Core program (--urls, --Db=connection string).</summary>
    public static WebApplication Create(string[] args)
    {
        var builder = WebApplication.CreateBuilder(args);
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString);
        var app = builder.Build();
        string db = app.Configuration["Db"] ?? DefaultDb;
        string Base(HttpRequest r) => $"{r.Scheme}://{r.Host}/";

        app.MapPost("/login", (Req r) =>
        {
            var rows = Rows(db, @"SELECT userID, loginName, mobile, usertype AS type, regtime,
                                  password = SHA2(@p, 256) AS ok FROM users WHERE loginName = @n",
                ("@n", r.loginName), ("@p", r.password ?? ""));
            if (rows.Count == 0) return Fail("账号不存在");
            var user = rows[0];
            if (Convert.ToInt32(user["ok"]) != 1) return Fail("密码错误");
            user.Remove("ok");
            user["token"] = Guid.NewGuid().ToString("N");
            Execute(db, "UPDATE users SET token = @t WHERE userID = @u", ("@t", user["token"]), ("@u", user["userID"]));
            return Ok(user, "登录成功");
        });

        app.MapPost("/heartbeat", (Req r) =>
        {
            var rows = Rows(db, "SELECT a.userID, a.balance FROM account a JOIN users u ON u.userID = a.userID WHERE u.token = @t",
                ("@t", r.token));
            return rows.Count == 0 ? Fail("您的账号已在别处登录，请重新登录！") : Ok(rows[0]);
        });

        app.MapPost("/symbols", () =>
            Ok(Rows(db, "SELECT symbolID, symbolName, cnName, investBase FROM symbols ORDER BY symbolID")));

        app.MapPost("/riskgroups", (Req r) =>
            Ok(Rows(db, @"SELECT riskGroupIncID, optionType, minPos, maxPos FROM risk_group_inc
                          WHERE symbolID = @s AND userType = @t ORDER BY riskGroupIncID", ("@s", r.symbolID), ("@t", r.userType))));

        // Each call moves every price up or down by 0.02% to 0.1%.
        app.MapPost("/quotations", () =>
        {
            Execute(db, "UPDATE symbols SET price = ROUND(price * (1 + IF(RAND() < 0.5, -1, 1) * (0.0002 + RAND() * 0.0008)), 4)");
            return Ok(Rows(db, "SELECT symbolName AS StockCode, cnName AS StockName, price AS CurrentPrice FROM symbols ORDER BY symbolID"));
        });

        app.MapPost("/order", (Req r) =>
        {
            var user = UserOf(db, r.token);
            if (user == null) return Fail("请重新登录");
            var group = Rows(db, "SELECT optionType, minPos, maxPos FROM risk_group_inc WHERE riskGroupIncID = @g AND symbolID = @s",
                ("@g", r.riskGroupIncID), ("@s", r.symbolID));
            if (group.Count == 0) return Fail("期权档位不存在");
            decimal min = (decimal)group[0]["minPos"]!, max = (decimal)group[0]["maxPos"]!;
            if (r.money < min || r.money > max) return Fail($"下单金额须在{min:0.##}到{max:0.##}之间");
            if (!Debit(db, user.Value, r.money, 3)) return Fail("余额不足");
            long id = Scalar(db, @"INSERT INTO orders (userID, symbolID, type, position, money, openPrice, openTime, status)
                                   SELECT @u, symbolID, @type, @pos, @m, price, NOW(), 'open' FROM symbols WHERE symbolID = @s;
                                   SELECT LAST_INSERT_ID()",
                ("@u", user), ("@s", r.symbolID), ("@type", group[0]["optionType"]), ("@pos", r.position), ("@m", r.money));
            return Ok(id.ToString(), "下单成功");
        });

        app.MapPost("/orders", (Req r) => Page(db, "view_orderlist", "*", "openTime", r));
        app.MapPost("/flows", (Req r) => Page(db, "view_capitalflow", "*", "changeTime", r));
        app.MapPost("/customers", (Req r) =>
            Page(db, "users", "userID, loginName, mobile, usertype AS type, regtime", "regtime", r));

        app.MapPost("/payurl", (Req r, HttpRequest http) =>
        {
            var user = UserOf(db, r.token);
            if (user == null) return Fail("请重新登录");
            if (r.money <= 0) return Fail("金额错误");
            long id = Scalar(db, "INSERT INTO deposits (userID, money) VALUES (@u, @m); SELECT LAST_INSERT_ID()",
                ("@u", user), ("@m", r.money));
            return Ok($"{Base(http)}pay/{id}");
        });

        app.MapPost("/withdrawurl", (Req r, HttpRequest http) =>
        {
            var rows = Rows(db, "SELECT userID, password = SHA2(@p, 256) AS ok FROM users WHERE token = @t",
                ("@t", r.token), ("@p", r.password ?? ""));
            if (rows.Count == 0) return Fail("请重新登录");
            if (Convert.ToInt32(rows[0]["ok"]) != 1) return Fail("密码错误");
            int user = (int)rows[0]["userID"]!;
            if (r.money <= 0) return Fail("金额错误");
            if (!Debit(db, user, r.money, 2)) return Fail("余额不足");
            long id = Scalar(db, "INSERT INTO withdraws (userID, money, createTime) VALUES (@u, @m, NOW()); SELECT LAST_INSERT_ID()",
                ("@u", user), ("@m", r.money));
            return Ok($"{Base(http)}withdraw/{id}");
        });

        app.MapGet("/pay/{id:int}", (int id) =>
        {
            var rows = Rows(db, "SELECT money, paid FROM deposits WHERE depositID = @id", ("@id", id));
            return rows.Count == 0 ? Html("入金", "没有这笔入金")
                : Html("入金", $"入金单 {id}：¥{rows[0]["money"]}，{((int)rows[0]["paid"]! == 1 ? "已支付" : "未支付")}");
        });

        app.MapGet("/withdraw/{id:int}", (int id) =>
        {
            var rows = Rows(db, "SELECT money, createTime FROM withdraws WHERE withdrawID = @id", ("@id", id));
            return rows.Count == 0 ? Html("出金", "没有这笔出金")
                : Html("出金", $"出金申请 {id}：¥{rows[0]["money"]}，{rows[0]["createTime"]:yyyy-MM-dd HH:mm:ss} 已受理");
        });

        app.MapGet("/site/{name}", (string name) => Html(name, $"站点页面 {name}"));
        return app;
    }

    static object Ok(object? data, string msg = "") => new { success = true, msg, data };

    static object Fail(string msg) => new { success = false, msg };

    static IResult Html(string title, string body) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(title)}</title></head>" +
        $"<body><h1>{WebUtility.HtmlEncode(title)}</h1><p>{WebUtility.HtmlEncode(body)}</p></body></html>", "text/html; charset=utf-8");

    /// <summary>The page's WHERE text runs as given, with the sort order, the page and the page count.</summary>
    static object Page(string db, string from, string columns, string sortColumn, Req r)
    {
        string where = r.where ?? "";
        string dir = string.Equals(r.order, "asc", StringComparison.OrdinalIgnoreCase) ? "ASC" : "DESC";
        long count = Scalar(db, $"SELECT COUNT(*) FROM {from} {where}");
        var rows = Rows(db, $"SELECT {columns} FROM {from} {where} ORDER BY {sortColumn} {dir} LIMIT @skip, @take",
            ("@skip", (Math.Max(r.page, 1) - 1) * r.pageSize), ("@take", r.pageSize));
        return Ok(new { rows, pageCount = (count + r.pageSize - 1) / r.pageSize });
    }

    static int? UserOf(string db, string? token) =>
        Rows(db, "SELECT userID FROM users WHERE token = @t", ("@t", token)).Select(u => (int?)(int)u["userID"]!).FirstOrDefault();

    /// <summary>Takes money from the balance and writes the flow row, unless the balance is short.</summary>
    static bool Debit(string db, int user, decimal money, int flowType)
    {
        return Scalar(db, @"UPDATE account SET balance = balance - @m WHERE userID = @u AND balance >= @m;
                            SET @done = ROW_COUNT();
                            INSERT INTO capitalflow (userID, type, money, balance, changeTime)
                              SELECT userID, @type, @m, balance, UNIX_TIMESTAMP() FROM account WHERE userID = @u AND @done = 1;
                            SELECT @done",
            ("@u", user), ("@m", money), ("@type", flowType)) == 1;
    }

    static MySqlCommand Command(MySqlConnection c, string sql, (string, object?)[] args)
    {
        var cmd = new MySqlCommand(sql, c);
        foreach (var (name, value) in args) cmd.Parameters.AddWithValue(name, value);
        return cmd;
    }

    static MySqlConnection Open(string db)
    {
        var c = new MySqlConnection(db + ";AllowUserVariables=true");
        c.Open();
        return c;
    }

    static void Execute(string db, string sql, params (string, object?)[] args)
    {
        using var c = Open(db);
        Command(c, sql, args).ExecuteNonQuery();
    }

    static long Scalar(string db, string sql, params (string, object?)[] args)
    {
        using var c = Open(db);
        return Convert.ToInt64(Command(c, sql, args).ExecuteScalar());
    }

    static List<Dictionary<string, object?>> Rows(string db, string sql, params (string, object?)[] args)
    {
        using var c = Open(db);
        using var reader = Command(c, sql, args).ExecuteReader();
        var rows = new List<Dictionary<string, object?>>();
        while (reader.Read())
        {
            var row = new Dictionary<string, object?>();
            for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        return rows;
    }
}
