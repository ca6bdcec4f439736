// Stand-in for Microsoft SQL Server so that the library runs and is tested here (not the product's code).
// Turns parsed T-SQL into SQLite SQL: a fragment is rendered as its own source text, with the rewritten
// fragments inside it put in place, so untouched SQL passes through verbatim.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    internal sealed class TSqlTranslator : TSqlFragmentVisitor
    {
        private sealed class Repl
        {
            public int First;
            public int Last;
            public Func<string> Render;
        }

        /// <summary>
        /// INFORMATION_SCHEMA.TABLES here puts 'dbo' in TABLE_CATALOG, where SQL Server gives the
        /// database's name, and it lists only the main schema's tables and views.
        /// </summary>
        private const string InfoTables = "SELECT 'dbo' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, name COLLATE tsql_ci AS TABLE_NAME, "
            + "CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END COLLATE tsql_ci AS TABLE_TYPE "
            + "FROM dbo.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'";
        private const string InfoColumns = "SELECT 'dbo' AS TABLE_CATALOG, 'dbo' AS TABLE_SCHEMA, m.name COLLATE tsql_ci AS TABLE_NAME, "
            + "p.name COLLATE tsql_ci AS COLUMN_NAME, p.cid + 1 AS ORDINAL_POSITION, p.dflt_value AS COLUMN_DEFAULT, "
            + "CASE WHEN p.[notnull] THEN 'NO' ELSE 'YES' END AS IS_NULLABLE, tsql_typename(p.type) COLLATE tsql_ci AS DATA_TYPE, "
            + "tsql_typelen(p.type) AS CHARACTER_MAXIMUM_LENGTH FROM dbo.sqlite_master m, pragma_table_info(m.name, 'dbo') p "
            + "WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%'";

        // sys.objects, sys.tables, sys.columns: an object's id is its rowid in SQLite's catalogue (a #temp table's is negative).
        private const string SysObjects = "SELECT rowid AS object_id, name COLLATE tsql_ci AS name, 1 AS schema_id, "
            + "CASE type WHEN 'view' THEN 'V' ELSE 'U' END AS type, CASE type WHEN 'view' THEN 'VIEW' ELSE 'USER_TABLE' END AS type_desc "
            + "FROM dbo.sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%'";
        private const string TempObjects = "SELECT -rowid AS object_id, name COLLATE tsql_ci AS name FROM temp.sqlite_master WHERE type = 'table'";
        /// <summary>
        /// sys.columns here has five columns, and is_identity is 1 for an INTEGER primary key. SQL
        /// Server's view has many more columns, such as system_type_id and max_length, and marks
        /// only true identity columns.
        /// </summary>
        private const string SysColumns = "SELECT m.rowid AS object_id, p.name COLLATE tsql_ci AS name, p.cid + 1 AS column_id, "
            + "CASE WHEN p.[notnull] THEN 0 ELSE 1 END AS is_nullable, CASE WHEN p.type = 'INTEGER' AND p.pk = 1 THEN 1 ELSE 0 END AS is_identity "
            + "FROM dbo.sqlite_master m, pragma_table_info(m.name, 'dbo') p WHERE m.type IN ('table', 'view') AND m.name NOT LIKE 'sqlite%'";

        private readonly IList<TSqlParserToken> toks;
        private readonly Dictionary<int, List<Repl>> starts = new Dictionary<int, List<Repl>>();
        private readonly HashSet<Repl> active = new HashSet<Repl>();
        private readonly HashSet<Identifier> plain = new HashSet<Identifier>();
        private readonly HashSet<OutputClause> returning = new HashSet<OutputClause>();
        private readonly HashSet<ScalarExpression> wrapped = new HashSet<ScalarExpression>();
        private readonly HashSet<ColumnReferenceExpression> claimed = new HashSet<ColumnReferenceExpression>();

        private readonly Func<string, List<string>> tableColumns;
        private readonly Func<string, string, string> columnType;
        private readonly Dictionary<string, string> varTypes;
        private readonly IDictionary<string, CreateFunctionStatement> functions;
        private readonly Dictionary<string, string> arguments;
        private readonly List<NamedTableReference> named = new List<NamedTableReference>();
        private readonly Dictionary<string, string> columnTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>A PIVOT's columns and a query of the value column they take their type from.</summary>
        public readonly Dictionary<string, string> PivotCells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>tableColumns: the column names of a table (or #temp table / table variable) that exists;
        /// columnType: the declared T-SQL type of a table's column; varTypes: the types of the variables and parameters;
        /// functions: the database's functions by name; arguments: the SQL that stands for an inline function's parameters.</summary>
        public TSqlTranslator(TSqlFragment script, Func<string, List<string>> tableColumns, Func<string, string, string> columnType, Dictionary<string, string> varTypes,
            IDictionary<string, CreateFunctionStatement> functions, Dictionary<string, string> arguments = null)
        {
            this.functions = functions;
            this.arguments = arguments;
            this.tableColumns = tableColumns;
            this.columnType = (t, c) =>
            {
                string type;
                if (!columnTypes.TryGetValue(t + "." + c, out type)) columnTypes[t + "." + c] = type = columnType(t, c);
                return type;
            };
            this.varTypes = varTypes;
            toks = script.ScriptTokenStream;
            script.Accept(this);
        }

        public static NotSupportedException NotEmulated(string what) => new NotSupportedException("SQL Server stand-in: " + what + " is not emulated");
        public static string Br(string name) => name.Contains("]") ? "`" + name.Replace("`", "``") + "`" : "[" + name + "]";

        /// <summary>SQLite parameter name of a T-SQL variable or parameter: T-SQL names are case-insensitive.</summary>
        public static string Var(string name) => "@" + name.TrimStart('@', ':', '$').ToLowerInvariant();
        private void Add(TSqlFragment f, Func<string> render) => Add(f.FirstTokenIndex, f.LastTokenIndex, render);

        private void Add(int first, int last, Func<string> render)
        {
            List<Repl> list;
            if (!starts.TryGetValue(first, out list)) starts[first] = list = new List<Repl>();
            list.Add(new Repl { First = first, Last = last, Render = render });
        }

        public string Render(TSqlFragment f) => f == null ? "" : RenderRange(f.FirstTokenIndex, f.LastTokenIndex);
        /// <summary>A condition of IF / WHILE: ScriptDom leaves the EXISTS keyword of IF EXISTS (...) out of its tokens.</summary>
        public string Condition(BooleanExpression e)
        {
            int i = e.FirstTokenIndex - 1;
            while (i >= 0 && (toks[i].TokenType == TSqlTokenType.WhiteSpace || toks[i].TokenType == TSqlTokenType.MultilineComment || toks[i].TokenType == TSqlTokenType.SingleLineComment)) i--;
            return (i >= 0 && toks[i].TokenType == TSqlTokenType.Exists ? "EXISTS " : "") + Render(e);
        }

        public string Statement(TSqlStatement s) => Render(s).Trim().TrimEnd(';');

        private string RenderRange(int a, int b)
        {
            StringBuilder sb = new StringBuilder();
            int i = a;
            while (i <= b)
            {
                Repl best = null;
                List<Repl> list;
                if (starts.TryGetValue(i, out list))
                    foreach (Repl r in list)
                        if (r.Last <= b && !active.Contains(r) && (best == null || r.Last > best.Last)) best = r;
                if (best == null)
                {
                    Append(sb, toks[i].Text);
                    i++;
                    continue;
                }
                active.Add(best);
                try { Append(sb, best.Render()); }
                finally { active.Remove(best); }
                i = best.Last + 1;
            }
            return sb.ToString();
        }

        /// <summary>T-SQL reads "!=0AND" as "0 AND"; SQLite needs the space.</summary>
        private static void Append(StringBuilder sb, string text)
        {
            if (sb.Length > 0 && char.IsDigit(sb[sb.Length - 1]) && text.Length > 0 && char.IsLetter(text[0])) sb.Append(' ');
            sb.Append(text);
        }

        private string Raw(TSqlFragment f) => string.Concat(toks.Skip(f.FirstTokenIndex).Take(f.LastTokenIndex - f.FirstTokenIndex + 1).Select(t => t.Text));
        private string Args(IList<ScalarExpression> args, int from) => string.Join(", ", args.Skip(from).Select(a => Render(a)));

        public static string TypeText(DataTypeReference t)
        {
            string name = t.Name.BaseIdentifier.Value.ToUpperInvariant().Replace("INTEGER", "INT");
            ParameterizedDataTypeReference p = t as ParameterizedDataTypeReference;
            if (p == null || p.Parameters.Count == 0) return name;
            return name + "(" + string.Join(",", p.Parameters.Select(x => x.Value.ToUpperInvariant())) + ")";
        }

        // ---- what changes inside statements ----

        public override void Visit(Identifier node)
        {
            if (!plain.Contains(node)) Add(node, () => Br(node.Value.TrimEnd(' '))); // [AGE ] is column AGE
        }

        // A number compared with text: SQL Server converts the text to the number (type precedence), SQLite
        // only does so for a column of number affinity. Each side that is no column or literal goes through tsql_as,
        // and so does a column compared with a number (a text column's '5' is less than 21). What is compared with
        // a date expression (CONVERT(DATE, ..), DATEADD, ..) is read as a date, through tsql_dt.
        public override void Visit(BooleanComparisonExpression node) => Compared(node.FirstExpression, node.SecondExpression);

        public override void Visit(BooleanTernaryExpression node)
        {
            Compared(node.FirstExpression, node.SecondExpression);
            Compared(node.FirstExpression, node.ThirdExpression);
        }

        private void Compared(ScalarExpression a, ScalarExpression b)
        {
            foreach (ScalarExpression[] p in new ScalarExpression[][] { new[] { a, b }, new[] { b, a } })
            {
                ScalarExpression x = p[0], other = p[1];
                StringLiteral lit = x as StringLiteral;
                bool truth = lit != null && (lit.Value.Equals("true", StringComparison.OrdinalIgnoreCase) || lit.Value.Equals("false", StringComparison.OrdinalIgnoreCase));
                bool number = other is IntegerLiteral || other is NumericLiteral || other is RealLiteral || other is MoneyLiteral;
                if (!wrapped.Contains(x) && IsDate(HintType(other) ?? ""))
                {
                    wrapped.Add(x); // compared with a date: '2024-03-05' is read as a date
                    Add(x, () => "tsql_dt(" + Render(x) + ")");
                }
                if (wrapped.Contains(x) || !(x is ColumnReferenceExpression && number) && (x is ColumnReferenceExpression || x is Literal && !truth || other is Literal)) continue;
                wrapped.Add(x);
                Add(x, () => "tsql_as(" + Render(x) + ", " + Render(other) + ")");
            }
        }

        // A CASE has the type of its branch of highest precedence: THEN '' ELSE n + 1 END gives 0 for the ''.
        public override void Visit(SearchedCaseExpression node) => CaseBranches(node.WhenClauses.Select(w => w.ThenExpression), node.ElseExpression);
        public override void Visit(SimpleCaseExpression node) => CaseBranches(node.WhenClauses.Select(w => w.ThenExpression), node.ElseExpression);

        private void CaseBranches(IEnumerable<ScalarExpression> thens, ScalarExpression other)
        {
            List<ScalarExpression> all = thens.Concat(other != null ? new[] { other } : new ScalarExpression[0]).ToList();
            Func<string> number = () => all.Select(TypeOf).Where(t => t != null && Array.IndexOf(NumberTypes, t.Split('(')[0].Trim().ToUpperInvariant()) >= 0).Aggregate((string)null, Wider);
            foreach (ScalarExpression x in all)
                Add(x, () => (TypeOf(x) ?? "").Contains("CHAR") && number() != null ? "tsql_convert('" + number() + "', " + Render(x) + ")" : Render(x));
        }

        /// <summary>The T-SQL type of an expression where its text and the declared types of columns and variables tell it, else null.</summary>
        private string TypeOf(ScalarExpression e)
        {
            if (e is ParenthesisExpression) return TypeOf(((ParenthesisExpression)e).Expression);
            if (e is UnaryExpression) return TypeOf(((UnaryExpression)e).Expression);
            if (e is ColumnReferenceExpression) return ColumnTypeOf((ColumnReferenceExpression)e);
            string v = e is VariableReference ? Var(((VariableReference)e).Name) : null;
            if (v != null) return varTypes.ContainsKey(v) ? varTypes[v] : null;
            if (e is NumericLiteral) return "DECIMAL(38," + (((NumericLiteral)e).Value + ".").Split('.')[1].Length + ")"; // 1.50 is DECIMAL(3,2)
            FunctionCall f = e as FunctionCall;
            string fn = f == null || f.Parameters.Count == 0 ? "" : f.FunctionName.Value.ToUpperInvariant();
            if (fn == "ISNULL" || fn == "ABS" || fn == "ROUND" || fn == "SUM" || fn == "MIN" || fn == "MAX") return TypeOf(f.Parameters[0]);
            BinaryExpression b = e as BinaryExpression;
            if (b != null) return Arithmetic(b.BinaryExpressionType, TypeOf(b.FirstExpression), TypeOf(b.SecondExpression));
            return HintType(e) ?? (e is IntegerLiteral ? "INT" : e is RealLiteral ? "FLOAT" : e is MoneyLiteral ? "MONEY" : e is StringLiteral ? "VARCHAR" : null);
        }

        /// <summary>The scale of a DECIMAL(p,s) / NUMERIC(p,s) (a bare DECIMAL has 0), else -1.</summary>
        public static int Scale(string type)
        {
            string t = (type ?? "").ToUpperInvariant();
            if (!t.StartsWith("DECIMAL") && !t.StartsWith("NUMERIC")) return -1;
            return t.Contains(",") ? int.Parse(t.TrimEnd(')').Split(',')[1].Trim()) : 0;
        }

        /// <summary>x + y, x * y ...: the wider type; a DECIMAL's scale is the larger one (+, -) or their sum (*), unknown (/).</summary>
        private static string Arithmetic(BinaryExpressionType op, string x, string y)
        {
            if (x == null || y == null) return null;
            string w = Wider(x, y);
            if (Scale(w) < 0) return w;
            int a = Math.Max(Scale(x), 0), b = Math.Max(Scale(y), 0);
            if (op == BinaryExpressionType.Add || op == BinaryExpressionType.Subtract) return "DECIMAL(38," + Math.Max(a, b) + ")";
            return op == BinaryExpressionType.Multiply ? "DECIMAL(38," + (a + b) + ")" : null;
        }

        /// <summary>The declared type of a column: of the table its qualifier names, else of the statement's tables that have it, if they agree.</summary>
        private string ColumnTypeOf(ColumnReferenceExpression c)
        {
            IList<Identifier> ids = c.MultiPartIdentifier == null ? null : c.MultiPartIdentifier.Identifiers;
            if (ids == null) return null;
            string col = ids.Last().Value, q = ids.Count > 1 ? ids[ids.Count - 2].Value : null;
            List<string> tables = named.Where(n => q == null || q.Equals(n.Alias != null ? n.Alias.Value : BaseName(n), StringComparison.OrdinalIgnoreCase))
                .Select(n => BaseName(n)).ToList();
            if (tables.Count == 0 && q != null) tables.Add(q);
            List<string> types = tables.Distinct(StringComparer.OrdinalIgnoreCase).Select(t => columnType(t, col)).Where(t => t != null).Distinct().ToList();
            return types.Count == 1 ? types[0] : null;
        }

        /// <summary>A value written into a column: into a text column, a number as text in the form of its type.</summary>
        private string Stored(string table, string column, ScalarExpression x)
        {
            string t = table == null ? null : columnType(table, column);
            return t != null && (t.Contains("CHAR") || t.Contains("TEXT")) ? AsText(x, "NVARCHAR(MAX)") : Render(x);
        }

        /// <summary>A value written as text (a text column, RTRIM's argument): a number in the form of its type (DECIMAL(18,2): 1.00).</summary>
        private string AsText(ScalarExpression x, string type)
        {
            string from = TypeOf(x);
            return TSqlValues.IsNumberType(from) ? "tsql_convert('" + type + "', " + Render(x) + ", NULL, '" + from + "')" : Render(x);
        }

        public override void Visit(PrimaryExpression node)
        {
            Identifier c = node.Collation;
            // Any collation with _CS_ in its name compares as BINARY, and every other collation as
            // tsql_ci. SQL Server keeps each collation's own rules: a _BIN collation is
            // case-sensitive there but case-insensitive here, and a _CS_AS collation sorts 'a'
            // before 'B', where BINARY sorts 'B' first.
            if (c != null) Add(c, () => c.Value.ToUpperInvariant().Contains("_CS_") ? "BINARY" : "tsql_ci");
        }

        public override void Visit(FunctionCall node)
        {
            plain.Add(node.FunctionName);
            MultiPartIdentifierCallTarget schema = node.CallTarget as MultiPartIdentifierCallTarget;
            if (schema != null && schema.MultiPartIdentifier.Count == 1)
            {
                CreateFunctionStatement f;
                if (!functions.TryGetValue(node.FunctionName.Value, out f) || !(f.ReturnType is ScalarFunctionReturnType))
                    throw new InvalidOperationException("Cannot find either column \"" + schema.MultiPartIdentifier[0].Value + "\" or the user-defined function or aggregate \""
                        + Raw(node.CallTarget) + "." + node.FunctionName.Value + "\", or the name is ambiguous.");
                Add(node, () => "tsql_udf('" + f.Name.BaseIdentifier.Value + "'" + string.Concat(node.Parameters.Select(a => ", " + Render(a))) + ")");
                return;
            }
            if (node.CallTarget != null)
                throw NotEmulated("user-defined function " + Raw(node.CallTarget) + "." + node.FunctionName.Value);
            string name = node.FunctionName.Value.ToUpperInvariant();
            StringLiteral lit = node.Parameters.Count > 0 ? node.Parameters[0] as StringLiteral : null;
            if (name == "ISNULL") Add(node, () => "ifnull(" + Render(node.Parameters[0]) + ", " + IsNullDefault(node.Parameters[0], node.Parameters[1]) + ")");
            else if ((name == "RTRIM" || name == "LTRIM" || name == "UPPER" || name == "LOWER" || name == "LEN" || name == "SUBSTRING" || name == "REPLACE") && node.Parameters.Count > 0)
                Add(node.Parameters[0], () => AsText(node.Parameters[0], "VARCHAR(MAX)"));
            else if (name == "SCOPE_IDENTITY") Add(node, () => "last_insert_rowid()");
            else if (name == "COUNT_BIG") Add(node.FunctionName, () => "count");
            else if (name == "OBJECT_ID") Add(node, () => "(SELECT object_id FROM (SELECT object_id, name FROM (" + SysObjects + ") UNION ALL " + TempObjects
                + ") WHERE name = tsql_objname(" + Render(node.Parameters[0]) + "))");
            else if (name == "COLUMNPROPERTY")
            {
                // Only the IsIdentity property is answered here; SQL Server's COLUMNPROPERTY knows
                // many others, such as AllowsNull and Precision, and those throw
                // NotSupportedException here.
                if (!(node.Parameters[2] is StringLiteral) || !((StringLiteral)node.Parameters[2]).Value.Equals("IsIdentity", StringComparison.OrdinalIgnoreCase))
                    throw NotEmulated("COLUMNPROPERTY other than IsIdentity");
                Add(node, () => "(SELECT is_identity FROM (" + SysColumns + ") WHERE object_id = " + Render(node.Parameters[0]) + " AND name = " + Render(node.Parameters[1]) + ")");
            }
            else if (name == "DATEADD" || name == "DATEDIFF" || name == "DATEPART" || name == "DATENAME")
            {
                string unit = TSqlValues.Unit(Raw(node.Parameters[0]));
                Add(node, () => name.ToLowerInvariant() + "('" + unit + "', " + Args(node.Parameters, 1) + ")");
            }
        }

        /// <summary>ISNULL(SUM(x), '') is 0 in SQL Server: the '' takes the number type of the first argument.</summary>
        private string IsNullDefault(ScalarExpression first, ScalarExpression second)
        {
            FunctionCall f = first as FunctionCall;
            string n = f == null ? "" : f.FunctionName.Value.ToUpperInvariant();
            bool number = n == "SUM" || n == "AVG" || n == "ABS" || n == "COUNT" || n == "ROUND";
            return number && second is StringLiteral && ((StringLiteral)second).Value.Trim() == "" ? "0" : Render(second);
        }

        /// <summary>tsql_convert(type, value, style, type of value): a number's type gives its form as text.</summary>
        private string Convert(string fn, DataTypeReference type, ScalarExpression value, ScalarExpression style)
        {
            string from = TypeOf(value);
            return fn + "('" + TypeText(type) + "', " + Render(value) + ", " + (style != null ? Render(style) : "NULL") + (TSqlValues.IsNumberType(from) ? ", '" + from + "'" : "") + ")";
        }

        public override void Visit(ConvertCall node) => Add(node, () => Convert("tsql_convert", node.DataType, node.Parameter, node.Style));
        public override void Visit(CastCall node) => Add(node, () => Convert("tsql_convert", node.DataType, node.Parameter, null));

        public override void Visit(ParameterlessCall node) =>
            Add(node, () => node.ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "getdate()" : "'dbo'");

        public override void Visit(GlobalVariableExpression node)
        {
            switch (node.Name.ToUpperInvariant())
            {
                // @@IDENTITY and SCOPE_IDENTITY() are both SQLite's last_insert_rowid(). That
                // value also changes after an insert into a table with no identity column, and it
                // is 0, not NULL, before any insert. In SQL Server the two differ across scopes
                // and change only when an identity value is generated.
                case "@@IDENTITY": Add(node, () => "last_insert_rowid()"); break;
                case "@@ROWCOUNT": Add(node, () => "@__rowcount"); break;
                case "@@FETCH_STATUS": Add(node, () => "@__fetch_status"); break;
                // @@ERROR and @@TRANCOUNT are always 0 here, while SQL Server reports the last
                // statement's error number and the number of open transactions.
                case "@@ERROR": case "@@TRANCOUNT": Add(node, () => "0"); break;
                default: throw NotEmulated(node.Name);
            }
        }


        public override void Visit(BinaryLiteral node) => Add(node, () => "X'" + node.Value.Substring(2) + (node.Value.Length % 2 == 1 ? "0" : "") + "'");

        public override void Visit(VariableReference node) => Add(node, () => arguments != null && arguments.ContainsKey(Var(node.Name)) ? arguments[Var(node.Name)] : Var(node.Name));

        public override void Visit(StringLiteral node)
        {
            if (node.IsNational) Add(node, () => "'" + node.Value.Replace("'", "''") + "'");
        }

        public override void Visit(BinaryExpression node)
        {
            BinaryExpressionType t = node.BinaryExpressionType;
            if (t == BinaryExpressionType.Add || t == BinaryExpressionType.Subtract)
                Add(node, () => (t == BinaryExpressionType.Add ? "tsql_add(" : "tsql_sub(") + Render(node.FirstExpression) + ", " + Render(node.SecondExpression) + ")");
        }

        public override void Visit(QuerySpecification node)
        {
            TopRowFilter top = node.TopRowFilter;
            XmlForClause xml = node.ForClause as XmlForClause;
            // TOP ... PERCENT, and WITH TIES without an ORDER BY, throw NotSupportedException
            // here. SQL Server runs PERCENT, while WITH TIES without ORDER BY is an error there as
            // well.
            if (top != null && (top.Percent || top.WithTies && node.OrderByClause == null)) throw NotEmulated("TOP ... PERCENT / WITH TIES without ORDER BY");
            if (node.ForClause != null && !IsStringJoin(xml)) throw NotEmulated("FOR XML / JSON / BROWSE other than FOR XML PATH('')");
            if (xml != null) Add(node, () => "SELECT group_concat([__x], '') FROM (" + Spec(node, XmlList(node) + " AS [__x]") + ")");
            else if (top != null) Add(node, () => Spec(node, null));
            List<UnqualifiedJoin> applies = new List<UnqualifiedJoin>();
            if (node.FromClause != null)
                foreach (TableReference t in node.FromClause.TableReferences) CollectApplies(t, applies);
            if (applies.Count > 0) RewriteApplies(node, applies);
            List<TableReference> scope = new List<TableReference>();
            if (node.FromClause != null)
                foreach (TableReference t in node.FromClause.TableReferences) QualifyOnColumns(t, scope);
        }

        // ---- a column named alone in a JOIN's ON is one of the tables joined so far (SQLite also looks at later ones) ----

        private void QualifyOnColumns(TableReference t, List<TableReference> scope, bool qualify = true)
        {
            if (t is JoinParenthesisTableReference) t = ((JoinParenthesisTableReference)t).Join;
            JoinTableReference j = t as JoinTableReference;
            if (j == null)
            {
                scope.Add(t);
                return;
            }
            QualifyOnColumns(j.FirstTableReference, scope, qualify);
            QualifyOnColumns(j.SecondTableReference, scope, qualify);
            QualifiedJoin q = j as QualifiedJoin;
            if (q == null || !qualify) return;
            TableReference[] visible = scope.ToArray();
            OwnColumns own = new OwnColumns();
            q.SearchCondition.Accept(own);
            foreach (ColumnReferenceExpression c in own.Columns)
            {
                if (c.MultiPartIdentifier == null || c.MultiPartIdentifier.Count != 1 || !claimed.Add(c)) continue;
                string col = c.MultiPartIdentifier.Identifiers[0].Value;
                Add(c, () => OwnerOf(col, visible) + Br(col.TrimEnd(' ')));
            }
        }

        /// <summary>The name a table of FROM goes by: its alias, else its own name.</summary>
        private string Exposed(TableReference t)
        {
            TableReferenceWithAlias a = t as TableReferenceWithAlias;
            return a != null && a.Alias != null ? a.Alias.Value : t is VariableTableReference ? Var(BaseName(t)) : BaseName(t);
        }

        /// <summary>"[table]." of the one table that has the column, else "" (left to SQLite).</summary>
        private string OwnerOf(string col, TableReference[] tables)
        {
            List<string> owners = new List<string>();
            foreach (TableReference t in tables)
            {
                string exposed = Exposed(t);
                List<string> cols;
                try { cols = t is NamedTableReference && ((NamedTableReference)t).SchemaObject.SchemaIdentifier != null
                        && !((NamedTableReference)t).SchemaObject.SchemaIdentifier.Value.Equals("dbo", StringComparison.OrdinalIgnoreCase) ? null : SourceNames(t); }
                catch (NotSupportedException) { cols = null; }
                if (cols == null || exposed == null) return "";
                if (cols.Any(x => x.Equals(col.TrimEnd(' '), StringComparison.OrdinalIgnoreCase))) owners.Add(exposed);
            }
            return owners.Count == 1 ? Br(owners[0]) + "." : "";
        }

        // ---- CROSS / OUTER APPLY of a subquery: its rows through json_each, its columns read from each row ----

        private static void CollectApplies(TableReference t, List<UnqualifiedJoin> into)
        {
            JoinTableReference j = t as JoinTableReference;
            if (t is JoinParenthesisTableReference) CollectApplies(((JoinParenthesisTableReference)t).Join, into);
            if (j == null) return;
            CollectApplies(j.FirstTableReference, into);
            CollectApplies(j.SecondTableReference, into);
            UnqualifiedJoin u = j as UnqualifiedJoin;
            if (u != null && (u.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply || u.UnqualifiedJoinType == UnqualifiedJoinType.OuterApply))
            {
                QueryDerivedTable d = u.SecondTableReference as QueryDerivedTable;
                if (d == null || d.Alias == null) throw NotEmulated("CROSS / OUTER APPLY of anything but a subquery");
                into.Add(u);
            }
        }

        /// <summary>The column references and stars of one query, not of the subqueries inside it.</summary>
        private sealed class OwnColumns : TSqlFragmentVisitor
        {
            public readonly List<ColumnReferenceExpression> Columns = new List<ColumnReferenceExpression>();
            public readonly List<SelectStarExpression> Stars = new List<SelectStarExpression>();
            public override void Visit(ColumnReferenceExpression node) => Columns.Add(node);
            public override void Visit(SelectStarExpression node) => Stars.Add(node);
            public override void ExplicitVisit(ScalarSubquery node) { }
            public override void ExplicitVisit(QueryDerivedTable node) { }
        }

        /// <summary>The names of a query's columns.</summary>
        private List<string> OutputNames(QueryExpression q)
        {
            while (q is BinaryQueryExpression || q is QueryParenthesisExpression)
                q = q is BinaryQueryExpression ? ((BinaryQueryExpression)q).FirstQueryExpression : ((QueryParenthesisExpression)q).QueryExpression;
            QuerySpecification spec = (QuerySpecification)q;
            List<string> names = new List<string>();
            foreach (SelectElement e in spec.SelectElements)
            {
                SelectScalarExpression se = e as SelectScalarExpression;
                TableReference only = spec.FromClause != null && spec.FromClause.TableReferences.Count == 1 ? spec.FromClause.TableReferences[0] : null;
                if (se != null && se.ColumnName != null) names.Add(se.ColumnName.Value);
                else if (se != null && se.Expression is ColumnReferenceExpression)
                    names.Add(((ColumnReferenceExpression)se.Expression).MultiPartIdentifier.Identifiers.Last().Value);
                else if (e is SelectStarExpression && only != null) names.AddRange(SourceNames(only));
                else throw NotEmulated("this column of a subquery (" + e.GetType().Name + ")");
            }
            return names;
        }

        /// <summary>The names of the columns that a table of FROM gives.</summary>
        private List<string> SourceNames(TableReference t)
        {
            if (t is QueryDerivedTable) return OutputNames(((QueryDerivedTable)t).QueryExpression);
            if (t is PivotedTableReference || t is UnpivotedTableReference) return PivotNames((TableReferenceWithAlias)t);
            string name = BaseName(t);
            if (name == null) throw NotEmulated("the columns of " + t.GetType().Name);
            return tableColumns(name.StartsWith("@") ? Var(name) : name);
        }

        // ---- PIVOT as the grouped CASE aggregates it means, UNPIVOT as a UNION ALL of its columns ----

        private List<string> PivotNames(TableReferenceWithAlias t)
        {
            PivotedTableReference p = t as PivotedTableReference;
            UnpivotedTableReference u = t as UnpivotedTableReference;
            if (p != null)
                return PivotGroups(p).Concat(p.InColumns.Select(c => c.Value)).ToList();
            List<string> names = SourceNames(u.TableReference).Where(n => !u.InColumns.Any(c => Same(c, n))).ToList();
            names.Add(u.PivotColumn.Value);
            names.Add(u.ValueColumn.Value);
            return names;
        }

        private static bool Same(ColumnReferenceExpression c, string name) => c.MultiPartIdentifier.Identifiers.Last().Value.Equals(name, StringComparison.OrdinalIgnoreCase);

        /// <summary>PIVOT groups by the source's columns other than the pivoted and the aggregated ones.</summary>
        private List<string> PivotGroups(PivotedTableReference p) => SourceNames(p.TableReference)
            .Where(n => !Same(p.PivotColumn, n) && !p.ValueColumns.Any(v => Same(v, n))).ToList();

        public override void Visit(PivotedTableReference node)
        {
            if (node.ValueColumns.Count != 1) throw NotEmulated("PIVOT of several value columns");
            Add(node, () =>
            {
                List<string> groups = PivotGroups(node).Select(Br).ToList();
                string pivot = Render(node.PivotColumn), value = Render(node.ValueColumns[0]), agg = Raw(node.AggregateFunctionIdentifier);
                foreach (Identifier c in node.InColumns) PivotCells[c.Value] = "SELECT " + value + " FROM " + Render(node.TableReference);
                IEnumerable<string> cells = node.InColumns.Select(c => agg + "(CASE WHEN " + pivot + " = tsql_as('" + c.Value.Replace("'", "''") + "', " + pivot
                    + ") COLLATE tsql_ci THEN " + value + " END) AS " + Br(c.Value));
                return "(SELECT " + string.Join(", ", groups.Concat(cells)) + " FROM " + Render(node.TableReference)
                    + (groups.Count > 0 ? " GROUP BY " + string.Join(", ", groups) : "") + ") AS " + Br(node.Alias.Value);
            });
        }

        public override void Visit(UnpivotedTableReference node)
        {
            Add(node, () =>
            {
                List<string> others = SourceNames(node.TableReference).Where(n => !node.InColumns.Any(c => Same(c, n))).Select(Br).ToList();
                string source = Render(node.TableReference);
                return "(" + string.Join(" UNION ALL ", node.InColumns.Select(c =>
                {
                    string col = Br(c.MultiPartIdentifier.Identifiers.Last().Value);
                    return "SELECT " + string.Join(", ", others.Concat(new[] { "'" + c.MultiPartIdentifier.Identifiers.Last().Value.Replace("'", "''") + "' AS " + Br(node.PivotColumn.Value),
                        col + " AS " + Br(node.ValueColumn.Value) })) + " FROM " + source + " WHERE " + col + " IS NOT NULL";
                })) + ") AS " + Br(node.Alias.Value);
            });
        }

        private void RewriteApplies(QuerySpecification node, List<UnqualifiedJoin> applies)
        {
            OwnColumns own = new OwnColumns();
            foreach (TSqlFragment f in new TSqlFragment[] { node.FromClause, node.WhereClause, node.GroupByClause, node.HavingClause, node.OrderByClause })
                if (f != null) f.Accept(own);
            foreach (SelectElement e in node.SelectElements) e.Accept(own);
            HashSet<ScalarExpression> unnamed = new HashSet<ScalarExpression>(node.SelectElements.OfType<SelectScalarExpression>()
                .Where(e => e.ColumnName == null).Select(e => e.Expression));
            Dictionary<string, Func<string>> lists = new Dictionary<string, Func<string>>(StringComparer.OrdinalIgnoreCase);
            foreach (UnqualifiedJoin u in applies)
            {
                QueryDerivedTable d = (QueryDerivedTable)u.SecondTableReference;
                string alias = d.Alias.Value;
                List<string> cols = OutputNames(d.QueryExpression);
                // The subquery's rows as a JSON array of row arrays, which json_each (that may read the tables before it) gives back
                // row by row: OUTER APPLY keeps a row of the left side without any, CROSS APPLY drops it.
                Func<string, string> column = c => "json_extract(" + Br(alias) + ".value, '$[" + cols.IndexOf(c) + "]')";
                Add(u, () => Render(u.FirstTableReference) + (u.UnqualifiedJoinType == UnqualifiedJoinType.CrossApply ? " JOIN " : " LEFT JOIN ")
                    + "json_each((SELECT json_group_array(json_array(" + string.Join(", ", cols.Select(Br)) + ")) FROM (" + Render(d.QueryExpression) + "))) AS " + Br(alias) + " ON 1");
                foreach (ColumnReferenceExpression c in own.Columns)
                {
                    IList<Identifier> ids = c.MultiPartIdentifier == null ? null : c.MultiPartIdentifier.Identifiers;
                    if (ids == null || ids.Count > 2 || (ids.Count == 2 && !ids[0].Value.Equals(alias, StringComparison.OrdinalIgnoreCase))) continue;
                    string name = cols.FirstOrDefault(x => x.Equals(ids.Last().Value, StringComparison.OrdinalIgnoreCase));
                    if (name != null && claimed.Add(c)) Add(c, () => column(name) + (unnamed.Contains(c) ? " AS " + Br(ids.Last().Value) : ""));
                }
                lists[alias] = () => string.Join(", ", cols.Select(x => column(x) + " AS " + Br(x)));
            }
            foreach (SelectStarExpression star in own.Stars)
            {
                IList<Identifier> q = star.Qualifier == null ? null : star.Qualifier.Identifiers;
                if (q != null && q.Count == 1 && lists.ContainsKey(q[0].Value)) Add(star, lists[q[0].Value]);
                // * is each table's columns in turn, without json_each's own
                else if (q == null) Add(star, () => string.Join(", ", node.FromClause.TableReferences.SelectMany(Leaves).Select(Exposed)
                    .Select(n => lists.ContainsKey(n) ? lists[n]() : Br(n) + ".*")));
            }
        }

        private static IEnumerable<TableReference> Leaves(TableReference t)
        {
            if (t is JoinParenthesisTableReference) return Leaves(((JoinParenthesisTableReference)t).Join);
            JoinTableReference j = t as JoinTableReference;
            return j == null ? new[] { t } : Leaves(j.FirstTableReference).Concat(Leaves(j.SecondTableReference));
        }

        /// <summary>FOR XML PATH(''): the rows' values joined into one text, which the DAL uses to join strings.</summary>
        private static bool IsStringJoin(XmlForClause xml) => xml != null && xml.Options.All(o => o.OptionKind == XmlForClauseOptions.Path
            && (o.Value == null || o.Value.Value == "") || o.OptionKind == XmlForClauseOptions.Type);

        /// <summary>A row of FOR XML PATH(''): a value with no column name as its text, a named one in its element.</summary>
        private string XmlList(QuerySpecification q) => string.Join(" || ", q.SelectElements.Select(e =>
        {
            SelectScalarExpression se = e as SelectScalarExpression;
            if (se == null) throw NotEmulated("FOR XML PATH('') of " + Raw(e));
            ColumnReferenceExpression c = se.Expression as ColumnReferenceExpression;
            string name = se.ColumnName != null ? se.ColumnName.Value : c != null ? c.MultiPartIdentifier.Identifiers.Last().Value : null;
            string v = "ifnull(tsql_xml(" + Render(se.Expression) + "), '')";
            return name == null ? v : "'<" + name + ">' || " + v + " || '</" + name + ">'";
        }));

        /// <summary>A query's text with its select list replaced by list (null: as it is), TOP written as LIMIT, FOR ... left out.</summary>
        private string Spec(QuerySpecification q, string list)
        {
            TopRowFilter top = q.TopRowFilter;
            int first = q.SelectElements[0].FirstTokenIndex, last = q.SelectElements.Last().LastTokenIndex, end = q.LastTokenIndex;
            if (q.ForClause != null)
                for (end = q.ForClause.FirstTokenIndex - 1; toks[end + 1].TokenType != TSqlTokenType.For; end--) { }
            string head = top == null ? RenderRange(q.FirstTokenIndex, first - 1)
                : RenderRange(q.FirstTokenIndex, top.FirstTokenIndex - 1) + RenderRange(top.LastTokenIndex + 1, first - 1);
            if (top == null || !top.WithTies)
                return head + (list ?? RenderRange(first, last)) + RenderRange(last + 1, end) + (top != null ? " LIMIT " + Render(top.Expression) : "");
            // TOP (n) WITH TIES: the rows that rank n or better by the ORDER BY, the ORDER BY's values taken as columns first
            IList<ExpressionWithSortOrder> order = q.OrderByClause.OrderByElements;
            string inner = head + (list ?? RenderRange(first, last)) + string.Concat(order.Select((o, i) => ", " + Render(o.Expression) + " AS [__o" + i + "]"))
                + RenderRange(last + 1, q.OrderByClause.FirstTokenIndex - 1);
            string rank = string.Join(", ", order.Select((o, i) => "[__o" + i + "]" + (o.SortOrder == SortOrder.Descending ? " DESC" : "")));
            return "SELECT " + string.Join(", ", OutputNames(q).Select(Br)) + " FROM (SELECT *, RANK() OVER (ORDER BY " + rank + ") AS [__rank] FROM ("
                + inner + ")) WHERE [__rank] <= " + Render(top.Expression) + " ORDER BY [__rank]";
        }

        public override void Visit(InsertSpecification node)
        {
            OutputClause o = node.OutputClause;
            if (o != null)
            {
                // OUTPUT INSERTED.x is written after the statement as RETURNING x (see Insert).
                returning.Add(o);
                int first = o.FirstTokenIndex;
                while (first > 0 && !toks[first].Text.Equals("OUTPUT", StringComparison.OrdinalIgnoreCase)) first--;
                Add(first, o.LastTokenIndex, () => "");
                foreach (SelectElement e in o.SelectColumns)
                {
                    SelectStarExpression star = e as SelectStarExpression;
                    ColumnReferenceExpression c = e is SelectScalarExpression ? ((SelectScalarExpression)e).Expression as ColumnReferenceExpression : null;
                    if (star != null) Add(star, () => "*");
                    else if (c != null && c.MultiPartIdentifier.Identifiers.Count == 2) Add(c, () => Br(c.MultiPartIdentifier.Identifiers[1].Value));
                }
            }
            foreach (ColumnReferenceExpression c in node.Columns)
                Add(c, () => Br(c.MultiPartIdentifier.Identifiers.Last().Value));
            // the values written into the columns: VALUES (...) rows, or the select list of INSERT ... SELECT
            SelectInsertSource sel = node.InsertSource as SelectInsertSource;
            QueryExpression q = sel == null ? null : sel.Select;
            while (q is BinaryQueryExpression || q is QueryParenthesisExpression)
                q = q is BinaryQueryExpression ? ((BinaryQueryExpression)q).FirstQueryExpression : ((QueryParenthesisExpression)q).QueryExpression;
            List<IList<ScalarExpression>> rows = node.InsertSource is ValuesInsertSource ? ((ValuesInsertSource)node.InsertSource).RowValues.Select(r => r.ColumnValues).ToList()
                : new List<IList<ScalarExpression>>();
            if (q is QuerySpecification && !((QuerySpecification)q).SelectElements.Any(e => e is SelectStarExpression)) rows.Add(((QuerySpecification)q).SelectElements.Select(e => e is SelectScalarExpression ? ((SelectScalarExpression)e).Expression : null).ToList());
            foreach (IList<ScalarExpression> row in rows)
                for (int i = 0; i < row.Count && i < node.Columns.Count; i++)
                {
                    ScalarExpression x = row[i];
                    string col = node.Columns[i].MultiPartIdentifier.Identifiers.Last().Value;
                    if (x != null) Add(x, () => Stored(BaseName(node.Target), col, x));
                }
        }

        public override void Visit(SelectSetVariable node)
        {
            // SELECT @x += ... and the other compound assignments are valid in SQL Server but
            // throw NotSupportedException here; only SELECT @x = ... is taken.
            if (node.AssignmentKind != AssignmentKind.Equals) throw NotEmulated("compound assignment in SELECT");
            Add(node, () => Render(node.Expression));
        }

        public override void Visit(SelectScalarExpression node)
        {
            // SELECT Name = expr
            if (node.ColumnName != null && node.ColumnName.FirstTokenIndex < node.Expression.FirstTokenIndex)
                Add(node, () => Render(node.Expression) + " AS " + Render(node.ColumnName));
        }

        public override void Visit(SelectStatement node)
        {
            if (node.Into == null) return;
            int i = node.Into.FirstTokenIndex - 1;
            while (i > 0 && toks[i].TokenType != TSqlTokenType.Into) i--;
            Add(i, node.Into.LastTokenIndex, () => "");
        }

        public override void Visit(SchemaObjectName node)
        {
            string schema = node.SchemaIdentifier == null ? null : node.SchemaIdentifier.Value;
            string name = node.BaseIdentifier.Value;
            Add(node, () => schema == null || name.StartsWith("#") ? Br(name) : Br(schema) + "." + Br(name));
        }

        /// <summary>database.schema.table.column: the stand-in is one database, so the database part is dropped.</summary>
        public override void Visit(ColumnReferenceExpression node)
        {
            IList<Identifier> ids = node.MultiPartIdentifier == null ? null : node.MultiPartIdentifier.Identifiers;
            if (ids != null && ids.Count == 4) Add(node, () => RenderRange(ids[1].FirstTokenIndex, node.LastTokenIndex));
        }

        public override void Visit(NamedTableReference node)
        {
            named.Add(node);
            string schema = node.SchemaObject.SchemaIdentifier == null ? null : node.SchemaObject.SchemaIdentifier.Value;
            string alias = node.Alias == null ? null : node.Alias.Value;
            if (schema != null && schema.Equals("INFORMATION_SCHEMA", StringComparison.OrdinalIgnoreCase))
            {
                string view = node.SchemaObject.BaseIdentifier.Value.ToUpperInvariant();
                string sql = view == "TABLES" ? InfoTables : view == "COLUMNS" ? InfoColumns : null;
                if (sql == null) throw NotEmulated("INFORMATION_SCHEMA." + view);
                Add(node, () => "(" + sql + ") AS " + Br(alias ?? view));
            }
            else if (schema != null && schema.Equals("sys", StringComparison.OrdinalIgnoreCase))
            {
                string view = node.SchemaObject.BaseIdentifier.Value.ToUpperInvariant();
                // sys.objects here lists only tables and views, with the few columns of
                // SysObjects. SQL Server's also lists procedures, functions, constraints and more.
                // Any sys view other than objects, tables and columns throws NotSupportedException
                // instead of being read.
                string sql = view == "OBJECTS" ? SysObjects : view == "TABLES" ? SysObjects + " AND type = 'table'" : view == "COLUMNS" ? SysColumns : null;
                if (sql == null) throw NotEmulated("the sys catalog (" + Raw(node.SchemaObject) + ")");
                Add(node, () => "(" + sql + ") AS " + Br(alias ?? view));
            }
            else if (node.TableHints.Count > 0)
                Add(node, () => Render(node.SchemaObject) + (alias != null ? " AS " + Br(alias) : ""));
        }

        public override void Visit(VariableTableReference node)
        {
            Add(node, () => "temp." + Br(Var(node.Variable.Name)) + (node.Alias != null ? " AS " + Br(node.Alias.Value) : ""));
        }

        // ---- functions in FROM ----

        /// <summary>An inline table-valued function of the database (RETURNS TABLE AS RETURN (SELECT ..)): its query, the arguments in its parameters' places.</summary>
        public override void Visit(SchemaObjectFunctionTableReference node)
        {
            CreateFunctionStatement f;
            if (!functions.TryGetValue(node.SchemaObject.BaseIdentifier.Value, out f) || f.ReturnType is ScalarFunctionReturnType)
                throw new InvalidOperationException("Invalid object name '" + Raw(node.SchemaObject) + "'.");
            SelectFunctionReturnType inline = f.ReturnType as SelectFunctionReturnType;
            if (inline == null) throw NotEmulated("multi-statement table-valued function " + Raw(node.SchemaObject));
            Add(node, () =>
            {
                Dictionary<string, string> types = new Dictionary<string, string>(), values = new Dictionary<string, string>();
                for (int i = 0; i < f.Parameters.Count; i++)
                {
                    string p = Var(f.Parameters[i].VariableName.Value);
                    types[p] = TypeText(f.Parameters[i].DataType);
                    values[p] = i < node.Parameters.Count ? "tsql_convert('" + types[p] + "', " + Render(node.Parameters[i]) + ")" : "NULL";
                }
                QueryExpression q = inline.SelectStatement.QueryExpression;
                while (q is QueryParenthesisExpression) q = ((QueryParenthesisExpression)q).QueryExpression;
                TSqlTranslator body = new TSqlTranslator(inline.SelectStatement, tableColumns, columnType, types, functions, values);
                return "(" + body.Render(q) + ") AS " + Br(node.Alias != null ? node.Alias.Value : node.SchemaObject.BaseIdentifier.Value);
            });
        }

        /// <summary>STRING_SPLIT(text, separator): the pieces of the text between the separators, as rows of a column value.</summary>
        public override void Visit(GlobalFunctionTableReference node)
        {
            if (!node.Name.Value.Equals("STRING_SPLIT", StringComparison.OrdinalIgnoreCase) || node.Parameters.Count != 2) throw NotEmulated("table-valued function " + node.Name.Value);
            Add(node, () => "(WITH RECURSIVE [__split](value, rest, sep) AS (SELECT NULL, tsql_convert('NVARCHAR(MAX)', " + Render(node.Parameters[0]) + ") || "
                + Render(node.Parameters[1]) + ", " + Render(node.Parameters[1]) + " UNION ALL SELECT substr(rest, 1, instr(rest, sep) - 1), "
                + "substr(rest, instr(rest, sep) + length(sep)), sep FROM [__split] WHERE rest <> '') SELECT value FROM [__split] WHERE value IS NOT NULL) AS "
                + Br(node.Alias != null ? node.Alias.Value : node.Name.Value));
        }

        // ---- what is not emulated: refused before anything in the command runs ----

        public override void Visit(JsonForClause node) { throw NotEmulated("FOR JSON"); }
        public override void Visit(OutputClause node)
        {
            // OUTPUT is taken only on INSERT; SQL Server also allows it on UPDATE and DELETE.
            if (!returning.Contains(node)) throw NotEmulated("OUTPUT clause of UPDATE / DELETE");
        }
        /// <summary>
        /// OUTPUT INTO, OFFSET ... FETCH, EXEC of any procedure but sp_executesql, MERGE, CREATE
        /// PROCEDURE / TRIGGER, GOTO and WAITFOR all run in SQL Server. Here each throws
        /// NotSupportedException while the constructor walks the script, so no part of the command
        /// runs.
        /// </summary>
        public override void Visit(OutputIntoClause node) { throw NotEmulated("OUTPUT INTO clause"); }
        public override void Visit(OffsetClause node) { throw NotEmulated("OFFSET ... FETCH"); }
        public override void Visit(ExecutableProcedureReference node)
        {
            ProcedureReference p = node.ProcedureReference.ProcedureReference;
            if (p == null || !p.Name.BaseIdentifier.Value.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw NotEmulated("EXEC of stored procedure " + Raw(node.ProcedureReference));
        }
        public override void Visit(MergeStatement node) { throw NotEmulated("MERGE"); }
        public override void Visit(ProcedureStatementBodyBase node) { throw NotEmulated("CREATE PROCEDURE / TRIGGER, ALTER FUNCTION"); }
        public override void ExplicitVisit(CreateFunctionStatement node) { } // its statements are translated where it is called
        public override void Visit(GoToStatement node) { throw NotEmulated("GOTO"); }
        public override void Visit(WaitForStatement node) { throw NotEmulated("WAITFOR"); }

        public override void Visit(UpdateDeleteSpecificationBase node)
        {
            // TOP in UPDATE or DELETE is valid in SQL Server and throws NotSupportedException
            // here.
            if (node.TopRowFilter != null) throw NotEmulated("TOP in UPDATE / DELETE");
            // UPDATE alias ... FROM (SELECT .. FROM table ..) alias: the subquery also gives its table's rowid, as [__rid]
            TableReferenceWithAlias match = FindTarget(node.Target, node.FromClause);
            NamedTableReference t = match is QueryDerivedTable ? DerivedBase(match) : null;
            if (t == null) return;
            IList<SelectElement> list = ((QuerySpecification)((QueryDerivedTable)match).QueryExpression).SelectElements;
            int first = list[0].FirstTokenIndex, last = list.Last().LastTokenIndex;
            Add(first, last, () => Br(t.Alias != null ? t.Alias.Value : t.SchemaObject.BaseIdentifier.Value) + ".rowid AS [__rid], " + RenderRange(first, last));
        }

        // ---- statements the command builds itself ----

        private static bool IsDate(string type) => type.StartsWith("DATE") || type.StartsWith("SMALLDATETIME") || type == "TIME";

        /// <summary>SQLite column type for a T-SQL type: the T-SQL name is kept (the reader reads it back).</summary>
        public static string ColumnType(string type)
        {
            if (type == null) return "";
            string u = type.ToUpperInvariant().Replace("(MAX)", "(-1)");
            if (IsDate(u)) return u + " TEXT COLLATE tsql_date";
            // a decimal holds 4 as 4.0, so that 4 / 8 is 0.5 (SQLite's NUMERIC affinity would keep an integer)
            if (u.StartsWith("DECIMAL") || u.StartsWith("NUMERIC") || u.EndsWith("MONEY")) return u.Contains("(") ? u.Insert(u.IndexOf('('), " REAL") : u + " REAL";
            if (u.Contains("CHAR") || u.Contains("TEXT") || u == "SYSNAME" || u == "UNIQUEIDENTIFIER" || u == "XML") return u + " COLLATE tsql_ci";
            return u;
        }

        public string TableDefinition(TableDefinition def, List<string> dateColumns)
        {
            List<string> parts = new List<string>();
            ColumnDefinition identity = def.ColumnDefinitions.FirstOrDefault(c => c.IdentityOptions != null);
            foreach (ColumnDefinition c in def.ColumnDefinitions)
            {
                // A computed column is valid in SQL Server but throws NotSupportedException here.
                if (c.ComputedColumnExpression != null) throw NotEmulated("computed column");
                bool isIdentity = c == identity;
                string type = TypeText(c.DataType);
                if (IsDate(type)) dateColumns.Add(c.ColumnIdentifier.Value);
                // The identity column becomes INTEGER PRIMARY KEY AUTOINCREMENT, and its declared
                // seed and increment are never read, so IDENTITY(100,5) still numbers rows 1, 2,
                // 3. SQL Server honours the seed and step and does not make an identity column a
                // key by itself.
                StringBuilder sb = new StringBuilder(Br(c.ColumnIdentifier.Value) + " " + (isIdentity ? "INTEGER PRIMARY KEY AUTOINCREMENT" : ColumnType(type)));
                foreach (ConstraintDefinition k in c.Constraints)
                {
                    NullableConstraintDefinition n = k as NullableConstraintDefinition;
                    UniqueConstraintDefinition u = k as UniqueConstraintDefinition;
                    CheckConstraintDefinition ck = k as CheckConstraintDefinition;
                    if (n != null && !n.Nullable) sb.Append(" NOT NULL");
                    // SQL Server makes primary-key columns NOT NULL. No NOT NULL is added here,
                    // and SQLite lets a primary key that is not INTEGER hold NULL in an ordinary
                    // table, so such a key can take NULL here.
                    if (u != null && !isIdentity) sb.Append(u.IsPrimaryKey ? " PRIMARY KEY" : " UNIQUE");
                    if (ck != null) sb.Append(" CHECK (" + Render(ck.CheckCondition) + ")");
                }
                if (c.DefaultConstraint != null) sb.Append(" DEFAULT (" + Render(c.DefaultConstraint.Expression) + ")");
                int len = type.Contains("CHAR(") ? int.Parse(type.Substring(type.IndexOf('(') + 1).TrimEnd(')').Replace("MAX", "0")) : 0;
                if (len > 0) sb.Append(" CONSTRAINT " + Br("String or binary data would be truncated in column " + c.ColumnIdentifier.Value)
                    + " CHECK (length(rtrim(" + Br(c.ColumnIdentifier.Value) + ")) <= " + len + ")");
                parts.Add(sb.ToString());
            }
            foreach (ConstraintDefinition k in def.TableConstraints)
            {
                UniqueConstraintDefinition u = k as UniqueConstraintDefinition;
                if (k is CheckConstraintDefinition) parts.Add("CHECK (" + Render(((CheckConstraintDefinition)k).CheckCondition) + ")");
                if (u == null) continue;
                List<string> cols = u.Columns.Select(c => c.Column.MultiPartIdentifier.Identifiers.Last().Value).ToList();
                if (identity != null && u.IsPrimaryKey && cols.Count == 1 && cols[0].Equals(identity.ColumnIdentifier.Value, StringComparison.OrdinalIgnoreCase))
                    continue;
                // Where the table has an identity column, a PRIMARY KEY on other columns becomes
                // UNIQUE, which, unlike SQL Server's key, also allows NULLs in those columns.
                parts.Add((u.IsPrimaryKey && identity == null ? "PRIMARY KEY" : "UNIQUE") + " (" + string.Join(", ", cols.Select(Br)) + ")");
            }
            return "(" + string.Join(", ", parts) + ")";
        }

        public string ColumnDefinition(ColumnDefinition c)
        {
            TableDefinition def = new TableDefinition();
            def.ColumnDefinitions.Add(c);
            string s = TableDefinition(def, new List<string>());
            return s.Substring(1, s.Length - 2);
        }

        private static void CollectTables(TableReference t, List<TableReferenceWithAlias> into)
        {
            JoinTableReference j = t as JoinTableReference;
            if (j != null)
            {
                CollectTables(j.FirstTableReference, into);
                CollectTables(j.SecondTableReference, into);
            }
            else if (t is JoinParenthesisTableReference) CollectTables(((JoinParenthesisTableReference)t).Join, into);
            else if (t is NamedTableReference || t is VariableTableReference || DerivedBase(t) != null) into.Add((TableReferenceWithAlias)t);
        }

        /// <summary>The one table of a subquery in FROM, (SELECT .. FROM table ..) alias, which UPDATE alias changes.</summary>
        private static NamedTableReference DerivedBase(TableReference t)
        {
            QueryDerivedTable d = t as QueryDerivedTable;
            QuerySpecification q = d == null ? null : d.QueryExpression as QuerySpecification;
            return q == null || q.FromClause == null || q.FromClause.TableReferences.Count != 1 ? null : q.FromClause.TableReferences[0] as NamedTableReference;
        }

        /// <summary>The rowid of the target's row: a subquery gives its table's rowid as [__rid] (see Visit(UpdateDeleteSpecificationBase)).</summary>
        private static string RowId(TableReferenceWithAlias match, string alias) => alias + (match is QueryDerivedTable ? ".[__rid]" : ".rowid");

        public string Insert(InsertStatement s, string columns)
        {
            OutputClause o = s.InsertSpecification.OutputClause;
            string ret = o == null ? "" : " RETURNING " + string.Join(", ", o.SelectColumns.Select(e => Render(e)));
            if (columns == null) return Statement(s) + ret;
            int t = s.InsertSpecification.Target.LastTokenIndex;
            return (RenderRange(s.FirstTokenIndex, t) + " (" + columns + ")" + RenderRange(t + 1, s.LastTokenIndex)).Trim().TrimEnd(';') + ret;
        }

        public static string BaseName(TableReference t)
        {
            NamedTableReference n = t as NamedTableReference;
            if (n != null) return n.SchemaObject.BaseIdentifier.Value;
            VariableTableReference v = t as VariableTableReference;
            return v != null ? v.Variable.Name : null;
        }

        /// <summary>The table of FROM that an UPDATE / DELETE target names (by alias, else by name).</summary>
        private static TableReferenceWithAlias FindTarget(TableReference target, FromClause from)
        {
            if (from == null) return null;
            string name = BaseName(target);
            List<TableReferenceWithAlias> refs = new List<TableReferenceWithAlias>();
            foreach (TableReference t in from.TableReferences) CollectTables(t, refs);
            return refs.FirstOrDefault(r => r.Alias != null && r.Alias.Value.Equals(name, StringComparison.OrdinalIgnoreCase))
                ?? refs.FirstOrDefault(r => r.Alias == null && string.Equals(BaseName(r), name, StringComparison.OrdinalIgnoreCase));
        }

        private string TargetName(TableReference t)
        {
            NamedTableReference n = t as NamedTableReference ?? DerivedBase(t);
            if (n != null) return Render(n.SchemaObject);
            VariableTableReference v = t as VariableTableReference;
            if (v != null) return "temp." + Br(Var(v.Variable.Name));
            throw NotEmulated("this UPDATE / DELETE target");
        }

        public string Update(UpdateSpecification u)
        {
            TableReferenceWithAlias match = FindTarget(u.Target, u.FromClause);
            string alias = match == null ? null : Br(match.Alias != null ? match.Alias.Value : BaseName(match));
            string table = BaseName(match == null ? u.Target : DerivedBase(match) ?? match);
            List<string> cols = new List<string>(), values = new List<string>();
            foreach (SetClause sc in u.SetClauses)
            {
                AssignmentSetClause a = sc as AssignmentSetClause;
                if (a == null || a.Column == null || a.Variable != null) throw NotEmulated("this SET clause of UPDATE");
                string col = Br(a.Column.MultiPartIdentifier.Identifiers.Last().Value);
                string v = Stored(table, a.Column.MultiPartIdentifier.Identifiers.Last().Value, a.NewValue);
                string self = alias != null ? alias + "." + col : col;
                if (a.AssignmentKind == AssignmentKind.AddEquals) v = "tsql_add(" + self + ", " + v + ")";
                else if (a.AssignmentKind == AssignmentKind.SubtractEquals) v = "tsql_sub(" + self + ", " + v + ")";
                else if (a.AssignmentKind != AssignmentKind.Equals) throw NotEmulated("this compound assignment in UPDATE");
                cols.Add(col);
                values.Add(v);
            }
            string where = u.WhereClause != null ? " " + Render(u.WhereClause) : "";
            if (match == null)
                return "UPDATE " + TargetName(u.Target) + " SET " + string.Join(", ", cols.Select((c, i) => c + " = " + values[i]))
                    + (u.FromClause != null ? " " + Render(u.FromClause) : "") + where;
            // T-SQL's UPDATE alias ... FROM table alias JOIN ...: the rows to change and their new values come from a query.
            string sub = "SELECT " + RowId(match, alias) + " AS [__rid]" + string.Concat(values.Select((v, i) => ", " + v + " AS [__v" + i + "]"))
                + " " + Render(u.FromClause) + where;
            return "UPDATE " + TargetName(match) + " AS [__t] SET " + string.Join(", ", cols.Select((c, i) => c + " = [__s].[__v" + i + "]"))
                + " FROM (" + sub + ") AS [__s] WHERE [__t].rowid = [__s].[__rid]";
        }

        /// <summary>DELETE FROM cte, where the CTE selects from one table: the rows of that table that it selects.</summary>
        public string DeleteThroughCte(DeleteSpecification d, WithCtesAndXmlNamespaces with)
        {
            string name = BaseName(d.Target);
            CommonTableExpression cte = with == null || name == null || d.FromClause != null ? null
                : with.CommonTableExpressions.FirstOrDefault(c => c.ExpressionName.Value.Equals(name, StringComparison.OrdinalIgnoreCase));
            QuerySpecification q = cte == null ? null : cte.QueryExpression as QuerySpecification;
            NamedTableReference t = q == null || q.FromClause == null || q.FromClause.TableReferences.Count != 1 ? null : q.FromClause.TableReferences[0] as NamedTableReference;
            if (t == null) return null;
            string rid = Br(t.Alias != null ? t.Alias.Value : t.SchemaObject.BaseIdentifier.Value) + ".rowid AS [__rid], ";
            return "DELETE FROM " + Render(t.SchemaObject) + " WHERE rowid IN (SELECT [__rid] FROM (" + Spec(q, rid + RenderRange(q.SelectElements[0].FirstTokenIndex,
                q.SelectElements.Last().LastTokenIndex)) + ") AS " + Br(name) + (d.WhereClause != null ? " " + Render(d.WhereClause) : "") + ")";
        }

        public string Delete(DeleteSpecification d)
        {
            string where = d.WhereClause != null ? " " + Render(d.WhereClause) : "";
            if (d.FromClause == null) return "DELETE FROM " + TargetName(d.Target) + where;
            TableReferenceWithAlias match = FindTarget(d.Target, d.FromClause);
            if (match == null)
                return "DELETE FROM " + TargetName(d.Target) + " WHERE EXISTS (SELECT 1 " + Render(d.FromClause) + where + ")";
            string alias = Br(match.Alias != null ? match.Alias.Value : BaseName(match));
            return "DELETE FROM " + TargetName(match) + " WHERE rowid IN (SELECT " + RowId(match, alias) + " " + Render(d.FromClause) + where + ")";
        }

        // ---- result typing: what SQL Server would report for expression columns ----

        public static QuerySpecification FirstQuery(SelectStatement s)
        {
            QueryExpression q = s.QueryExpression;
            while (q is BinaryQueryExpression || q is QueryParenthesisExpression)
                q = q is BinaryQueryExpression ? ((BinaryQueryExpression)q).FirstQueryExpression : ((QueryParenthesisExpression)q).QueryExpression;
            return q as QuerySpecification;
        }

        /// <summary>The column of ISNULL(column, ..) or SUM / MIN / MAX / AVG(column): its declared type is the result's type.</summary>
        public static ColumnReferenceExpression TypedColumn(ScalarExpression e)
        {
            FunctionCall f = e as FunctionCall;
            string n = f == null || f.Parameters.Count == 0 ? "" : f.FunctionName.Value.ToUpperInvariant();
            if (n == "ISNULL") return f.Parameters[0] as ColumnReferenceExpression ?? TypedColumn(f.Parameters[0]);
            return n == "SUM" || n == "MIN" || n == "MAX" || n == "AVG" ? f.Parameters[0] as ColumnReferenceExpression : null;
        }

        public static void Hints(SelectStatement s, out string[] types, out string[] names)
        {
            types = null;
            names = null;
            QuerySpecification spec = FirstQuery(s);
            if (spec == null || spec.SelectElements.Any(e => !(e is SelectScalarExpression))) return;
            types = new string[spec.SelectElements.Count];
            names = new string[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                SelectScalarExpression e = (SelectScalarExpression)spec.SelectElements[i];
                types[i] = HintType(e.Expression);
                if (e.ColumnName == null && !(e.Expression is ColumnReferenceExpression)) names[i] = "";
            }
        }

        private static readonly string[] NumberTypes = { "BIT", "TINYINT", "SMALLINT", "INT", "BIGINT", "SMALLMONEY", "MONEY", "DECIMAL", "NUMERIC", "REAL", "FLOAT" };

        /// <summary>The type of a UNION's column: SQL Server's precedence over its branches' types (numbers only).</summary>
        public static string Wider(string a, string b)
        {
            int x = a == null ? -1 : Array.IndexOf(NumberTypes, a.Split('(')[0].Trim().ToUpperInvariant());
            int y = b == null ? -1 : Array.IndexOf(NumberTypes, b.Split('(')[0].Trim().ToUpperInvariant());
            return x < 0 && y < 0 ? a ?? b : x >= y ? a : b;
        }

        /// <summary>The type of column k of a query: of each branch of a UNION, the widest.</summary>
        public string BranchType(QueryExpression q, int k, Func<string, string> typeOf)
        {
            if (q is QueryParenthesisExpression) return BranchType(((QueryParenthesisExpression)q).QueryExpression, k, typeOf);
            BinaryQueryExpression b = q as BinaryQueryExpression;
            if (b != null) return Wider(BranchType(b.FirstQueryExpression, k, typeOf), BranchType(b.SecondQueryExpression, k, typeOf));
            QuerySpecification spec = q as QuerySpecification;
            SelectScalarExpression se = spec != null && k < spec.SelectElements.Count ? spec.SelectElements[k] as SelectScalarExpression : null;
            if (se == null) return null;
            ScalarExpression e = se.Expression;
            string t = HintType(e) ?? (e is IntegerLiteral ? "INT" : e is NumericLiteral ? "DECIMAL" : e is RealLiteral ? "FLOAT" : null);
            ColumnReferenceExpression c = TypedColumn(e) ?? e as ColumnReferenceExpression;
            return t ?? (c != null && spec.FromClause != null ? typeOf("SELECT " + Render(c) + " " + Render(spec.FromClause)) : null);
        }

        /// <summary>The type of a column that comes from a UNION in FROM (SQLite gives such a column no type).</summary>
        public string UnionColumnType(FromClause from, ColumnReferenceExpression c, Func<string, string> typeOf)
        {
            IList<Identifier> ids = c.MultiPartIdentifier.Identifiers;
            List<TableReference> tables = new List<TableReference>();
            foreach (TableReference t in from.TableReferences) QualifyOnColumns(t, tables, false);
            foreach (QueryDerivedTable d in tables.OfType<QueryDerivedTable>())
            {
                if (!(d.QueryExpression is BinaryQueryExpression) || ids.Count > 2 || ids.Count == 2 && !ids[0].Value.Equals(d.Alias.Value, StringComparison.OrdinalIgnoreCase)) continue;
                int k;
                try { k = OutputNames(d.QueryExpression).FindIndex(n => n.Equals(ids.Last().Value, StringComparison.OrdinalIgnoreCase)); }
                catch (NotSupportedException) { continue; }
                if (k >= 0) return BranchType(d.QueryExpression, k, typeOf);
            }
            return null;
        }

        private static string HintType(ScalarExpression e)
        {
            if (e is ConvertCall) return TypeText(((ConvertCall)e).DataType);
            if (e is CastCall) return TypeText(((CastCall)e).DataType);
            if (e is ParenthesisExpression) return HintType(((ParenthesisExpression)e).Expression);
            // COALESCE is typed by its first argument here. SQL Server uses the argument of
            // highest precedence, so COALESCE(an INT column, 1.5) is DECIMAL there.
            if (e is CoalesceExpression) return HintType(((CoalesceExpression)e).Expressions[0]);
            // LEFT and RIGHT are always VARCHAR here; SQL Server returns NVARCHAR for a Unicode
            // argument.
            if (e is LeftFunctionCall || e is RightFunctionCall) return "VARCHAR";
            if (e is ParameterlessCall) return ((ParameterlessCall)e).ParameterlessCallType == ParameterlessCallType.CurrentTimestamp ? "DATETIME" : "NVARCHAR";
            if (e is GlobalVariableExpression) return ((GlobalVariableExpression)e).Name.ToUpperInvariant() == "@@IDENTITY" ? "NUMERIC(38,0)" : "INT";
            FunctionCall f = e as FunctionCall;
            if (f == null) return null;
            switch (f.FunctionName.Value.ToUpperInvariant())
            {
                case "SCOPE_IDENTITY": return "NUMERIC(38,0)";
                case "ROW_NUMBER": case "RANK": case "DENSE_RANK": case "NTILE": case "COUNT_BIG": return "BIGINT";
                // LEN and CHARINDEX are always INT here; SQL Server returns BIGINT when the text
                // is VARCHAR(MAX) or NVARCHAR(MAX).
                case "COUNT": case "LEN": case "DATEDIFF": case "DATEPART": case "YEAR": case "MONTH": case "DAY": case "CHARINDEX": return "INT";
                // DATEADD is always DATETIME here. SQL Server gives it the type of its date
                // argument, so DATEADD(day, 1, a DATE value) stays DATE there.
                case "GETDATE": case "DATEADD": return "DATETIME";
                // These are always NVARCHAR here. In SQL Server, SUBSTRING, UPPER, LOWER, LTRIM,
                // RTRIM and REPLACE return VARCHAR for a VARCHAR argument, while DATENAME and
                // FORMAT do give NVARCHAR.
                case "DATENAME": case "FORMAT": case "SUBSTRING": case "UPPER": case "LOWER": case "LTRIM": case "RTRIM": case "REPLACE": return "NVARCHAR";
                case "ISNULL": return f.Parameters.Count > 0 ? HintType(f.Parameters[0]) : null;
                default: return null;
            }
        }
    }
}
