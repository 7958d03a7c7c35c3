// Stand-in for Microsoft SQL Server, written for this project: a small TDS 7.4 server on
// 127.0.0.1 that forwards every request to MariaDB.
// Entry point, connection handling and request execution; TDS encoding lives in Tds.cs.
using System.Collections.Concurrent;
using System.Data;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStandIn;

/// <summary>Accepts TDS connections on 127.0.0.1 and serves each one on its own thread.</summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        string? setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("SQLSERVER_STANDIN_PORT");
        int port = int.TryParse(setting, out var p) ? p : 1433;
        // Only the loopback address is bound, so unlike SQL Server this server cannot be reached
        // from other hosts.
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SqlServer stand-in listening on 127.0.0.1:{port}");
        int spid = 50;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            var session = new Session(client, Interlocked.Increment(ref spid));
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection: a TDS session backed by one MariaDB connection.</summary>
public sealed class Session(TcpClient client, int spid) : TdsWriter(client.GetStream(), spid)
{
    static readonly ConcurrentDictionary<string, List<(string Name, string Mode)>> ProcCache = new();
    static readonly RegexOptions Ci = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly Regex ExecRx = new(@"^\s*exec(?:ute)?\s+([^\s,;(]+)(.*?)\s*;?\s*$", Ci);
    static readonly Regex DmlRx = new(@"(^|;)(\s|\u0001\d+\u0002)*(insert|update|delete|replace|call)\b", Ci);
    static readonly Regex TopRx = new(@"\b(SELECT(?:\s+DISTINCT)?)\s+TOP\s*\(?\s*(\d+|@\w+)\s*\)?\s*", Ci);
    MySqlConnection conn = null!;
    string loginDb = "mysql", curDb = "mysql";
    long txId;

    /// <summary>Serves the connection until the client goes away.</summary>
    public void Run()
    {
        try
        {
            using (client)
            {
                if (!Handshake())
                {
                    return;
                }
                while (ReadMessage() is { } m)
                {
                    Dispatch(m.Type, m.Status, m.Data);
                    Send(true);
                }
            }
        }
        catch (Exception ex) when (ex is IOException or SocketException or ObjectDisposedException)
        {
        }
        catch (Exception ex)
        {
            Console.Error.WriteLine($"spid {Spid}: {ex}");
        }
        finally
        {
            conn?.Dispose();
        }
    }

