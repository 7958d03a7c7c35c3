// Stand-in for Microsoft SQL Server, written for this project: a small TDS 7.4 server on
// 127.0.0.1 that forwards every request to MariaDB. This file holds the TDS encoding: reading
// RPC parameters and writing tokens, type infos and values.
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>A TDS TYPE_INFO: type byte, max length (0xFFFF = PLP for the USHORTLEN types), precision, scale.</summary>
public sealed record TdsType(byte Type, int Len, byte Prec = 0, byte Scale = 0)
{
    /// <summary>True for the fixed-length types that carry no length byte.</summary>
    public bool Fixed => Type is 0x30 or 0x32 or 0x34 or 0x38 or 0x7F or 0x3B or 0x3E or 0x3D or 0x3A or 0x3C or 0x7A or 0x1F;

    /// <summary>The nullable type used to send a value back: fixed -> N types, NText/Text/Image/Xml -> (max).</summary>
    public TdsType Normalized => Type switch
    {
        0x30 or 0x34 or 0x38 or 0x7F => new(0x26, Len),
        0x32 => new(0x68, 1),
        0x3B or 0x3E => new(0x6D, Len),
        0x3D or 0x3A => new(0x6F, Len),
        0x3C or 0x7A => new(0x6E, Len),
        0x63 or 0xF1 => new(0xE7, 0xFFFF),
        0x23 => new(0xA7, 0xFFFF),
        0x22 => new(0xA5, 0xFFFF),
        0x1F => new(0xE7, 2),
        _ => this,
    };
}

/// <summary>An RPC parameter as the client sent it (Name is empty for positional exec arguments).</summary>
public sealed class Param
{
    public string Name = "";
    public int Ordinal;
    public bool Output, Default;
    public TdsType Type = new(0x1F, 0);
    public object? Value;
}

/// <summary>Little-endian reader over one request message.</summary>
public sealed class TdsReader(byte[] d)
{
    public int Pos;

    public bool More => Pos < d.Length;

    public byte Peek() => d[Pos];

    public byte U8() => d[Pos++];

    public int U16()
    {
        Pos += 2;
        return d[Pos - 2] | d[Pos - 1] << 8;
    }

    public int I32() => BitConverter.ToInt32(Bytes(4));

    public byte[] Bytes(int n)
    {
        var b = d.AsSpan(Pos, n).ToArray();
        Pos += n;
        return b;
    }

    public string Chars(int n) => Encoding.Unicode.GetString(Bytes(n * 2));

    /// <summary>
    /// SQL Server reads the ALL_HEADERS block (transaction descriptor and other headers) at the
    /// start of a request, but this reader jumps past it without looking at it, so a request's
    /// transaction descriptor has no effect here.
    /// </summary>
    public void SkipAllHeaders() => Pos = BitConverter.ToInt32(d, 0);

    /// <summary>A PLP value: 8-byte total, 4-byte chunks, zero terminator; null for all-FF.</summary>
    public byte[]? Plp()
    {
        if (BitConverter.ToUInt64(Bytes(8)) == ulong.MaxValue)
        {
            return null;
        }
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;)
        {
            ms.Write(Bytes(n));
        }
        return ms.ToArray();
    }
}

/// <summary>Builds reply tokens in a buffer and sends them as packets of the negotiated size.</summary>
public abstract class TdsWriter(Stream net, int spid)
{
    static readonly DateTime Base1900 = new(1900, 1, 1);
    protected static readonly Encoding Ansi = Encoding.GetEncoding(1252);
    protected readonly Stream Net = net;
    protected readonly MemoryStream Out = new();
    protected readonly int Spid = spid;
    protected int PacketSize = 4096;
    byte packetId;

    /// <summary>Sends the buffer: with eom everything (last packet flagged EOM), else only whole packets.</summary>
    protected void Send(bool eom)
    {
        byte[] buf = Out.GetBuffer();
        int len = (int)Out.Length, pos = 0, max = PacketSize - 8;
        while (eom ? pos < len || len == 0 : len - pos > max)
        {
            int n = Math.Min(max, len - pos);
            bool last = eom && pos + n == len;
            var pkt = new byte[n + 8];
            pkt[0] = 4;
            pkt[1] = (byte)(last ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(2), (ushort)(n + 8));
            BinaryPrimitives.WriteUInt16BigEndian(pkt.AsSpan(4), (ushort)Spid);
            pkt[6] = ++packetId;
            Array.Copy(buf, pos, pkt, 8, n);
            Net.Write(pkt);
            pos += n;
            if (last)
            {
                break;
            }
        }
        var rest = buf.AsSpan(pos, len - pos).ToArray();
        Out.SetLength(0);
        Out.Write(rest);
    }

