// Stand-in for Microsoft SQL Server so that the library runs and is tested here (not the product's code).
// Value rules of T-SQL that SQLite lacks: date text, CONVERT/CAST with styles, '+' on text, date functions.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SqlServerStandIn
{
    /// <summary>
    /// Emulates T-SQL value rules over plain .NET values, keeping dates as text in the DateFormat
    /// form so that IsCanonicalDate can tell them apart from other strings. Add, ToText and
    /// ConvertTo treat such strings as dates, and ToDate parses them, other text, DateTime values
    /// and numbers taken as days after 1900-01-01. The DATEADD, DATEDIFF, DATEPART and DATENAME
    /// helpers first map the unit to one name through Unit and then work on the parsed DateTime.
    /// </summary>
    internal static class TSqlValues
    {
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        private static readonly DateTime Zero = new DateTime(1900, 1, 1);

        private static readonly Dictionary<int, string> Styles = new Dictionary<int, string>
        {
            { 1, "MM/dd/yy" }, { 101, "MM/dd/yyyy" }, { 2, "yy.MM.dd" }, { 102, "yyyy.MM.dd" },
            { 3, "dd/MM/yy" }, { 103, "dd/MM/yyyy" }, { 4, "dd.MM.yy" }, { 104, "dd.MM.yyyy" },
            { 5, "dd-MM-yy" }, { 105, "dd-MM-yyyy" }, { 6, "dd MMM yy" }, { 106, "dd MMM yyyy" },
            { 7, "MMM dd, yy" }, { 107, "MMM dd, yyyy" }, { 8, "HH:mm:ss" }, { 108, "HH:mm:ss" },
            { 10, "MM-dd-yy" }, { 110, "MM-dd-yyyy" }, { 11, "yy/MM/dd" }, { 111, "yyyy/MM/dd" },
            { 12, "yyMMdd" }, { 112, "yyyyMMdd" }, { 13, "dd MMM yyyy HH:mm:ss:fff" }, { 113, "dd MMM yyyy HH:mm:ss:fff" },
            { 14, "HH:mm:ss:fff" }, { 114, "HH:mm:ss:fff" }, { 20, "yyyy-MM-dd HH:mm:ss" }, { 120, "yyyy-MM-dd HH:mm:ss" },
            { 21, "yyyy-MM-dd HH:mm:ss.fff" }, { 121, "yyyy-MM-dd HH:mm:ss.fff" }, { 23, "yyyy-MM-dd" },
            { 126, "yyyy-MM-ddTHH:mm:ss.fff" }, { 127, "yyyy-MM-ddTHH:mm:ss.fff" }
        };

        private static readonly string[] DateFormats =
        {
            DateFormat, "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-dd", "yyyyMMdd", "yyyyMMdd HH:mm:ss",
            "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss.fffffff", "yyyy/MM/dd",
            "MM/dd/yyyy", "M/d/yyyy", "MM/dd/yyyy HH:mm:ss", "M/d/yyyy h:mm:ss tt", "dd MMM yyyy", "d MMM yyyy",
            "MMM d yyyy", "MMM d yyyy h:mmtt", "MMM d yyyy h:mm:ss:ffftt", "yyyy-MM"
        };

        public static bool IsNull(object v) => v == null || v is DBNull;

        public static bool IsCanonicalDate(object v)
        {
            string s = v as string;
            return s != null && s.Length == 23 && s[4] == '-' && s[7] == '-' && s[10] == ' ' && s[13] == ':' && s[19] == '.';
        }

        public static string Canon(DateTime d) => d.ToString(DateFormat, Inv);

        public static bool TryDate(string s, int style, out DateTime d)
        {
            s = s.Trim();
            d = Zero; // '' is 1900-01-01 in SQL Server
            if (s.Length == 0) return true;
            string f;
            if (style > 0 && Styles.TryGetValue(style, out f) && DateTime.TryParseExact(s, new string[] { f, f + " HH:mm:ss", f + " HH:mm:ss.fff" }, Inv, DateTimeStyles.AllowWhiteSpaces, out d))
                return true;
            return DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        public static DateTime ToDate(object v, int style = -1)
        {
            if (v is DateTime) return (DateTime)v;
            if (v is long || v is double) return Zero.AddDays(Convert.ToDouble(v));
            DateTime d;
            if (v is string && TryDate((string)v, style, out d)) return d;
            throw new FormatException("Conversion failed when converting date and/or time from character string.");
        }

        public static string FormatDate(DateTime d, int style)
        {
            string f;
            if (style == 126 || style == 127)
                return d.ToString(d.Millisecond == 0 ? "yyyy-MM-ddTHH:mm:ss" : "yyyy-MM-ddTHH:mm:ss.fff", Inv);
            if (Styles.TryGetValue(style, out f)) return d.ToString(f, Inv);
            string day = d.ToString("MMM", Inv) + " " + d.Day.ToString(Inv).PadLeft(2) + " " + d.ToString("yyyy", Inv) + " " + d.ToString("%h", Inv).PadLeft(2);
            if (style == 9 || style == 109) return day + d.ToString(":mm:ss:ffftt", Inv);
            return day + d.ToString(":mmtt", Inv);
        }

        public static string ToText(object v, int style = -1)
        {
            if (IsNull(v)) return null;
            if (v is DateTime) return FormatDate((DateTime)v, style < 0 ? 0 : style);
            if (IsCanonicalDate(v)) return FormatDate(ToDate(v), style < 0 ? 0 : style);
            // A float whose source type is unknown is written here with up to ten decimals,
            // whereas SQL Server writes a float as varchar in at most six significant digits, as
            // NumberText does.
            if (v is double) return ((double)v).ToString("0.##########", Inv);
            if (v is byte[]) return BitConverter.ToString((byte[])v).Replace("-", "");
            return Convert.ToString(v, Inv);
        }

        public static object Number(object v, string type)
        {
            string s = v as string;
            if (s == null) return v is bool ? ((bool)v ? 1L : 0L) : v;
            long l;
            double d;
            if (s.Trim().Length == 0) return 0L;
            if (long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l)) return l;
            if (double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d)) return d;
            throw new FormatException("Conversion failed when converting the varchar value '" + s + "' to data type " + type + ".");
        }

        public static double ToDouble(object v) => Convert.ToDouble(Number(v, "float"), Inv);

        public static long ToLong(object v)
        {
            object n = Number(v, "int");
            if (v is string && n is double) throw new FormatException("Conversion failed when converting the varchar value '" + v + "' to data type int.");
            return n is double ? (long)Math.Truncate((double)n) : Convert.ToInt64(n, Inv);
        }

        /// <summary>A type whose numbers are written as text in a form of their own (see NumberText).</summary>
        public static bool IsNumberType(string type)
        {
            string name = (type ?? "").Split('(')[0].Trim().ToUpperInvariant();
            return name == "DECIMAL" || name == "NUMERIC" || name.EndsWith("MONEY") || name == "FLOAT" || name == "REAL";
        }

        /// <summary>A number as SQL Server writes it as text from its type: DECIMAL(18,2) 1206 as 1206.00, MONEY with 2 decimals,
        /// FLOAT in at most 6 digits (4000, 1234.57, 1.23457e+006).</summary>
        public static string NumberText(object v, string from)
        {
            string name = from.Split('(')[0].Trim().ToUpperInvariant();
            int places = name.EndsWith("MONEY") ? 2 : TSqlTranslator.Scale(from);
            double d = ToDouble(v);
            if (places >= 0) return Math.Round(d, Math.Min(places, 15), MidpointRounding.AwayFromZero).ToString("F" + places, Inv);
            string g = d.ToString("G6", Inv);
            int e = g.IndexOf('E');
            return e < 0 ? g : g.Substring(0, e) + "e" + (g[e + 1] == '-' ? "-" : "+") + g.Substring(e + 2).PadLeft(3, '0');
        }

        /// <summary>CONVERT / CAST to a T-SQL type written as text, e.g. "VARCHAR(10)", "DECIMAL(18,2)"; from: the value's type, if known.</summary>
        public static object ConvertTo(string type, object v, int style, string from = null)
        {
            if (IsNull(v)) return null;
            string t = type.ToUpperInvariant();
            int p = t.IndexOf('(');
            string name = (p < 0 ? t : t.Substring(0, p)).Trim();
            string[] args = p < 0 ? new string[0] : t.Substring(p + 1).TrimEnd(')').Split(',');
            switch (name)
            {
                case "CHAR": case "NCHAR": case "VARCHAR": case "NVARCHAR": case "TEXT": case "NTEXT": case "SYSNAME":
                case "UNIQUEIDENTIFIER": case "XML":
                    // varbinary to text: its bytes read as characters (style 1 / 2: as hex digits)
                    string s = (v is double || v is long) && style == 1 ? Convert.ToDouble(v, Inv).ToString("#,0.00", Inv) // money style 1
                        : (v is double || v is long) && IsNumberType(from) ? NumberText(v, from)
                        : !(v is byte[]) || style == 1 || style == 2 ? ToText(v, style)
                        : (name.StartsWith("N") ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8).GetString((byte[])v);
                    if (v is byte[] && style == 1) s = "0x" + s;
                    int len = args.Length == 0 ? (name.EndsWith("TEXT") ? -1 : 30) : (args[0].Trim() == "MAX" ? -1 : int.Parse(args[0], Inv));
                    if (len > 0 && s.Length > len) s = s.Substring(0, len);
                    if (len > 0 && (name == "CHAR" || name == "NCHAR")) s = s.PadRight(len);
                    return s;
                case "INT": case "BIGINT": case "SMALLINT": case "TINYINT":
                    // Unlike SQL Server, which raises an arithmetic overflow when the value does
                    // not fit INT, SMALLINT or TINYINT, this stub returns the long for all four
                    // types with no range check.
                    return ToLong(v);
                case "BIT":
                    string b = v as string;
                    if (b != null && (b.Equals("true", StringComparison.OrdinalIgnoreCase) || b.Equals("false", StringComparison.OrdinalIgnoreCase)))
                        return b.Length == 4 ? 1L : 0L;
                    return ToDouble(v) != 0 ? 1L : 0L;
                case "DECIMAL": case "NUMERIC": case "MONEY": case "SMALLMONEY":
                    int scale = args.Length > 1 ? int.Parse(args[1], Inv) : (name.EndsWith("MONEY") ? 4 : 0);
                    return Math.Round(ToDouble(v), scale, MidpointRounding.AwayFromZero);
                case "FLOAT": case "REAL":
                    return ToDouble(v);
                case "DATE":
                    return Canon(ToDate(v, style).Date);
                case "DATETIME": case "SMALLDATETIME": case "DATETIME2": case "DATETIMEOFFSET":
                    return Canon(ToDate(v, style));
                default:
                    return v;
            }
        }

        /// <summary>T-SQL '+' (sign 1) and '-' (sign -1): joins text, adds numbers (text converted), adds days to a date.</summary>
        public static object Add(object a, object b, int sign)
        {
            if (IsNull(a) || IsNull(b)) return null;
            if (sign > 0 && a is string && b is string) return (string)a + (string)b;
            if (sign < 0 && IsCanonicalDate(a) && IsCanonicalDate(b)) return Canon(Zero + (ToDate(a) - ToDate(b)));
            if (IsCanonicalDate(a)) return Canon(ToDate(a).AddDays(sign * ToDouble(b)));
            if (sign > 0 && IsCanonicalDate(b)) return Canon(ToDate(b).AddDays(ToDouble(a)));
            object x = Number(a, "int"), y = Number(b, "int");
            if (x is long && y is long) return (long)x + sign * (long)y;
            return Convert.ToDouble(x, Inv) + sign * Convert.ToDouble(y, Inv);
        }

        public static string Unit(object u)
        {
            switch (Convert.ToString(u, Inv).Trim('[', ']', '\'', ' ').ToLowerInvariant())
            {
                case "yy": case "yyyy": case "year": return "year";
                case "qq": case "q": case "quarter": return "quarter";
                case "mm": case "m": case "month": return "month";
                case "dy": case "y": case "dayofyear": return "dayofyear";
                case "dd": case "d": case "day": return "day";
                case "wk": case "ww": case "week": return "week";
                case "dw": case "w": case "weekday": return "weekday";
                case "hh": case "hour": return "hour";
                case "mi": case "n": case "minute": return "minute";
                case "ss": case "s": case "second": return "second";
                case "ms": case "millisecond": return "millisecond";
                // Date parts that SQL Server accepts but this stub leaves out, such as
                // microsecond, nanosecond or iso_week, throw here instead of giving a result.
                default: throw new ArgumentException("SQL Server stand-in: date part '" + u + "' is not emulated");
            }
        }

        public static object DateAdd(object unit, object n, object date)
        {
            if (IsNull(n) || IsNull(date)) return null;
            DateTime d = ToDate(date);
            int k = (int)Math.Truncate(ToDouble(n));
            switch (Unit(unit))
            {
                case "year": d = d.AddYears(k); break;
                case "quarter": d = d.AddMonths(3 * k); break;
                case "month": d = d.AddMonths(k); break;
                case "week": d = d.AddDays(7 * k); break;
                case "hour": d = d.AddHours(k); break;
                case "minute": d = d.AddMinutes(k); break;
                case "second": d = d.AddSeconds(k); break;
                case "millisecond": d = d.AddMilliseconds(k); break;
                default: d = d.AddDays(k); break;
            }
            return Canon(d);
        }

        public static object DateDiff(object unit, object from, object to)
        {
            if (IsNull(from) || IsNull(to)) return null;
            DateTime a = ToDate(from), b = ToDate(to);
            switch (Unit(unit))
            {
                case "year": return (long)(b.Year - a.Year);
                case "quarter": return (long)((b.Year * 4 + (b.Month - 1) / 3) - (a.Year * 4 + (a.Month - 1) / 3));
                case "month": return (long)((b.Year * 12 + b.Month) - (a.Year * 12 + a.Month));
                case "week": return (long)((b.Date.AddDays(-(int)b.DayOfWeek) - a.Date.AddDays(-(int)a.DayOfWeek)).Days / 7);
                case "hour": return (long)(Trunc(b, TimeSpan.TicksPerHour) - Trunc(a, TimeSpan.TicksPerHour)) / TimeSpan.TicksPerHour;
                case "minute": return (long)(Trunc(b, TimeSpan.TicksPerMinute) - Trunc(a, TimeSpan.TicksPerMinute)) / TimeSpan.TicksPerMinute;
                case "second": return (long)(Trunc(b, TimeSpan.TicksPerSecond) - Trunc(a, TimeSpan.TicksPerSecond)) / TimeSpan.TicksPerSecond;
                case "millisecond": return (long)(b - a).TotalMilliseconds;
                default: return (long)(b.Date - a.Date).Days;
            }
        }

        private static long Trunc(DateTime d, long ticks) => d.Ticks - d.Ticks % ticks;

        public static object DatePart(object unit, object date)
        {
            if (IsNull(date)) return null;
            DateTime d = ToDate(date);
            switch (Unit(unit))
            {
                case "year": return (long)d.Year;
                case "quarter": return (long)((d.Month - 1) / 3 + 1);
                case "month": return (long)d.Month;
                case "dayofyear": return (long)d.DayOfYear;
                // Week and weekday numbers here always take Sunday as the first day of the week,
                // which is SQL Server's default for us_english; SQL Server also follows SET
                // DATEFIRST, which this stub ignores.
                case "week": return (long)((d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1);
                case "weekday": return (long)d.DayOfWeek + 1;
                case "hour": return (long)d.Hour;
                case "minute": return (long)d.Minute;
                case "second": return (long)d.Second;
                case "millisecond": return (long)d.Millisecond;
                default: return (long)d.Day;
            }
        }

        public static object DateName(object unit, object date)
        {
            if (IsNull(date)) return null;
            string u = Unit(unit);
            // Month and weekday names are always English here, while SQL Server gives them in the
            // session's language.
            if (u == "month") return ToDate(date).ToString("MMMM", Inv);
            if (u == "weekday") return ToDate(date).DayOfWeek.ToString();
            return Convert.ToString(DatePart(unit, date), Inv);
        }
    }
}