    /// <summary>Reads one message (joining packets up to EOM); null at end of stream.</summary>
    (byte Type, byte Status, byte[] Data)? ReadMessage()
    {
        var hdr = new byte[8];
        var body = new MemoryStream();
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            if (Net.ReadAtLeast(hdr, 8, false) < 8)
            {
                return null;
            }
            if (first)
            {
                (type, status) = (hdr[0], hdr[1]);
            }
            var buf = new byte[(hdr[2] << 8 | hdr[3]) - 8];
            Net.ReadExactly(buf);
            body.Write(buf);
            if ((hdr[1] & 1) != 0)
            {
                return (type, status, body.ToArray());
            }
        }
    }

    /// <summary>PRELOGIN (no encryption, no MARS) and LOGIN7; opens the MariaDB connection.</summary>
    bool Handshake()
    {
        if (ReadMessage()?.Type != 0x12)
        {
            return false;
        }
        byte[][] opts = [[14, 0, 0x0C, 0x1C, 0, 0], [2], [0], [0, 0, 0, 0], [0]];
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            W8(i);
            W8(off >> 8);
            W8(off);
            W8(0);
            W8(opts[i].Length);
            off += opts[i].Length;
        }
        W8(0xFF);
        foreach (var o in opts)
        {
            Out.Write(o);
        }
        Send(true);
        var login = ReadMessage();
        return login?.Type == 0x10 && Login(login.Value.Data);
    }

    bool Login(byte[] d)
    {
        int U16(int at) => d[at] | d[at + 1] << 8;
        string Str(int at) => Encoding.Unicode.GetString(d, U16(at), U16(at + 2) * 2);
        PacketSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string user = Str(40), db = Str(68);
        var pw = new byte[U16(46) * 2];
        for (int i = 0; i < pw.Length; i++)
        {
            int b = d[U16(44) + i] ^ 0xA5;
            pw[i] = (byte)(b << 4 | b >> 4);
        }
        string shown = db.Length == 0 ? "master" : db;
        // SQL Server's master has no MariaDB counterpart, so an empty or master login database
        // becomes the mysql schema here; Shown maps it back to master in replies.
        loginDb = curDb = shown.Equals("master", StringComparison.OrdinalIgnoreCase) ? "mysql" : shown;
        try
        {
            try
            {
                conn = new MySqlConnection(ConnectionString(user, Encoding.Unicode.GetString(pw), loginDb));
                conn.Open();
            }
            catch (MySqlException ex) when (ex.Number == 1044 && loginDb == "mysql")
            {
                conn = new MySqlConnection(ConnectionString(user, Encoding.Unicode.GetString(pw), ""));
                conn.Open();
            }
        }
        catch (MySqlException ex)
        {
            if (ex.Number is 1049 or 1044)
            {
                Error(4060, $"Cannot open database \"{shown}\" requested by the login. The login failed.", 11);
            }
            else
            {
                Error(ex.Number == 1045 ? 18456 : 50000, ex.Number == 1045 ? $"Login failed for user '{user}'." : ex.Message, 14);
            }
            Done(0xFD, 2, 0, 0);
            Send(true);
            return false;
        }
        EnvChange(1, BStr(shown), BStr("master"));
        EnvChange(7, [5, 0x09, 0x04, 0xD0, 0x00, 0x34], [0]);
        Token(0xAD, () =>
        {
            W8(1);
            Out.Write([0x74, 0, 0, 4]);
            BVarChar("Microsoft SQL Server");
            Out.Write([14, 0, 0x0C, 0x1C]);
        });
        EnvChange(4, BStr(PacketSize.ToString(CultureInfo.InvariantCulture)), BStr("4096"));
        Done(0xFD, 0, 0, 0);
        Send(true);
        return true;
    }

    static string ConnectionString(string user, string password, string db)
    {
        var b = new MySqlConnectionStringBuilder
        {
            UserID = user, Password = password, Database = db, ConvertZeroDateTime = true, AllowUserVariables = true,
            Pooling = false, SslMode = MySqlSslMode.None, AllowPublicKeyRetrieval = true, DefaultCommandTimeout = 0,
            CharacterSet = "utf8mb4",
        };
        string? socket = Environment.GetEnvironmentVariable("MARIADB_SOCKET");
        if (!string.IsNullOrEmpty(socket))
        {
            b.Server = socket;
            b.ConnectionProtocol = MySqlConnectionProtocol.UnixSocket;
        }
        else
        {
            b.Server = Environment.GetEnvironmentVariable("MARIADB_HOST") is { Length: > 0 } h ? h : "127.0.0.1";
            b.Port = uint.TryParse(Environment.GetEnvironmentVariable("MARIADB_PORT"), out var port) ? port : 3306;
        }
        return b.ConnectionString;
    }

    void Dispatch(byte type, byte status, byte[] data)
    {
        // An attention message gets a DONE with the attention flag, but nothing is cancelled: each
        // request has already run to completion on this thread, whereas SQL Server stops the
        // running request.
        if (type == 6)
        {
            Done(0xFD, 0x20, 0, 0);
            return;
        }
        try
        {
            // Both reset bits trigger the same full reset, which also rolls back an open
            // transaction; SQL Server keeps the transaction when only the skip-transaction bit
            // 0x10 is set.
            if ((status & 0x18) != 0)
            {
                ResetSession();
            }
            switch (type)
            {
                case 1:
                    Batch(data);
                    break;
                case 3:
                    Rpc(data);
                    break;
                case 0x0E:
                    Transaction(data);
                    break;
                default:
                    throw new NotSupportedException($"TDS packet type {type} is not supported by the stand-in");
            }
        }
        catch (Exception ex) when (client.Connected)
        {
            Fail(ex);
            Done(0xFD, 2, 0, 0);
        }
    }

    /// <summary>Pooled reuse: roll back, reset the MariaDB session and return to the login database.</summary>
    void ResetSession()
    {
        try
        {
            conn.ResetConnectionAsync().GetAwaiter().GetResult();
        }
        catch (Exception)
        {
            conn.Close(); // MariaDB dropped the idle connection: open a fresh one
            conn.Open();
        }
        if (conn.Database != loginDb && loginDb.Length > 0)
        {
            conn.ChangeDatabase(loginDb);
        }
        curDb = conn.Database;
    }

    /// <summary>Writes an ERROR token (class 16) for an exception, mapping MariaDB numbers to SQL Server's.</summary>
    void Fail(Exception ex)
    {
        int n = ex is MySqlException me ? me.Number : 50000;
        // Only these four MariaDB errors get SQL Server numbers (missing table, missing procedure,
        // duplicate key, unknown database); other MariaDB numbers and messages pass through
        // unchanged, and every error goes out as class 16, unlike SQL Server's own numbers and
        // severities.
        n = n switch { 1146 => 208, 1305 => 2812, 1062 => 2627, 1049 => 911, <= 0 => 50000, _ => n };
        Error(n, ex.Message, 16);
        if (ex is not MySqlException { Number: > 0 } && (conn.State != ConnectionState.Open || !conn.Ping()))
        {
            try
            {
                conn.Close();
                conn.Open();
            }
            catch (Exception)
            {
                // The next request reports the failure again.
            }
        }
    }

    void Batch(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        try
        {
            long n = RunText(Encoding.Unicode.GetString(d, r.Pos, d.Length - r.Pos), [], false);
            if (conn.Database != curDb)
            {
                EnvChange(1, BStr(Shown(conn.Database)), BStr(Shown(curDb)));
                curDb = conn.Database;
            }
            Done(0xFD, n >= 0 ? 0x10 : 0, 0xC5, Math.Max(n, 0));
        }
        catch (Exception ex) when (client.Connected)
        {
            Fail(ex);
            Done(0xFD, 2, 0xC5, 0);
        }
    }

    static string Shown(string db) => db is "mysql" or "" ? "master" : db;

    /// <summary>RPC requests: sp_executesql (ProcID 10) or a stored procedure by name; several may be batched.</summary>
    void Rpc(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        while (r.More)
        {
            int len = r.U16();
            // Only ProcID 10 is served as a system procedure; any other id becomes a name such as
            // sp_procid_11 that RunProc tries to CALL in MariaDB, whereas SQL Server runs its own
            // prepare, execute and cursor procedures.
            string name = len == 0xFFFF ? (r.U16() is var id && id == 10 ? "sp_executesql" : $"sp_procid_{id}") : r.Chars(len);
            r.U16();
            var ps = new List<Param>();
            while (r.More && r.Peek() is not (0xFF or 0xFE or 0x80))
            {
                ps.Add(ReadParam(r, ps.Count));
            }
            int more = r.More ? 1 : 0;
            r.Pos += more;
            try
            {
                var outs = new List<(Param, object?)>();
                long n = Regex.IsMatch(name, @"^(sys\.)?sp_executesql$", RegexOptions.IgnoreCase)
                    ? RunText(ps[0].Value as string ?? "", ps.Skip(2).ToList(), true)
                    : RunProc(name, ps, true, outs);
                // The RETURNSTATUS is always 0, while SQL Server sends the value of the
                // procedure's RETURN statement.
                W8(0x79);
                W32(0);
                foreach (var (p, v) in outs)
                {
                    ReturnValue(p, v);
                }
                Done(0xFE, (n >= 0 ? 0x10 : 0) | more, 0xE0, Math.Max(n, 0));
            }
            catch (Exception ex) when (client.Connected)
            {
                Fail(ex);
                Done(0xFE, 2 | more, 0xE0, 0);
            }
        }
    }

    /// <summary>Transaction manager requests: begin, commit, rollback, save.</summary>
    void Transaction(byte[] d)
    {
        var r = new TdsReader(d);
        r.SkipAllHeaders();
        int req = r.U16();
        if (req == 5)
        {
            // SNAPSHOT (5) has no MariaDB counterpart and runs as REPEATABLE READ; any other
            // unknown value leaves the isolation level as it was.
            string? level = r.U8() switch
            {
                1 => "READ UNCOMMITTED", 2 => "READ COMMITTED", 3 or 5 => "REPEATABLE READ", 4 => "SERIALIZABLE", _ => null,
            };
            if (level != null)
            {
                Exec("SET TRANSACTION ISOLATION LEVEL " + level);
            }
            // In MariaDB, START TRANSACTION commits a transaction that is already open, so a
            // second begin does not nest as in SQL Server; txId only numbers the descriptors
            // returned to the client.
            Exec("START TRANSACTION");
            EnvChange(8, [8, .. BitConverter.GetBytes(++txId)], [0]);
        }
        else if (req is 7 or 8)
        {
            string name = r.More ? r.Chars(r.U8()) : "";
            if (req == 8 && name.Length > 0)
            {
                Exec($"ROLLBACK TO SAVEPOINT `{name}`");
            }
            else
            {
                Exec(req == 7 ? "COMMIT" : "ROLLBACK");
                EnvChange(req == 7 ? 9 : 10, [0], [8, .. BitConverter.GetBytes(txId)]);
            }
        }
        else if (req == 9)
        {
            Exec($"SAVEPOINT `{r.Chars(r.U8())}`");
        }
        Done(0xFD, 0, 0, 0);
    }

    void Exec(string sql)
    {
        using var cmd = new MySqlCommand(sql, conn);
        cmd.ExecuteNonQuery();
    }

    /// <summary>Runs T-SQL text (batch or sp_executesql); returns the affected rows, or -1 without DML.</summary>
    long RunText(string sql, List<Param> ps, bool inProc)
    {
        var lits = new List<string>();
        string m = Rewrite(Mask(sql, lits));
        var ex = ExecRx.Match(m);
        if (ex.Success && !ex.Groups[2].Value.Contains(';') && !Regex.IsMatch(ex.Groups[2].Value, @"^\s*using\b", Ci))
        {
            var args = ex.Groups[2].Value.Split(',').Where(a => a.Trim().Length > 0).Select(a => ParseArg(Unmask(a, lits), ps));
            return RunProc(Unmask(ex.Groups[1].Value, lits), args.ToList(), inProc, []);
        }
        if (Regex.IsMatch(m, @"\bPROCEDURE\b", Ci))
        {
            ProcCache.Clear();
        }
        using var cmd = new MySqlCommand(Unmask(m, lits), conn);
        foreach (var p in ps)
        {
            cmd.Parameters.AddWithValue(p.Name, p.Value ?? DBNull.Value);
        }
        try
        {
            using var rd = cmd.ExecuteReader();
            WriteResults(rd, inProc);
            return DmlRx.IsMatch(m) ? rd.RecordsAffected : -1;
        }
        catch (MySqlException e) when (e.Number == 1065)
        {
            return -1; // empty query: only comments or a dropped SET NOCOUNT
        }
    }

    /// <summary>One argument of `exec name a, @b = c`: a @parameter, a literal, a number or NULL.</summary>
    static Param ParseArg(string a, List<Param> ps)
    {
        a = Regex.Replace(a.Trim(), @"\s+(output|out)$", "", RegexOptions.IgnoreCase);
        var p = new Param();
        var named = Regex.Match(a, @"^(@\w+)\s*=\s*(.*)$", RegexOptions.Singleline);
        if (named.Success)
        {
            p.Name = named.Groups[1].Value;
            a = named.Groups[2].Value.Trim();
        }
        var lit = Regex.Match(a, @"^N?'(.*)'$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        p.Value = a.StartsWith('@') ? ps.FirstOrDefault(x => x.Name.Equals(a, StringComparison.OrdinalIgnoreCase))?.Value
            : lit.Success ? lit.Groups[1].Value.Replace("''", "'")
            : a.Equals("null", StringComparison.OrdinalIgnoreCase) || a.Equals("default", StringComparison.OrdinalIgnoreCase) ? null
            : long.TryParse(a, NumberStyles.Integer, CultureInfo.InvariantCulture, out var l) ? l
            : decimal.TryParse(a, NumberStyles.Number, CultureInfo.InvariantCulture, out var m) ? m
            : a;
        return p;
    }

    /// <summary>Calls a MariaDB procedure: binds @Name to p_Name/Name (NULL when not sent, or by position when
    /// unnamed), fetches OUT values through user variables, and collects the client's output parameters.</summary>
    long RunProc(string rawName, List<Param> ps, bool inProc, List<(Param, object?)> outs)
    {
        string name = rawName.Split('.')[^1].Trim('[', ']', '`', '"', ' ');
        var defs = ProcParams(name);
        var positional = ps.Where(p => p.Name.Length == 0).ToList();
        using var cmd = new MySqlCommand { Connection = conn };
        var pre = new StringBuilder();
        var args = new List<string>();
        var outVars = new List<(Param P, string Var)>();
        for (int i = 0; i < defs.Count; i++)
        {
            var (pn, mode) = defs[i];
            var p = ps.FirstOrDefault(x => x.Name.Length > 0 && NameMatches(x.Name, pn)) ?? (i < positional.Count ? positional[i] : null);
            // A parameter that is omitted or sent as DEFAULT is bound as NULL, whereas SQL Server
            // would use the default declared by the procedure.
            cmd.Parameters.AddWithValue($"@__p{i}", p == null || p.Default || p.Value == null ? DBNull.Value : p.Value);
            if (mode == "IN")
            {
                args.Add($"@__p{i}");
                continue;
            }
            pre.Append($"SET @__o{i} = @__p{i}; ");
            args.Add($"@__o{i}");
            if (p is { Output: true })
            {
                outVars.Add((p, $"@__o{i}"));
            }
        }
        cmd.CommandText = $"{pre}CALL `{name}`({string.Join(", ", args)})";
        long n;
        try
        {
            using var rd = cmd.ExecuteReader();
            WriteResults(rd, inProc);
            n = rd.RecordsAffected;
        }
        catch (MySqlException)
        {
            ProcCache.Clear();
            throw;
        }
        var values = new Dictionary<Param, object?>();
        if (outVars.Count > 0)
        {
            using var sel = new MySqlCommand("SELECT " + string.Join(", ", outVars.Select(x => x.Var)), conn);
            using var rd = sel.ExecuteReader();
            rd.Read();
            for (int k = 0; k < outVars.Count; k++)
            {
                values[outVars[k].P] = rd.IsDBNull(k) ? null : rd.GetValue(k);
            }
        }
        foreach (var p in ps.Where(p => p.Output))
        {
            outs.Add((p, values.TryGetValue(p, out var v) ? v : p.Value));
        }
        return n;
    }

    static bool NameMatches(string client, string maria)
    {
        string c = client.TrimStart('@');
        return maria.Equals(c, StringComparison.OrdinalIgnoreCase) || maria.Equals("p_" + c, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>A procedure's parameters from information_schema.PARAMETERS, cached until a batch mentions PROCEDURE.</summary>
    List<(string Name, string Mode)> ProcParams(string name)
    {
        string key = conn.Database + "." + name.ToLowerInvariant();
        if (ProcCache.TryGetValue(key, out var list))
        {
            return list;
        }
        list = [];
        using var cmd = new MySqlCommand("SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS "
            + "WHERE SPECIFIC_SCHEMA = DATABASE() AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' "
            + "AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", conn);
        cmd.Parameters.AddWithValue("@n", name);
        using (var rd = cmd.ExecuteReader())
        {
            while (rd.Read())
            {
                list.Add((rd.GetString(0), rd.GetString(1)));
            }
        }
        if (list.Count > 0)
        {
            ProcCache[key] = list;
        }
        return list;
    }

    /// <summary>Streams every result set: COLMETADATA, ROWs, then DONE (or DONEINPROC inside an RPC).</summary>
    void WriteResults(MySqlDataReader rd, bool inProc)
    {
        do
        {
            if (rd.FieldCount == 0)
            {
                continue;
            }
            var schema = rd.GetColumnSchema();
            var types = schema.Select(c => MapColumn((MySqlDbColumn)c)).ToArray();
            W8(0x81);
            W16(types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                W32(0);
                W16(1);
                WriteTypeInfo(types[i]);
                BVarChar(schema[i].ColumnName.Length > 128 ? schema[i].ColumnName[..128] : schema[i].ColumnName);
            }
            long rows = 0;
            while (rd.Read())
            {
                W8(0xD1);
                for (int i = 0; i < types.Length; i++)
                {
                    WriteValue(types[i], rd.IsDBNull(i) ? null : rd.GetValue(i));
                }
                rows++;
                if (Out.Length > 1 << 20)
                {
                    Send(false);
                }
            }
            Done(inProc ? 0xFF : 0xFD, 0x11, 0xC1, rows);
        }
        while (rd.NextResult());
    }

    /// <summary>MariaDB column -> TDS type. Computed BIGINT (and computed DECIMAL(n,0), e.g. SUM) -> INT.</summary>
    static TdsType MapColumn(MySqlDbColumn c)
    {
        bool computed = string.IsNullOrEmpty(c.BaseColumnName);
        return c.ProviderType switch
        {
            MySqlDbType.Bool => new(0x68, 1),
            MySqlDbType.Bit => c.ColumnSize == 1 ? new(0x68, 1) : new(0x26, 8),
            MySqlDbType.Byte or MySqlDbType.UByte => new(0x26, 1),
            MySqlDbType.Int16 => new(0x26, 2),
            MySqlDbType.UInt16 or MySqlDbType.Int24 or MySqlDbType.UInt24 or MySqlDbType.Int32 or MySqlDbType.Year => new(0x26, 4),
            MySqlDbType.UInt32 or MySqlDbType.Int64 or MySqlDbType.UInt64 => new(0x26, computed ? 4 : 8),
            MySqlDbType.Float => new(0x6D, 4),
            MySqlDbType.Double => new(0x6D, 8),
            MySqlDbType.Decimal or MySqlDbType.NewDecimal when computed && c.NumericScale == 0 => new(0x26, 4),
            MySqlDbType.Decimal or MySqlDbType.NewDecimal => new(0x6A, 17,
                (byte)Math.Clamp(c.NumericPrecision ?? 38, 1, 38), (byte)Math.Min(c.NumericScale ?? 0, Math.Clamp(c.NumericPrecision ?? 38, 1, 38))),
            MySqlDbType.DateTime or MySqlDbType.Date or MySqlDbType.Newdate or MySqlDbType.Timestamp => new(0x6F, 8),
            MySqlDbType.Guid => new(0x24, 16),
            MySqlDbType.Binary or MySqlDbType.VarBinary or MySqlDbType.TinyBlob or MySqlDbType.Blob or MySqlDbType.MediumBlob
                or MySqlDbType.LongBlob or MySqlDbType.Geometry => new(0xA5, 0xFFFF),
            _ => new(0xE7, c.ColumnSize is > 0 and <= 4000 ? c.ColumnSize.Value * 2 : 0xFFFF),
        };
    }

    /// <summary>Text batch rewrite (outside literals): [x] -> `x`, drop dbo., TOP n -> LIMIT n,
    /// drop SET NOCOUNT, GETDATE() -> NOW(3), drop the table hint WITH (NOLOCK).</summary>
    static string Rewrite(string s)
    {
        // Only the rewrites listed above are made; other T-SQL syntax reaches MariaDB as written
        // and runs only where MariaDB accepts it.
        s = Regex.Replace(s, @"(?<!\w)(\[dbo\]|dbo)\.", "", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, "\\[([^\\[\\]\u0001\u0002]*)\\]", "`$1`");
        // With SET NOCOUNT dropped, Batch and Rpc still send DML row counts and WriteResults still
        // counts rows, unlike SQL Server under NOCOUNT ON.
        s = Regex.Replace(s, @"\bSET\s+NOCOUNT\s+(ON|OFF)\b\s*;?", "", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"\bGETDATE\s*\(\s*\)", "NOW(3)", RegexOptions.IgnoreCase);
        s = Regex.Replace(s, @"\bWITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
        for (Match m; (m = TopRx.Match(s)).Success;)
        {
            s = s.Remove(m.Index, m.Length).Insert(m.Index, m.Groups[1].Value + " ");
            int i = m.Index + m.Groups[1].Length + 1, depth = 0;
            for (; i < s.Length; i++)
            {
                if (s[i] == '(')
                {
                    depth++;
                }
                else if (s[i] == ')' && depth-- == 0 || s[i] == ';' && depth == 0)
                {
                    break;
                }
            }
            while (i > 0 && char.IsWhiteSpace(s[i - 1]))
            {
                i--;
            }
            s = s.Insert(i, " LIMIT " + m.Groups[2].Value);
        }
        return s;
    }

    /// <summary>Replaces string literals, quoted names and comments by \u0001N\u0002 placeholders.</summary>
    static string Mask(string s, List<string> lits)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length;)
        {
            char c = s[i];
            int j;
            // As in MariaDB, a backslash escapes the next character inside single or double
            // quotes, which T-SQL does not do; double-quoted text goes to MariaDB as written,
            // where by default it is a string, not a T-SQL identifier.
            if (c is '\'' or '"' or '`')
            {
                for (j = i + 1; j < s.Length; j++)
                {
                    if (s[j] == '\\' && c != '`')
                    {
                        j++;
                    }
                    else if (s[j] == c && (j + 1 >= s.Length || s[j + 1] != c))
                    {
                        break;
                    }
                    else if (s[j] == c)
                    {
                        j++;
                    }
                }
                j = Math.Min(j + 1, s.Length);
            }
            else if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
            {
                j = s.IndexOf('\n', i) is var e && e < 0 ? s.Length : e;
            }
            else if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
            {
                j = s.IndexOf("*/", i + 2, StringComparison.Ordinal) is var e && e < 0 ? s.Length : e + 2;
            }
            else
            {
                sb.Append(c);
                i++;
                continue;
            }
            sb.Append('\u0001').Append(lits.Count).Append('\u0002');
            lits.Add(s[i..j]);
            i = j;
        }
        return sb.ToString();
    }

    static string Unmask(string s, List<string> lits) =>
        Regex.Replace(s, "\u0001(\\d+)\u0002", m => lits[int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture)]);
}
