// Stand-in for Microsoft SQL Server so that the library runs and is tested here (not the product's code).
// The result sets of a command, read from SQLite and held in memory, with the .NET types that
// SqlDataReader would give (from the declared column types, else from the values).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;

namespace SqlServerStandIn
{
    internal sealed class ResultSet
    {
        public string[] Names;
        public string[] TypeNames;
        public Type[] Types;
        public List<object[]> Rows = new List<object[]>();

        /// <summary>declared: SQLite declared types (null for expressions); hints: T-SQL types the translator saw.</summary>
        public static ResultSet Build(string[] names, string[] declared, string[] hints, List<object[]> raw)
        {
            ResultSet rs = new ResultSet();
            int n = names.Length;
            rs.Names = names;
            rs.TypeNames = new string[n];
            rs.Types = new Type[n];
            for (int i = 0; i < n; i++)
            {
                string t = declared != null && declared[i] != null ? declared[i] : hints != null && i < hints.Length ? hints[i] : null;
                t = t == null ? null : t.ToUpperInvariant();
                rs.Types[i] = TypeOf(t) ?? Infer(raw, i, t == "INTEGER" ? typeof(int) : typeof(string));
                rs.TypeNames[i] = t ?? rs.Types[i].Name;
                int pad = 0;
                if (t != null && (t.StartsWith("CHAR(") || t.StartsWith("NCHAR("))) int.TryParse(t.Substring(t.IndexOf('(') + 1).TrimEnd(')'), out pad);
                foreach (object[] row in raw) row[i] = ConvertOut(row[i], rs.Types[i], pad);
            }
            rs.Rows = raw;
            return rs;
        }

        private static Type TypeOf(string t)
        {
            if (t == null) return null;
            string name = t.Split('(', ' ')[0];
            switch (name)
            {
                case "BIT": return typeof(bool);
                case "TINYINT": return typeof(byte);
                case "SMALLINT": return typeof(short);
                case "INT": return typeof(int);
                case "BIGINT": return typeof(long);
                case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY": return typeof(decimal);
                case "FLOAT": return typeof(double);
                case "REAL": return typeof(float);
                // TIME and DATETIMEOFFSET columns come back as DateTime here, whereas
                // SqlDataReader gives TimeSpan and DateTimeOffset for them.
                case "DATE": case "DATETIME": case "SMALLDATETIME": case "DATETIME2": case "DATETIMEOFFSET": case "TIME": return typeof(DateTime);
                // UNIQUEIDENTIFIER columns come back as strings here, and GetGuid parses that
                // text, whereas SqlDataReader gives a Guid.
                case "CHAR": case "NCHAR": case "VARCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME": case "UNIQUEIDENTIFIER": case "XML":
                    return typeof(string);
                case "BINARY": case "VARBINARY": case "IMAGE": case "TIMESTAMP": case "ROWVERSION": return typeof(byte[]);
                default: return null; // INTEGER / TEXT / REAL of SQLite itself: judged by the values
            }
        }

        private static Type Infer(List<object[]> rows, int i, Type none)
        {
            bool longs = false, doubles = false, strings = false, dates = true, blobs = false;
            long min = 0, max = 0;
            foreach (object[] row in rows)
            {
                object v = row[i];
                if (v is long) { longs = true; min = Math.Min(min, (long)v); max = Math.Max(max, (long)v); }
                else if (v is double) doubles = true;
                else if (v is string) { strings = true; dates = dates && TSqlValues.IsCanonicalDate(v); }
                else if (v is byte[]) blobs = true;
            }
            if (blobs) return typeof(byte[]);
            if (strings) return dates && !longs && !doubles ? typeof(DateTime) : typeof(string);
            if (doubles) return typeof(double);
            if (longs) return min >= int.MinValue && max <= int.MaxValue ? typeof(int) : typeof(long);
            return none;
        }

        private static object ConvertOut(object v, Type type, int pad)
        {
            if (TSqlValues.IsNull(v)) return DBNull.Value;
            CultureInfo inv = CultureInfo.InvariantCulture;
            if (type == typeof(string))
            {
                string s = v is string ? (string)v : TSqlValues.ToText(v);
                return pad > 0 ? s.PadRight(pad) : s;
            }
            if (type == typeof(DateTime)) return TSqlValues.ToDate(v);
            if (type == typeof(bool)) return TSqlValues.ConvertTo("BIT", v, -1).Equals(1L);
            if (type == typeof(byte[])) return v as byte[] ?? System.Text.Encoding.UTF8.GetBytes(TSqlValues.ToText(v));
            if (type == typeof(decimal)) return v is double ? System.Convert.ToDecimal((double)v) : System.Convert.ToDecimal(TSqlValues.Number(v, "numeric"), inv);
            return System.Convert.ChangeType(TSqlValues.Number(v, type.Name), type, inv);
        }
    }

    public class SqlServerStandInDataReader : DbDataReader
    {
        private readonly List<ResultSet> sets;
        private readonly int recordsAffected;
        private int setIndex;
        private int rowIndex = -1;
        private bool closed;

        internal SqlServerStandInDataReader(List<ResultSet> sets, int recordsAffected)
        {
            this.sets = sets;
            this.recordsAffected = recordsAffected;
        }

        private ResultSet Set => setIndex < sets.Count ? sets[setIndex] : null;

