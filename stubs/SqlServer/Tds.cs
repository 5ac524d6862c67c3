// Stand-in for SQL Server (which can't be had here): the TDS tokens it answers with, and the
// typed values (RPC parameters) it reads. Column types are one letter: i int, l bigint, b bit,
// g uniqueidentifier, d datetime, f float, s nvarchar(max), x varbinary(max).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    public class Tds
    {
        static readonly byte[] collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime epoch = new DateTime(1900, 1, 1);
        readonly MemoryStream data = new MemoryStream();
        readonly BinaryWriter w;

        public Tds()
        {
            w = new BinaryWriter(data);
        }

        public byte[] bytes()
        {
            return data.ToArray();
        }

        public void b(int v) { w.Write((byte)v); }
        public void u16(int v) { w.Write((ushort)v); }
        public void u32(long v) { w.Write((uint)v); }
        public void u64(long v) { w.Write(v); }
        public void raw(byte[] v) { w.Write(v); }

        public void bvarchar(string s)
        {
            b(s.Length);
            raw(Encoding.Unicode.GetBytes(s));
        }

        public void done(int token, int status, int curCmd, long count)
        {
            b(token);
            u16(status);
            u16(curCmd);
            u64(count);
        }

        public void error(int number, string message)
        {
            b(0xAA);
            u16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + 2 * 9 + 1 + 4);
            u32(number);
            b(1);
            b(16);
            u16(message.Length);
            raw(Encoding.Unicode.GetBytes(message));
            bvarchar("SQLSERVER");
            bvarchar("");
            u32(1);
        }

        public void envChange(int type, string value, string old)
        {
            b(0xE3);
            u16(3 + 2 * (value.Length + old.Length));
            b(type);
            bvarchar(value);
            bvarchar(old);
        }

        public void loginAck()
        {
            env7Collation();
            string name = "Microsoft SQL Server";
            b(0xAD);
            u16(1 + 4 + 1 + 2 * name.Length + 4);
            b(1);
            raw(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            bvarchar(name);
            raw(new byte[] { 11, 0, 0x0C, 0x38 });
        }

        void env7Collation()
        {
            b(0xE3);
            u16(1 + 1 + 5 + 1);
            b(7);
            b(5);
            raw(collation);
            b(0);
        }

        /// <summary>
        /// The type of a result column: from its declared type, else from the values it holds.
        /// </summary>
        public static char typeOf(string declared, IEnumerable<object> values)
        {
            string t = (declared ?? "").ToLowerInvariant();
            if (t.Contains("bigint")) return 'l';
            if (t.Contains("int")) return 'i';
            if (t.StartsWith("bit")) return 'b';
            if (t.StartsWith("uniqueidentifier")) return 'g';
            if (t.Contains("date") || t.Contains("time")) return 'd';
            if (t.Contains("float") || t.Contains("real") || t.Contains("double") || t.Contains("dec") || t.Contains("numeric") || t.Contains("money")) return 'f';
            if (t.Contains("binary") || t.Contains("image") || t.Contains("blob")) return 'x';
            if (t != "") return 's';
            List<object> present = values.Where(v => v != null && v != DBNull.Value).ToList();
            if (present.Count > 0 && present.All(v => v is string && Regex.IsMatch((string)v, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d(\.\d+)?$"))) return 'd';
            if (present.Count == 0 || present.Any(v => v is string)) return 's';
            if (present.All(v => v is long || v is int || v is bool))
                return present.All(v => Convert.ToInt64(v) >= int.MinValue && Convert.ToInt64(v) <= int.MaxValue) ? 'i' : 'l';
            if (present.All(v => v is byte[])) return 'x';
            if (present.All(v => v is Guid)) return 'g';
            if (present.All(v => v is DateTime)) return 'd';
            return present.All(v => v is IConvertible && !(v is DateTime)) ? 'f' : 's';
        }

        void typeInfo(char t)
        {
            switch (t)
            {
                case 'i': b(0x26); b(4); break;
                case 'l': b(0x26); b(8); break;
                case 'b': b(0x68); b(1); break;
                case 'g': b(0x24); b(16); break;
                case 'd': b(0x6F); b(8); break;
                case 'f': b(0x6D); b(8); break;
                case 'x': b(0xA5); u16(0xFFFF); break;
                default: b(0xE7); u16(0xFFFF); raw(collation); break;
            }
        }

        public void columns(string[] names, char[] types)
        {
            b(0x81);
            u16(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                u32(0);
                u16(0x0001);
                typeInfo(types[i]);
                bvarchar(names[i]);
            }
        }

        public void row(char[] types, object[] values)
        {
            b(0xD1);
            for (int i = 0; i < types.Length; i++)
            {
                object v = values[i];
                char t = types[i];
                if (v == null || v == DBNull.Value)
                {
                    if (t == 's' || t == 'x')
                        u64(-1);
                    else
                        b(0);
                    continue;
                }
                switch (t)
                {
                    case 'i': b(4); w.Write(Convert.ToInt32(v)); break;
                    case 'l': b(8); w.Write(Convert.ToInt64(v)); break;
                    case 'b': b(1); b(v is bool ? ((bool)v ? 1 : 0) : Convert.ToInt64(v) != 0 ? 1 : 0); break;
                    case 'g': b(16); raw(v is Guid ? ((Guid)v).ToByteArray() : Guid.Parse(v.ToString()).ToByteArray()); break;
                    case 'f': b(8); w.Write(Convert.ToDouble(v, CultureInfo.InvariantCulture)); break;
                    case 'd':
                        DateTime d = v is DateTime ? (DateTime)v : DateTime.Parse(v.ToString(), CultureInfo.InvariantCulture);
                        b(8);
                        w.Write((d.Date - epoch).Days);
                        u32(Math.Min((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 0.3), 25919999));
                        break;
                    default:
                        byte[] bytes = t == 'x' ? (v as byte[] ?? Encoding.UTF8.GetBytes(v.ToString()))
                            : Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                        u64(bytes.Length);
                        if (bytes.Length > 0)
                        {
                            u32(bytes.Length);
                            raw(bytes);
                        }
                        u32(0);
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Reads a TDS message: little-endian numbers, UTF-16 text, and typed values.
    /// </summary>
    public class TdsReader
    {
        public readonly byte[] d;
        public int p;

        public TdsReader(byte[] data, int position)
        {
            d = data;
            p = position;
        }

        public int u8() { return d[p++]; }
        public int u16() { p += 2; return BitConverter.ToUInt16(d, p - 2); }
        public int i32() { p += 4; return BitConverter.ToInt32(d, p - 4); }
        public bool more { get { return p < d.Length; } }

        public byte[] take(int n)
        {
            byte[] result = new byte[n];
            Array.Copy(d, p, result, 0, n);
            p += n;
            return result;
        }

        public string text(int chars)
        {
            return Encoding.Unicode.GetString(take(chars * 2));
        }

        byte[] plp()
        {
            long total = BitConverter.ToInt64(take(8), 0);
            if (total == -1)
                return null;
            MemoryStream result = new MemoryStream();
            for (int n = i32(); n != 0; n = i32())
                result.Write(take(n), 0, n);
            return result.ToArray();
        }

        static long le(byte[] b, int from, int n)
        {
            long v = 0;
            for (int i = n - 1; i >= 0; i--)
                v = v << 8 | b[from + i];
            return v;
        }

        public object value()
        {
            int type = u8();
            if (type == 0xE7 || type == 0xA7 || type == 0xEF || type == 0xAF || type == 0xA5 || type == 0xAD)
            {
                int max = u16();
                bool text = type != 0xA5 && type != 0xAD;
                if (text)
                    p += 5;
                byte[] b = max == 0xFFFF ? plp() : null;
                if (max != 0xFFFF)
                {
                    int n = u16();
                    b = n == 0xFFFF ? null : take(n);
                }
                if (b == null)
                    return DBNull.Value;
                if (!text)
                    return b;
                return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.GetEncoding(28591).GetString(b);
            }
            int scale = 0;
            if (type == 0x6A || type == 0x6C)
            {
                u8();
                u8();
                scale = u8();
            }
            else if (type == 0x2A)
                scale = u8();
            else if (type != 0x28)
                u8();
            int len = u8();
            if (len == 0)
                return DBNull.Value;
            byte[] v = take(len);
            switch (type)
            {
                case 0x26: return len == 8 ? BitConverter.ToInt64(v, 0) : le(v, 0, len);
                case 0x68: return v[0] != 0;
                case 0x6D: return len == 4 ? BitConverter.ToSingle(v, 0) : BitConverter.ToDouble(v, 0);
                case 0x6E: return (len == 4 ? BitConverter.ToInt32(v, 0) : (long)BitConverter.ToInt32(v, 0) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m;
                case 0x24: return new Guid(v);
                case 0x6F:
                    return len == 4 ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v, 0)).AddMinutes(BitConverter.ToUInt16(v, 2))
                        : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) / 0.3));
                case 0x6A:
                case 0x6C:
                    byte[] m = new byte[16];
                    Array.Copy(v, 1, m, 0, len - 1);
                    return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), v[0] == 0, (byte)scale);
                case 0x28: return new DateTime(le(v, 0, 3) * TimeSpan.TicksPerDay);
                case 0x2A:
                    return new DateTime(le(v, len - 3, 3) * TimeSpan.TicksPerDay + le(v, 0, len - 3) * (long)Math.Pow(10, 7 - scale));
            }
            throw new SqlError(8016, "Parameter type 0x" + type.ToString("X2") + " is not supported.");
        }
    }
}
