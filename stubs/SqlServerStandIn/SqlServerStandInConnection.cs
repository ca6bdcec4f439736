// Stand-in for Microsoft SQL Server so that the library runs and is tested here (not the product's code).
// An in-memory SQLite database that takes T-SQL: tables live in an attached database named dbo, so that
// both dbo.X and X find them; #temp tables and table variables live in SQLite's temp schema.
using System;
using System.Data;
using System.Data.Common;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    public class SqlServerStandInConnection : SqliteConnection
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        // The symmetric keys that the database opens for the session (ENCRYPTBYKEY / DECRYPTBYKEY): the stand-in
        // holds one AES key per key name, made at random when first named, for as long as the process runs.
        private static readonly Dictionary<Guid, byte[]> Keys = new Dictionary<Guid, byte[]>();

        /// <summary>The functions that CREATE FUNCTION made in the database, by name.</summary>
        internal readonly Dictionary<string, CreateFunctionStatement> Functions = new Dictionary<string, CreateFunctionStatement>(StringComparer.OrdinalIgnoreCase);

        /// <summary>The transaction of the command that runs: the statements of a scalar function that it calls run in it.</summary>
        internal SqliteTransaction ActiveTransaction;

        /// <summary>ERROR_MESSAGE(): the message of the error that the innermost CATCH block took.</summary>
        internal string ErrorMessage;

        private static Guid KeyGuid(string name)
        {
            Guid id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(name.ToUpperInvariant())));
            lock (Keys)
                if (!Keys.ContainsKey(id)) Keys[id] = RandomNumberGenerator.GetBytes(32);
            return id;
        }

        /// <summary>ENCRYPTBYKEY: the key's GUID, a random IV, then the text's bytes in AES-CBC.</summary>
        private static object EncryptByKey(object guid, object value)
        {
            byte[] key;
            Guid id;
            if (N(guid) || N(value) || !Guid.TryParse(S(guid), out id)) return null;
            lock (Keys)
                if (!Keys.TryGetValue(id, out key)) return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                byte[] plain = value is byte[] ? (byte[])value : Encoding.UTF8.GetBytes(S(value));
                return id.ToByteArray().Concat(aes.IV).Concat(aes.EncryptCbc(plain, aes.IV)).ToArray();
            }
        }

        /// <summary>DECRYPTBYKEY: the bytes that were encrypted, or NULL when the value is no such cipher text.</summary>
        private static object DecryptByKey(object cipher)
        {
            byte[] c = cipher as byte[], key;
            if (c == null || c.Length < 48) return null;
            lock (Keys)
                if (!Keys.TryGetValue(new Guid(c.Take(16).ToArray()), out key)) return null;
            using (Aes aes = Aes.Create())
            {
                aes.Key = key;
                try { return aes.DecryptCbc(c.Skip(32).ToArray(), c.Skip(16).Take(16).ToArray()); }
                catch (CryptographicException) { return null; }
            }
        }

        public SqlServerStandInConnection() : base("Data Source=:memory:;Pooling=False")
        {
            RegisterFunctions();
            Open();
        }

        public override void Open()
        {
            if (State == ConnectionState.Open) return;
            base.Open();
            using (SqliteCommand cmd = base.CreateCommand())
            {
                cmd.CommandText = "ATTACH DATABASE ':memory:' AS dbo";
                cmd.ExecuteNonQuery();
            }
        }

        public new SqlServerStandInCommand CreateCommand()
        {
            SqlServerStandInCommand cmd = new SqlServerStandInCommand();
            cmd.Connection = this;
            return cmd;
        }

        protected override DbCommand CreateDbCommand() => CreateCommand();
        private static bool N(object v) => TSqlValues.IsNull(v);
        private static string S(object v) => TSqlValues.ToText(v);
        private static int I(object v) => (int)TSqlValues.ToLong(v);
        private void Reg(string name, Func<object[], object> f) => CreateFunction<object>(name, f, true);

        private void RegisterFunctions()
        {
            // Same text, case-insensitive, trailing spaces ignored: SQL Server's default for = on text columns.
            CreateCollation("tsql_ci", (a, b) => string.Compare(a.TrimEnd(' '), b.TrimEnd(' '), StringComparison.OrdinalIgnoreCase));
            CreateCollation("tsql_date", (a, b) =>
            {
                DateTime x, y;
                if (a.Length != 23 || b.Length != 23)
                    if (TSqlValues.TryDate(a, -1, out x) && TSqlValues.TryDate(b, -1, out y)) return x.CompareTo(y);
                return string.CompareOrdinal(a, b);
            });
            // dbo.F(..): a scalar function of the database, run from its definition (see StandInBatch.Call).
            CreateFunction<object>("tsql_udf", a => StandInBatch.Call(this, S(a[0]), a.Skip(1).ToArray()), false);
            Reg("getdate", a => TSqlValues.Canon(DateTime.Now));
            CreateFunction<object>("error_message", a => ErrorMessage, false);
            Reg("year", a => N(a[0]) ? null : (object)(long)TSqlValues.ToDate(a[0]).Year);
            Reg("month", a => N(a[0]) ? null : (object)(long)TSqlValues.ToDate(a[0]).Month);
            Reg("day", a => N(a[0]) ? null : (object)(long)TSqlValues.ToDate(a[0]).Day);
            Reg("dateadd", a => TSqlValues.DateAdd(a[0], a[1], a[2]));
            Reg("datediff", a => TSqlValues.DateDiff(a[0], a[1], a[2]));
            Reg("datepart", a => TSqlValues.DatePart(a[0], a[1]));
            Reg("datename", a => TSqlValues.DateName(a[0], a[1]));
            Reg("len", a => N(a[0]) ? null : (object)(long)S(a[0]).TrimEnd(' ').Length);
            Reg("datalength", a => N(a[0]) ? null : (object)(long)(a[0] is byte[] ? ((byte[])a[0]).Length : S(a[0]).Length));
            Reg("left", a => N(a[0]) || N(a[1]) ? null : S(a[0]).Substring(0, Math.Min(I(a[1]), S(a[0]).Length)));
            Reg("right", a =>
            {
                if (N(a[0]) || N(a[1])) return null;
                string s = S(a[0]);
                return s.Substring(s.Length - Math.Min(I(a[1]), s.Length));
            });
            Reg("charindex", a =>
            {
                if (N(a[0]) || N(a[1])) return null;
                int start = a.Length > 2 && !N(a[2]) ? Math.Max(I(a[2]) - 1, 0) : 0;
                string s = S(a[1]);
                return start > s.Length ? 0L : (long)(s.IndexOf(S(a[0]), start, StringComparison.OrdinalIgnoreCase) + 1);
            });
            // A negative count gives an empty string here, where SQL Server's REPLICATE gives
            // NULL; SPACE below does the same.
            Reg("replicate", a => N(a[0]) || N(a[1]) ? null : new StringBuilder().Insert(0, S(a[0]), Math.Max(I(a[1]), 0)).ToString());
            // Any length is bracketed here, where SQL Server's QUOTENAME gives NULL for input over
            // 128 characters.
            Reg("quotename", a => N(a[0]) ? null : "[" + S(a[0]).Replace("]", "]]") + "]");
            Reg("space", a => N(a[0]) ? null : new string(' ', Math.Max(I(a[0]), 0)));
            Reg("str", a =>
            {
                if (N(a[0])) return null;
                int len = a.Length > 1 ? I(a[1]) : 10, dec = a.Length > 2 ? I(a[2]) : 0;
                string s = Math.Round(TSqlValues.ToDouble(a[0]), dec, MidpointRounding.AwayFromZero).ToString("F" + dec, Inv);
                return s.Length > len ? new string('*', len) : s.PadLeft(len);
            });
            CreateFunction<object, object, object, object>("replace", (s, f, r) =>
                N(s) || N(f) || N(r) ? null : (S(f).Length == 0 ? S(s) : S(s).Replace(S(f), S(r), StringComparison.OrdinalIgnoreCase)), true);
            Func<object, object, object> format = (v, f) =>
            {
                if (N(v) || N(f)) return null;
                CultureInfo us = CultureInfo.GetCultureInfo("en-US");
                if (TSqlValues.IsCanonicalDate(v)) return TSqlValues.ToDate(v).ToString(S(f), us);
                object n = TSqlValues.Number(v, "float");
                return n is long ? ((long)n).ToString(S(f), us) : ((double)n).ToString(S(f), us);
            };
            CreateFunction<object, object, object>("format", format, true);
            CreateFunction<object, object, object, object>("format", (v, f, c) => format(v, f), true);
            CreateFunction<object, object, object, object>("round", (v, d, t) =>
            {
                if (N(v) || N(d)) return null;
                double x = TSqlValues.ToDouble(v), p = Math.Pow(10, I(d));
                return !N(t) && I(t) != 0 ? Math.Truncate(x * p) / p : Math.Round(x * p, MidpointRounding.AwayFromZero) / p;
            }, true);
            Reg("stuff", a =>
            {
                if (N(a[0]) || N(a[1]) || N(a[2])) return null;
                string s = S(a[0]);
                int start = I(a[1]) - 1, len = I(a[2]);
                if (start < 0 || start >= s.Length || len < 0) return null;
                return s.Substring(0, start) + (N(a[3]) ? "" : S(a[3])) + s.Substring(Math.Min(start + len, s.Length));
            });
            // FOR XML PATH(''): text in XML escapes, as it appears in the joined string.
            Reg("tsql_xml", a => N(a[0]) ? null : S(a[0]).Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;"));
            Reg("key_guid", a => N(a[0]) ? null : KeyGuid(S(a[0])).ToString().ToUpperInvariant());
            Reg("encryptbykey", a => EncryptByKey(a[0], a[1]));
            Reg("decryptbykey", a => DecryptByKey(a[0]));
            // OBJECT_ID's argument: 'tempdb..#t', 'dbo.T', '[T]' name #t, T, T.
            Reg("tsql_objname", a => N(a[0]) ? null : S(a[0]).Substring(S(a[0]).LastIndexOf('.') + 1).Trim('[', ']', ' '));
            // tsql_as(v, other): text v compared with a number other is read as a number, as SQL Server does.
            Reg("tsql_as", a =>
            {
                double d;
                if (!(a[0] is string) || !(a[1] is long || a[1] is double)) return a[0];
                if (((string)a[0]).Equals("true", StringComparison.OrdinalIgnoreCase)) return 1L; // bit = 'True'
                if (((string)a[0]).Equals("false", StringComparison.OrdinalIgnoreCase)) return 0L;
                if (!double.TryParse(((string)a[0]).Trim(), NumberStyles.Float, Inv, out d)) return a[0];
                return TSqlValues.Number(a[0], "int");
            });
            Reg("tsql_add", a => TSqlValues.Add(a[0], a[1], 1));
            Reg("tsql_sub", a => TSqlValues.Add(a[0], a[1], -1));
            Reg("tsql_convert", a => TSqlValues.ConvertTo((string)a[0], a[1], a.Length > 2 && !N(a[2]) ? I(a[2]) : -1, a.Length > 3 ? S(a[3]) : null));
            Reg("tsql_dt", a =>
            {
                DateTime d;
                if (a[0] is string && !TSqlValues.IsCanonicalDate(a[0]) && TSqlValues.TryDate((string)a[0], -1, out d)) return TSqlValues.Canon(d);
                return a[0];
            });
            // For INFORMATION_SCHEMA.COLUMNS: a declared type such as "NVARCHAR(50)" or "DATETIME TEXT".
            Reg("tsql_typename", a =>
            {
                string t = (S(a[0]) ?? "").ToLowerInvariant();
                t = t.Split('(', ' ')[0];
                return t == "integer" ? "int" : t;
            });
            Reg("tsql_typelen", a =>
            {
                string t = (S(a[0]) ?? "").ToUpperInvariant();
                int p = t.IndexOf('(');
                if (p < 0 || (!t.Contains("CHAR") && !t.Contains("BINARY"))) return null;
                string n = t.Substring(p + 1).TrimEnd(')').Split(',')[0].Trim();
                return n == "MAX" ? -1L : (object)long.Parse(n, Inv);
            });
        }
    }
}