        private object[] Row
        {
            get
            {
                if (Set == null || rowIndex < 0 || rowIndex >= Set.Rows.Count) throw new InvalidOperationException("Invalid attempt to read when no data is present.");
                return Set.Rows[rowIndex];
            }
        }

        public override int FieldCount { get { return Set == null ? 0 : Set.Names.Length; } }
        public override bool HasRows { get { return Set != null && Set.Rows.Count > 0; } }
        public override bool IsClosed { get { return closed; } }
        public override int RecordsAffected { get { return recordsAffected; } }
        public override int Depth { get { return 0; } }
        public override object this[int ordinal] { get { return GetValue(ordinal); } }
        public override object this[string name] { get { return GetValue(GetOrdinal(name)); } }

        public override bool Read()
        {
            rowIndex = Set == null ? -1 : Math.Min(rowIndex + 1, Set.Rows.Count);
            return Set != null && rowIndex < Set.Rows.Count;
        }

        public override bool NextResult()
        {
            setIndex = Math.Min(setIndex + 1, sets.Count);
            rowIndex = -1;
            return setIndex < sets.Count;
        }

        /// <summary>
        /// Only sets the flag, so Read and the getters keep working afterwards, whereas
        /// SqlDataReader throws InvalidOperationException once closed.
        /// </summary>
        public override void Close() => closed = true;
        public override string GetName(int ordinal) { return Set.Names[ordinal]; }
        /// <summary>
        /// Gives the upper-cased declared type text or a .NET name such as Int32, whereas
        /// SqlDataReader gives a lower-case name such as int.
        /// </summary>
        public override string GetDataTypeName(int ordinal) { return Set.TypeNames[ordinal]; }
        public override Type GetFieldType(int ordinal) { return Set.Types[ordinal]; }
        public override object GetValue(int ordinal) { return Row[ordinal]; }
        public override bool IsDBNull(int ordinal) { return Row[ordinal] is DBNull; }

        public override int GetOrdinal(string name)
        {
            for (int i = 0; i < FieldCount; i++)
                if (string.Equals(Set.Names[i], name, StringComparison.OrdinalIgnoreCase)) return i;
            throw new IndexOutOfRangeException(name);
        }

        public override int GetValues(object[] values)
        {
            int n = Math.Min(values.Length, FieldCount);
            Array.Copy(Row, values, n);
            return n;
        }

        public override bool GetBoolean(int ordinal) { return (bool)GetValue(ordinal); }
        public override byte GetByte(int ordinal) { return System.Convert.ToByte(GetValue(ordinal)); }
        /// <summary>
        /// Takes the first character of the string, whereas SqlDataReader does not support GetChar
        /// and throws NotSupportedException.
        /// </summary>
        public override char GetChar(int ordinal) { return GetString(ordinal)[0]; }
        public override DateTime GetDateTime(int ordinal) { return (DateTime)GetValue(ordinal); }
        /// <summary>
        /// These getters convert with Convert, so GetInt32 on a long succeeds; SqlDataReader does
        /// no conversion and throws InvalidCastException instead.
        /// </summary>
        public override decimal GetDecimal(int ordinal) { return System.Convert.ToDecimal(GetValue(ordinal)); }
        public override double GetDouble(int ordinal) { return System.Convert.ToDouble(GetValue(ordinal)); }
        public override float GetFloat(int ordinal) { return System.Convert.ToSingle(GetValue(ordinal)); }
        public override Guid GetGuid(int ordinal) { return Guid.Parse(GetString(ordinal)); }
        public override short GetInt16(int ordinal) { return System.Convert.ToInt16(GetValue(ordinal)); }
        public override int GetInt32(int ordinal) { return System.Convert.ToInt32(GetValue(ordinal)); }
        public override long GetInt64(int ordinal) { return System.Convert.ToInt64(GetValue(ordinal)); }
        public override string GetString(int ordinal) { return (string)GetValue(ordinal); }

        /// <summary>
        /// Both throw here, whereas SqlDataReader reads byte and character ranges with them.
        /// </summary>
        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => throw new NotSupportedException();
        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => throw new NotSupportedException();

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        /// <summary>
        /// Like SqlDataReader without CommandBehavior.KeyInfo: no key or unique columns, every column nullable,
        /// so DataTable.Load adds no primary key and no NOT NULL constraint.
        /// </summary>
        public override DataTable GetSchemaTable()
        {
            if (Set == null) return null;
            DataTable t = new DataTable("SchemaTable");
            string[] names = { "ColumnName", "ColumnOrdinal", "ColumnSize", "DataType", "DataTypeName", "AllowDBNull", "IsKey", "IsUnique",
                "IsAutoIncrement", "IsReadOnly", "IsRowVersion", "IsLong", "IsExpression", "IsHidden", "BaseColumnName" };
            Type[] types = { typeof(string), typeof(int), typeof(int), typeof(Type), typeof(string) };
            for (int c = 0; c < names.Length; c++) t.Columns.Add(names[c], c < types.Length ? types[c] : c == names.Length - 1 ? typeof(string) : typeof(bool));
            // ColumnSize is -1 for every column, and columns such as NumericPrecision,
            // NumericScale and BaseTableName are absent, unlike SqlDataReader's schema table.
            for (int i = 0; i < FieldCount; i++)
                t.Rows.Add(Set.Names[i], i, -1, Set.Types[i], Set.TypeNames[i], true, false, false, false, false, false, false, false, false, Set.Names[i]);
            return t;
        }
    }
}