    protected void W8(int v) => Out.WriteByte((byte)v);

    protected void W16(int v)
    {
        W8(v);
        W8(v >> 8);
    }

    protected void W32(int v)
    {
        W16(v);
        W16(v >> 16);
    }

    protected void W64(long v)
    {
        W32((int)v);
        W32((int)(v >> 32));
    }

    protected void BVarChar(string s)
    {
        W8(s.Length);
        Out.Write(Encoding.Unicode.GetBytes(s));
    }

    /// <summary>A B_VARCHAR as raw bytes (for ENVCHANGE values).</summary>
    protected static byte[] BStr(string s) => [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)];

    /// <summary>Writes a token with a 2-byte length prefix around what body writes.</summary>
    protected void Token(byte token, Action body)
    {
        W8(token);
        long at = Out.Length;
        W16(0);
        body();
        int n = (int)(Out.Length - at - 2);
        var b = Out.GetBuffer();
        b[at] = (byte)n;
        b[at + 1] = (byte)(n >> 8);
    }

    protected void EnvChange(int type, byte[] newValue, byte[] oldValue) => Token(0xE3, () =>
    {
        W8(type);
        Out.Write(newValue);
        Out.Write(oldValue);
    });

    /// <summary>DONE (0xFD), DONEPROC (0xFE) or DONEINPROC (0xFF).</summary>
    protected void Done(int token, int status, int curCmd, long count)
    {
        W8(token);
        W16(status);
        W16(curCmd);
        W64(count);
    }

    protected void Error(int number, string message, byte severity) => Token(0xAA, () =>
    {
        W32(number);
        W8(1);
        W8(severity);
        W16(message.Length);
        Out.Write(Encoding.Unicode.GetBytes(message));
        BVarChar("SQLSTANDIN");
        BVarChar("");
        W32(1);
    });

    /// <summary>RETURNVALUE for an output parameter, typed as the client declared it.</summary>
    protected void ReturnValue(Param p, object? v)
    {
        var t = p.Type.Normalized;
        if (t.Len != 0xFFFF && t.Type is 0xE7 or 0xEF or 0xA7 or 0xAF && v is not null and not DBNull)
        {
            string s = ToText(v);
            int max = t.Type is 0xE7 or 0xEF ? t.Len / 2 : t.Len;
            v = s.Length > max ? s[..max] : s;
        }
        W8(0xAC);
        W16(p.Ordinal);
        BVarChar(p.Name);
        W8(1);
        W32(0);
        W16(1);
        WriteTypeInfo(t);
        WriteValue(t, v);
    }

    protected void WriteTypeInfo(TdsType t)
    {
        W8(t.Type);
        switch (t.Type)
        {
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:
                W8(t.Len);
                break;
            case 0x6A or 0x6C:
                W8(17);
                W8(t.Prec);
                W8(t.Scale);
                break;
            case 0x29 or 0x2A or 0x2B:
                W8(t.Scale);
                break;
            case 0xE7 or 0xEF or 0xA7 or 0xAF:
                W16(t.Len);
                // SQL Server sends the collation of the column, parameter or database. Here every
                // character type gets the same five collation bytes, whatever the data's real
                // collation is.
                Out.Write([0x09, 0x04, 0xD0, 0x00, 0x34]);
                break;
            case 0xA5 or 0xAD:
                W16(t.Len);
                break;
        }
    }

    /// <summary>Writes a value (null/DBNull = NULL) in the format of a nullable or (max) TDS type.</summary>
    protected void WriteValue(TdsType t, object? v)
    {
        if (v is DBNull)
        {
            v = null;
        }
        bool isString = t.Type is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD;
        if (v == null && !isString)
        {
            W8(0);
            return;
        }
        switch (t.Type)
        {
            case 0x26:
                W8(t.Len);
                long x = ToLong(v!);
                for (int i = 0; i < t.Len; i++)
                {
                    W8((int)(x >> (8 * i)));
                }
                break;
            case 0x68:
                W8(1);
                W8(ToBool(v!) ? 1 : 0);
                break;
            case 0x6D when t.Len == 4:
                W8(4);
                W32(BitConverter.SingleToInt32Bits(Convert.ToSingle(v, CultureInfo.InvariantCulture)));
                break;
            case 0x6D:
                W8(8);
                W64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                break;
            case 0x6E:
                long money = (long)Math.Round(Convert.ToDecimal(v, CultureInfo.InvariantCulture) * 10000);
                W8(t.Len);
                if (t.Len == 8)
                {
                    W32((int)(money >> 32));
                }
                W32((int)money);
                break;
            case 0x6F:
                var dt = ToDate(v!);
                dt = dt < Base1900.AddYears(-147) ? Base1900.AddYears(-147) : dt;
                int days = (int)Math.Floor((dt - Base1900).TotalDays);
                W8(t.Len);
                if (t.Len == 4)
                {
                    W16(days);
                    W16((int)Math.Round(dt.TimeOfDay.TotalMinutes));
                    break;
                }
                long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 300L * 86400)
                {
                    (days, ticks) = (days + 1, 0);
                }
                W32(days);
                W32((int)ticks);
                break;
            case 0x24:
                W8(16);
                Out.Write(v is Guid g ? g.ToByteArray() : v is byte[] { Length: 16 } gb ? gb : Guid.Parse(ToText(v!)).ToByteArray());
                break;
            case 0x6A or 0x6C:
                WriteDecimal(Convert.ToDecimal(v, CultureInfo.InvariantCulture), t.Scale);
                break;
            case 0x28 or 0x29 or 0x2A or 0x2B:
                WriteDateTime2(t, v!);
                break;
            default:
                byte[]? b = v == null ? null : t.Type is 0xA5 or 0xAD ? ToBytes(v) : (t.Type is 0xE7 or 0xEF ? Encoding.Unicode : Ansi).GetBytes(ToText(v));
                if (t.Len == 0xFFFF)
                {
                    W64(b == null ? -1 : b.Length);
                    if (b is { Length: > 0 })
                    {
                        W32(b.Length);
                        Out.Write(b);
                    }
                    if (b != null)
                    {
                        W32(0);
                    }
                }
                else
                {
                    W16(b == null ? 0xFFFF : b.Length);
                    Out.Write(b ?? []);
                }
                break;
        }
    }

    void WriteDecimal(decimal d, int scale)
    {
        d = Math.Round(d, Math.Min(scale, 28));
        int[] bits = decimal.GetBits(d);
        var mag = ((new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0])
            * BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
        W8(17);
        W8(d < 0 ? 0 : 1);
        byte[] mb = mag.ToByteArray();
        for (int i = 0; i < 16; i++)
        {
            W8(i < mb.Length ? mb[i] : 0);
        }
    }

    /// <summary>DATEN, TIMEN, DATETIME2N, DATETIMEOFFSETN (offset 0).</summary>
    void WriteDateTime2(TdsType t, object v)
    {
        int tlen = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
        var dt = v is TimeSpan ts ? DateTime.MinValue + ts : ToDate(v);
        if (v is DateTimeOffset dto)
        {
            dt = dto.UtcDateTime;
        }
        W8(t.Type switch { 0x28 => 3, 0x29 => tlen, 0x2A => tlen + 3, _ => tlen + 5 });
        if (t.Type != 0x28)
        {
            long units = dt.TimeOfDay.Ticks / (long)Math.Pow(10, 7 - t.Scale);
            for (int i = 0; i < tlen; i++)
            {
                W8((int)(units >> (8 * i)));
            }
        }
        if (t.Type != 0x29)
        {
            int days = (dt.Date - DateTime.MinValue).Days;
            W8(days);
            W16(days >> 8);
        }
        // SQL Server keeps a datetimeoffset's own offset. Here a DateTimeOffset was turned into
        // UTC above and the offset written is always zero, so the client gets the same instant
        // shown at +00:00.
        if (t.Type == 0x2B)
        {
            W16(0);
        }
    }

    /// <summary>Reads one RPC parameter: name, status (1 = output, 2 = default), TYPE_INFO, value.</summary>
    protected static Param ReadParam(TdsReader r, int ordinal)
    {
        var p = new Param { Ordinal = ordinal, Name = r.Chars(r.U8()) };
        int status = r.U8();
        (p.Output, p.Default) = ((status & 1) != 0, (status & 2) != 0);
        byte type = r.U8();
        p.Type = ReadTypeInfo(r, type, p.Name);
        byte[]? b;
        if (p.Type.Fixed)
        {
            b = r.Bytes(p.Type.Len);
        }
        else if (type is 0xE7 or 0xEF or 0xA7 or 0xAF or 0xA5 or 0xAD or 0xF1)
        {
            b = p.Type.Len == 0xFFFF ? r.Plp() : r.U16() is var n && n == 0xFFFF ? null : r.Bytes(n);
        }
        else if (type is 0x63 or 0x23 or 0x22)
        {
            b = r.I32() is var n && n < 0 ? null : r.Bytes(n);
        }
        else
        {
            b = r.U8() is var n && n == 0 ? null : r.Bytes(n);
        }
        p.Value = b == null || type == 0x1F ? null : Decode(p.Type, b);
        return p;
    }

    static TdsType ReadTypeInfo(TdsReader r, byte type, string name)
    {
        switch (type)
        {
            case 0x30 or 0x32:
                return new(type, 1);
            case 0x34:
                return new(type, 2);
            case 0x38 or 0x3B or 0x3A or 0x7A:
                return new(type, 4);
            case 0x7F or 0x3E or 0x3D or 0x3C:
                return new(type, 8);
            case 0x1F:
                return new(type, 0);
            case 0x26 or 0x68 or 0x6D or 0x6E or 0x6F or 0x24:
                return new(type, r.U8());
            case 0x6A or 0x6C:
                return new(type, r.U8(), r.U8(), r.U8());
            case 0x28:
                return new(type, 3);
            case 0x29 or 0x2A or 0x2B:
                return new(type, 0, 0, r.U8());
            case 0xA5 or 0xAD:
                return new(type, r.U16());
            case 0x22:
                return new(type, r.I32());
            case 0xE7 or 0xEF or 0xA7 or 0xAF or 0x63 or 0x23:
                int len = type is 0x63 or 0x23 ? r.I32() : r.U16();
                r.Pos += 5; // collation
                return new(type, len);
            case 0xF1:
                if (r.U8() == 1)
                {
                    r.Chars(r.U8());
                    r.Chars(r.U8());
                    r.Chars(r.U16());
                }
                return new(type, 0xFFFF);
            default:
                throw new NotSupportedException($"parameter {name}: TDS type 0x{type:X2} is not supported by the stand-in");
        }
    }

    static object Decode(TdsType t, byte[] b)
    {
        switch (t.Type)
        {
            case 0x30 or 0x34 or 0x38 or 0x7F or 0x26:
                return b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            case 0x32 or 0x68:
                return b[0] != 0;
            case 0x3B or 0x3E or 0x6D:
                return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x3C or 0x7A or 0x6E:
                return (b.Length == 4 ? BitConverter.ToInt32(b) : (long)BitConverter.ToInt32(b) << 32 | BitConverter.ToUInt32(b, 4)) / 10000m;
            case 0x3D or 0x3A or 0x6F:
                return b.Length == 4 ? Base1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2))
                    : Base1900.AddDays(BitConverter.ToInt32(b)).AddMilliseconds((long)(BitConverter.ToUInt32(b, 4) * 10 / 3.0 + 0.5));
            case 0x24:
                return new Guid(b);
            case 0x6A or 0x6C:
                var m = new byte[16];
                Array.Copy(b, 1, m, 0, Math.Min(b.Length - 1, 12));
                return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), b[0] == 0, t.Scale);
            case 0x28:
                return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);
            case 0x29 or 0x2A or 0x2B:
                int tlen = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
                long units = 0;
                for (int i = tlen - 1; i >= 0; i--)
                {
                    units = units << 8 | b[i];
                }
                var time = TimeSpan.FromTicks(units * (long)Math.Pow(10, 7 - t.Scale));
                if (t.Type == 0x29)
                {
                    return time;
                }
                var dt = DateTime.MinValue.AddDays(b[tlen] | b[tlen + 1] << 8 | b[tlen + 2] << 16) + time;
                return t.Type == 0x2A ? dt : dt.AddMinutes(BitConverter.ToInt16(b, tlen + 3));
            case 0xE7 or 0xEF or 0x63 or 0xF1:
                return Encoding.Unicode.GetString(b);
            case 0xA7 or 0xAF or 0x23:
                return Ansi.GetString(b);
            default:
                return b;
        }
    }

    static long ToLong(object v) => v switch
    {
        bool x => x ? 1 : 0,
        ulong u => unchecked((long)u),
        string s => long.Parse(s, CultureInfo.InvariantCulture),
        byte[] bytes => bytes.Aggregate(0L, (a, c) => a << 8 | c),
        _ => Convert.ToInt64(v, CultureInfo.InvariantCulture),
    };

    static bool ToBool(object v) => v switch
    {
        bool x => x,
        string s => s == "1" || s.Equals("true", StringComparison.OrdinalIgnoreCase),
        _ => ToLong(v) != 0,
    };

    static DateTime ToDate(object v) => v switch
    {
        DateTime d => d,
        DateTimeOffset o => o.DateTime,
        byte[] b => DateTime.Parse(Encoding.UTF8.GetString(b), CultureInfo.InvariantCulture),
        _ => DateTime.Parse(v.ToString()!, CultureInfo.InvariantCulture),
    };

    protected static string ToText(object v) => v switch
    {
        string s => s,
        byte[] b => Encoding.UTF8.GetString(b),
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
        bool x => x ? "1" : "0",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString() ?? "",
    };

    static byte[] ToBytes(object v) => v switch
    {
        byte[] b => b,
        Guid g => g.ToByteArray(),
        _ => Encoding.UTF8.GetBytes(ToText(v)),
    };
}
