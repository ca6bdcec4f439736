// Stand-in for Microsoft SQL Server so that the library runs and is tested here (not the product's code).
// A command whose text is T-SQL: parsed with ScriptDom, run statement by statement in SQLite.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using SQLitePCL;

namespace SqlServerStandIn
{
    public class SqlServerStandInCommand : SqliteCommand
    {
        private CommandType commandType = CommandType.Text;

        public override CommandType CommandType
        {
            get { return commandType; }
            set { commandType = value; }
        }

        private StandInBatch Run()
        {
            // Only CommandType.Text runs here, and any other type throws. SqlCommand also runs
            // CommandType.StoredProcedure by calling the named procedure.
            if (commandType != CommandType.Text) throw TSqlTranslator.NotEmulated("CommandType." + commandType + " (stored procedure call)");
            if (Connection == null || Connection.State != ConnectionState.Open)
                throw new InvalidOperationException("The command requires an open and available Connection.");
            StandInBatch batch = new StandInBatch(Connection, Transaction, Parameters);
            batch.Run(CommandText);
            return batch;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            StandInBatch batch = Run();
            return new SqlServerStandInDataReader(batch.Results, batch.RowsAffected);
        }

        /// <summary>Not available: the stand-in's reader is no SqliteDataReader. Use IDbCommand / DbCommand.ExecuteReader.</summary>
        public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
        {
            // The typed ExecuteReader overload always throws here. SqlCommand.ExecuteReader
            // returns a SqlDataReader over the results; here a reader comes only through DbCommand
            // or IDbCommand, which reach ExecuteDbDataReader.
            throw new NotSupportedException("SQL Server stand-in: call ExecuteReader through IDbCommand or DbCommand");
        }

        public override int ExecuteNonQuery() => Run().RowsAffected;

        public override object ExecuteScalar()
        {
            ResultSet rs = Run().Results.FirstOrDefault();
            return rs != null && rs.Rows.Count > 0 && rs.Names.Length > 0 ? rs.Rows[0][0] : null;
        }

        public override void Prepare()
        {
        }
    }

    /// <summary>One run of a command's text: T-SQL variables, result sets and rows affected.</summary>
    internal sealed class StandInBatch
    {
        private readonly SqliteConnection conn;
        private readonly SqliteTransaction tx;
        private readonly Dictionary<string, CreateFunctionStatement> functions;
        private readonly Dictionary<string, object> vars = new Dictionary<string, object>();
        private readonly Dictionary<string, string> varTypes = new Dictionary<string, string>();
        private readonly List<string> dropAtEnd = new List<string>();
        private readonly bool parameterized;
        private TSqlTranslator tr;
        private long rowCount;
        private long fetchStatus = -1;
        private int jump; // 1 after BREAK, 2 after CONTINUE, until the WHILE loop takes it
        private object returned; // the value of a scalar function's RETURN
        private Dictionary<string, Cursor> cursors = new Dictionary<string, Cursor>();
        public readonly List<ResultSet> Results = new List<ResultSet>();
        public int RowsAffected = -1;

        private StandInBatch(SqliteConnection conn, SqliteTransaction tx)
        {
            SqlServerStandInConnection standIn = conn as SqlServerStandInConnection;
            this.conn = conn;
            this.tx = tx;
            functions = standIn != null ? standIn.Functions : new Dictionary<string, CreateFunctionStatement>();
            if (standIn != null) standIn.ActiveTransaction = tx;
        }

        public StandInBatch(SqliteConnection conn, SqliteTransaction tx, SqliteParameterCollection parameters) : this(conn, tx)
        {
            foreach (SqliteParameter p in parameters)
            {
                vars[TSqlTranslator.Var(p.ParameterName)] = ToSqlite(p.Value);
                // SqlClient sends a double as FLOAT and a decimal as DECIMAL of its scale: their forms as text
                if (p.Value is double || p.Value is float) varTypes[TSqlTranslator.Var(p.ParameterName)] = "FLOAT";
                if (p.Value is decimal) varTypes[TSqlTranslator.Var(p.ParameterName)] = "DECIMAL(38," + ((decimal.GetBits((decimal)p.Value)[3] >> 16) & 0xFF) + ")";
            }
            // SqlClient sends a command with parameters through sp_executesql: its #temp tables end with it.
            parameterized = parameters.Count > 0;
        }

        /// <summary>The batch that EXEC runs: variables of its own (sp_executesql's parameters), the same cursors.</summary>
        private StandInBatch(StandInBatch outer) : this(outer.conn, outer.tx)
        {
            cursors = outer.cursors;
            parameterized = true; // its #temp tables end with it
        }

        private static object ToSqlite(object v)
        {
            if (TSqlValues.IsNull(v)) return null;
            if (v is string || v is long || v is double || v is byte[]) return v;
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is DateTime && ((DateTime)v).Year < 1753) throw new OverflowException("SqlDateTime overflow. Must be between 1/1/1753 12:00:00 AM and 12/31/9999 11:59:59 PM.");
            if (v is DateTime) return TSqlValues.Canon((DateTime)v);
            if (v is DateTimeOffset) return TSqlValues.Canon(((DateTimeOffset)v).DateTime);
            if (v is decimal || v is float) return Convert.ToDouble(v, CultureInfo.InvariantCulture);
            if (v is Enum || v is int || v is short || v is byte || v is sbyte || v is ushort || v is uint || v is ulong) return Convert.ToInt64(v, CultureInfo.InvariantCulture);
            return Convert.ToString(v, CultureInfo.InvariantCulture);
        }

        public void Run(string text)
        {
            IList<ParseError> errors;
            TSqlFragment script;
            using (StringReader reader = new StringReader(text ?? ""))
                script = new TSql160Parser(true).Parse(reader, out errors);
            if (errors.Count > 0) throw new InvalidOperationException(errors[0].Message + " (line " + errors[0].Line + ")");
            tr = new TSqlTranslator(script, TableColumns, ColumnType, varTypes, functions);
            try
            {
                foreach (TSqlBatch b in ((TSqlScript)script).Batches)
                    if (!ExecList(b.Statements)) break;
            }
            finally
            {
                foreach (string t in dropAtEnd)
                    try { Exec("DROP TABLE IF EXISTS " + t); }
                    catch (SqliteException) { }
            }
        }

        /// <summary>dbo.F(args), a scalar function of the database: its statements run with the arguments as its parameters, up to RETURN.</summary>
        internal static object Call(SqlServerStandInConnection conn, string name, object[] args)
        {
            CreateFunctionStatement f = conn.Functions[name];
            StandInBatch b = new StandInBatch(conn, conn.ActiveTransaction);
            for (int i = 0; i < f.Parameters.Count; i++)
                b.Declare(TSqlTranslator.Var(f.Parameters[i].VariableName.Value), f.Parameters[i].DataType, i < args.Length ? args[i] : null);
            b.tr = new TSqlTranslator(f.StatementList, b.TableColumns, b.ColumnType, b.varTypes, conn.Functions);
            b.ExecList(f.StatementList.Statements);
            return TSqlValues.ConvertTo(TSqlTranslator.TypeText(((ScalarFunctionReturnType)f.ReturnType).DataType), b.returned, -1);
        }

        // ---- SQLite access ----

        private SqliteCommand NewCommand(string sql)
        {
            SqliteCommand c = new SqliteCommand(sql, conn, tx);
            foreach (KeyValuePair<string, object> v in vars) c.Parameters.AddWithValue(v.Key, v.Value ?? DBNull.Value);
            c.Parameters.AddWithValue("@__rowcount", rowCount);
            c.Parameters.AddWithValue("@__fetch_status", fetchStatus);
            return c;
        }

        private int Exec(string sql)
        {
            using (SqliteCommand c = NewCommand(sql)) return c.ExecuteNonQuery();
        }

        private void Dml(string sql)
        {
            int n = Exec(sql);
            RowsAffected = Math.Max(RowsAffected, 0) + n;
            rowCount = n;
        }

        private List<object[]> Query(string sql, out string[] names)
        {
            List<object[]> rows = new List<object[]>();
            using (SqliteCommand c = NewCommand(sql))
            using (SqliteDataReader r = c.ExecuteReader())
            {
                names = new string[r.FieldCount];
                for (int i = 0; i < names.Length; i++) names[i] = r.GetName(i);
                while (r.Read())
                {
                    object[] row = new object[names.Length];
                    r.GetValues(row);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>Declared types of a query's columns (null for an expression), as SQLite prepares it.</summary>
        private string[] DeclaredTypes(string sql, out string[] names)
        {
            sqlite3_stmt stmt;
            string tail;
            int rc = raw.sqlite3_prepare_v2(conn.Handle, sql, out stmt, out tail);
            using (stmt)
            {
                names = new string[rc == raw.SQLITE_OK ? raw.sqlite3_column_count(stmt) : 0];
                string[] types = new string[names.Length];
                for (int i = 0; i < types.Length; i++)
                {
                    names[i] = raw.sqlite3_column_name(stmt, i).utf8_to_string();
                    string t = raw.sqlite3_column_decltype(stmt, i).utf8_to_string();
                    types[i] = t == null ? null : t.Replace(" TEXT", "").Replace(" REAL", "");
                }
                return rc == raw.SQLITE_OK ? types : null;
            }
        }

        private object Eval(ScalarExpression e)
        {
            string[] names;
            List<object[]> rows = Query("SELECT " + tr.Render(e), out names);
            object v = rows.Count > 0 ? rows[0][0] : null;
            return v is DBNull ? null : v;
        }

        private bool Test(BooleanExpression e)
        {
            string[] names;
            List<object[]> rows = Query("SELECT CASE WHEN " + tr.Condition(e) + " THEN 1 ELSE 0 END", out names);
            return Convert.ToInt64(rows[0][0], CultureInfo.InvariantCulture) != 0;
        }

        private Cursor FindCursor(CursorId id)
        {
            Cursor c;
            if (id.Name.ValueExpression != null || !cursors.TryGetValue(id.Name.Identifier.Value.ToUpperInvariant(), out c))
                throw new InvalidOperationException("A cursor with the name '" + tr.Render(id.Name) + "' does not exist.");
            return c;
        }

        /// <summary>DECLARE @name type: a CHAR type without a length holds one character.</summary>
        private void Declare(string name, DataTypeReference dataType, object value)
        {
            string type = TSqlTranslator.TypeText(dataType);
            vars[name] = null;
            varTypes[name] = type.EndsWith("CHAR") ? type + "(1)" : type;
            if (value != null) Assign(name, value);
        }

        private void Assign(string name, object value)
        {
            if (!vars.ContainsKey(name)) throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
            string type;
            vars[name] = varTypes.TryGetValue(name, out type) ? TSqlValues.ConvertTo(type, value, -1) : (value is DBNull ? null : value);
        }

        // ---- statements ----

        private bool ExecList(IList<TSqlStatement> statements)
        {
            foreach (TSqlStatement s in statements)
                if (!Exec(s)) return false; // RETURN, BREAK or CONTINUE
            return true;
        }

        private static string Schema(string table) => table.StartsWith("#") || table.StartsWith("@") ? "temp" : "dbo";
        private static string Quote(string text) => "'" + text.Replace("'", "''") + "'";
        private static string Ctes(WithCtesAndXmlNamespaces w, TSqlTranslator tr) => w == null ? "" : tr.Render(w) + " ";

        /// <summary>A cursor: its query, run at OPEN; FETCH NEXT steps through the rows it gave.</summary>
        private sealed class Cursor
        {
            public string Sql;
            public List<object[]> Rows;
            public int Next;
        }

        /// <summary>Runs one statement; false after RETURN, BREAK or CONTINUE.</summary>
        private bool Exec(TSqlStatement s)
        {
            switch (s)
            {
                case SelectStatement sel:
                    Select(sel);
                    break;
                case InsertStatement ins:
                    InsertSpecification spec = ins.InsertSpecification;
                    string insert = tr.Insert(ins, spec.Columns.Count == 0 ? ColumnsBesideIdentity(TSqlTranslator.BaseName(spec.Target)) : null);
                    if (spec.OutputClause == null)
                    {
                        Dml(insert);
                        break;
                    }
                    string[] outNames, declaredOut = DeclaredTypes(insert, out outNames);
                    List<object[]> inserted = Query(insert, out outNames);
                    Results.Add(ResultSet.Build(outNames, declaredOut, null, inserted));
                    RowsAffected = Math.Max(RowsAffected, 0) + inserted.Count;
                    rowCount = inserted.Count;
                    break;
                case UpdateStatement u:
                    Dml(Ctes(u.WithCtesAndXmlNamespaces, tr) + tr.Update(u.UpdateSpecification));
                    break;
                case DeleteStatement d:
                    Dml(tr.DeleteThroughCte(d.DeleteSpecification, d.WithCtesAndXmlNamespaces) ?? Ctes(d.WithCtesAndXmlNamespaces, tr) + tr.Delete(d.DeleteSpecification));
                    break;
                case IfStatement i:
                    if (Test(i.Predicate)) return Exec(i.ThenStatement);
                    return i.ElseStatement == null || Exec(i.ElseStatement);
                case WhileStatement w:
                    while (Test(w.Predicate))
                    {
                        bool more = Exec(w.Statement);
                        int j = jump;
                        jump = 0;
                        if (j == 1) break;
                        if (!more && j == 0) return false;
                    }
                    break;
                case BreakStatement br:
                    jump = 1;
                    return false;
                case ContinueStatement co:
                    jump = 2;
                    return false;
                case DeclareCursorStatement dc:
                    if (dc.CursorDefinition.Select.Into != null) throw TSqlTranslator.NotEmulated("SELECT INTO in a cursor");
                    cursors[dc.Name.Value.ToUpperInvariant()] = new Cursor { Sql = tr.Statement(dc.CursorDefinition.Select) };
                    break;
                case OpenCursorStatement oc:
                    string[] cols;
                    Cursor opened = FindCursor(oc.Cursor);
                    opened.Rows = Query(opened.Sql, out cols);
                    opened.Next = 0;
                    break;
                case FetchCursorStatement fc:
                    // Only FETCH NEXT (or FETCH with no direction) is carried out, and any other
                    // direction throws. SQL Server also accepts PRIOR, FIRST, LAST, ABSOLUTE and
                    // RELATIVE on scrollable cursors.
                    if (fc.FetchType != null && fc.FetchType.Orientation != FetchOrientation.Next && fc.FetchType.Orientation != FetchOrientation.None)
                        throw TSqlTranslator.NotEmulated("FETCH " + fc.FetchType.Orientation);
                    Cursor cur = FindCursor(fc.Cursor);
                    if (cur.Rows == null) throw new InvalidOperationException("The cursor is not open.");
                    fetchStatus = cur.Next < cur.Rows.Count ? 0 : -1;
                    if (fetchStatus != 0) break;
                    object[] row = cur.Rows[cur.Next++];
                    for (int k = 0; k < fc.IntoVariables.Count; k++) Assign(TSqlTranslator.Var(fc.IntoVariables[k].Name), row[k]);
                    break;
                case CloseCursorStatement cc:
                    FindCursor(cc.Cursor).Rows = null;
                    break;
                case DeallocateCursorStatement dac:
                    FindCursor(dac.Cursor);
                    cursors.Remove(dac.Cursor.Name.Identifier.Value.ToUpperInvariant());
                    break;
                case BeginEndBlockStatement b:
                    return ExecList(b.StatementList.Statements);
                case TryCatchStatement t:
                    try { return ExecList(t.TryStatements.Statements); }
                    catch (Exception ex) when (!(ex is NotSupportedException))
                    {
                        if (conn is SqlServerStandInConnection) ((SqlServerStandInConnection)conn).ErrorMessage = ex.Message;
                        return ExecList(t.CatchStatements.Statements);
                    }
                case ReturnStatement r:
                    if (r.Expression != null) returned = Eval(r.Expression);
                    return false;
                case DeclareVariableStatement dv:
                    foreach (DeclareVariableElement e in dv.Declarations)
                        Declare(TSqlTranslator.Var(e.VariableName.Value), e.DataType, e.Value != null ? Eval(e.Value) : null);
                    break;
                case SetVariableStatement sv:
                    if (sv.CursorDefinition != null || sv.Expression == null) throw TSqlTranslator.NotEmulated("this SET statement");
                    string var = TSqlTranslator.Var(sv.Variable.Name);
                    object v = Eval(sv.Expression), old = vars.ContainsKey(var) ? vars[var] : null;
                    // Only =, += and -= are carried out, and the other compound assignments throw.
                    // SQL Server also accepts *=, /=, %=, &=, |= and ^= in SET.
                    if (sv.AssignmentKind == AssignmentKind.AddEquals) v = TSqlValues.Add(old, v, 1);
                    else if (sv.AssignmentKind == AssignmentKind.SubtractEquals) v = TSqlValues.Add(old, v, -1);
                    else if (sv.AssignmentKind != AssignmentKind.Equals) throw TSqlTranslator.NotEmulated("this compound assignment");
                    Assign(var, v);
                    break;
                case DeclareTableVariableStatement tv:
                    string tvName = TSqlTranslator.Var(tv.Body.VariableName.Value);
                    Exec("DROP TABLE IF EXISTS temp." + TSqlTranslator.Br(tvName));
                    CreateTable(tvName, tv.Body.Definition);
                    dropAtEnd.Add("temp." + TSqlTranslator.Br(tvName));
                    break;
                case CreateTableStatement ct:
                    CreateTable(ct.SchemaObjectName.BaseIdentifier.Value, ct.Definition);
                    break;
                case DropTableStatement dt:
                    foreach (SchemaObjectName o in dt.Objects) Exec("DROP TABLE " + (dt.IsIfExists ? "IF EXISTS " : "") + tr.Render(o));
                    break;
                case TruncateTableStatement tt:
                    Exec("DELETE FROM " + tr.Render(tt.TableName));
                    Reseed(tt.TableName.BaseIdentifier.Value, null);
                    break;
                case DbccStatement dbcc:
                    // DBCC CHECKIDENT is the only DBCC command run here, and every other DBCC
                    // command throws. CHECKIDENT changes the seed only when a new value follows
                    // RESEED; without one it does nothing, whereas SQL Server reports the identity
                    // value and may correct it.
                    if (dbcc.Command != DbccCommand.CheckIdent || dbcc.Literals.Count == 0) throw TSqlTranslator.NotEmulated("DBCC " + dbcc.Command);
                    string ident = tr.Render(dbcc.Literals[0].Value).Trim('\'', '[', ']');
                    if (dbcc.Literals.Count > 2) Reseed(ident.Substring(ident.LastIndexOf('.') + 1).Trim('[', ']'), TSqlValues.ToLong(Eval(dbcc.Literals[2].Value)));
                    break;
                case AlterTableAddTableElementStatement at:
                    // Columns can be added, but ALTER TABLE ... ADD of a constraint throws here,
                    // although SQL Server accepts it.
                    if (at.Definition.TableConstraints.Count > 0) throw TSqlTranslator.NotEmulated("ALTER TABLE ... ADD CONSTRAINT");
                    foreach (ColumnDefinition c in at.Definition.ColumnDefinitions)
                        Exec("ALTER TABLE " + tr.Render(at.SchemaObjectName) + " ADD COLUMN " + tr.ColumnDefinition(c));
                    break;
                case CreateIndexStatement ci:
                    string table = ci.OnName.BaseIdentifier.Value;
                    Exec("CREATE " + (ci.Unique ? "UNIQUE " : "") + "INDEX " + Schema(table) + "." + TSqlTranslator.Br(ci.Name.Value) + " ON " + TSqlTranslator.Br(table) + " ("
                        + string.Join(", ", ci.Columns.Select(c => tr.Render(c.Column) + (c.SortOrder == SortOrder.Descending ? " DESC" : ""))) + ")");
                    break;
                case CreateFunctionStatement cf: // run from its definition where a statement calls it
                    functions[cf.Name.BaseIdentifier.Value] = cf;
                    break;
                case CreateViewStatement cv: // in dbo, so that it may name dbo's tables
                    Exec("CREATE VIEW dbo." + TSqlTranslator.Br(cv.SchemaObjectName.BaseIdentifier.Value) + " AS " + tr.Statement(cv.SelectStatement));
                    break;
                case BeginTransactionStatement bt:
                    // Every BEGIN TRANSACTION opens a SQLite savepoint that shares the same name,
                    // and ROLLBACK goes back only to the latest one. In SQL Server, a ROLLBACK
                    // TRANSACTION without a savepoint name undoes everything back to the outermost
                    // BEGIN TRANSACTION and sets @@TRANCOUNT to zero.
                    Exec("SAVEPOINT tsql_tran");
                    break;
                case CommitTransactionStatement cm:
                    Exec("RELEASE tsql_tran");
                    break;
                case RollbackTransactionStatement rb:
                    Exec("ROLLBACK TO tsql_tran");
                    Exec("RELEASE tsql_tran");
                    break;
                case RaiseErrorStatement re:
                    if (TSqlValues.ToLong(Eval(re.SecondParameter)) <= 10) break;
                    // the message's %s / %d take the arguments after state, in turn
                    int arg = 0;
                    string msg = System.Text.RegularExpressions.Regex.Replace(TSqlValues.ToText(Eval(re.FirstParameter)) ?? "", @"%[-+ 0#]*\d*(\.\d+)?[sdiuxXo%]", m =>
                        m.Value == "%%" ? "%" : arg < re.OptionalParameters.Count ? TSqlValues.ToText(Eval(re.OptionalParameters[arg++])) ?? "(null)" : "(null)");
                    // A RAISERROR of severity above 10 throws InvalidOperationException here, with
                    // %s and %d replaced by the arguments as text. SqlClient throws SqlException,
                    // which carries the error's number, severity and state.
                    throw new InvalidOperationException(msg);
                    break;
                case ExecuteStatement ex:
                    Execute(ex.ExecuteSpecification);
                    break;
                // These statements have no effect here. SET ROWCOUNT n does not cut results to n
                // rows, SET NOCOUNT ON still leaves RowsAffected counting, and USE does not change
                // the database, unlike SQL Server.
                case PrintStatement p: case SetOnOffStatement so: case SetCommandStatement sc:
                case SetTransactionIsolationLevelStatement il: case SetRowCountStatement rc: case UseStatement us:
                    break; // nothing to do in the stand-in
                default:
                    Exec(tr.Statement(s));
                    break;
            }
            return true;
        }

        /// <summary>EXEC (string) and EXEC sp_executesql: the text runs as a batch of its own.</summary>
        private void Execute(ExecuteSpecification spec)
        {
            if (spec.Variable != null || spec.LinkedServer != null || spec.ExecuteContext != null) throw TSqlTranslator.NotEmulated("this form of EXEC");
            ExecutableStringList strings = spec.ExecutableEntity as ExecutableStringList;
            IList<ExecuteParameter> args = spec.ExecutableEntity.Parameters;
            StandInBatch inner = new StandInBatch(this);
            // Whatever procedure EXEC names is handled as sp_executesql: the first argument is run
            // as the batch text, and the next two set its parameters. SQL Server instead calls the
            // named procedure with those arguments.
            string text = strings != null ? string.Concat(strings.Strings.Select(x => TSqlValues.ToText(Eval(x))))
                : args.Count > 0 ? TSqlValues.ToText(Eval(args[0].ParameterValue)) : null;
            List<KeyValuePair<string, ExecuteParameter>> outputs = new List<KeyValuePair<string, ExecuteParameter>>();
            if (strings == null && args.Count > 1)
            {
                // sp_executesql @stmt, N'@a INT, @b NVARCHAR(10) OUTPUT', value, @b = @x OUTPUT
                string defs = TSqlValues.ToText(Eval(args[1].ParameterValue)) ?? "";
                defs = System.Text.RegularExpressions.Regex.Replace(defs, @"\s+(OUTPUT|OUT)\b", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                IList<ParseError> errors;
                TSqlScript decl = (TSqlScript)new TSql160Parser(true).Parse(new StringReader("DECLARE " + defs), out errors);
                if (errors.Count > 0) throw new InvalidOperationException(errors[0].Message);
                IList<DeclareVariableElement> parms = ((DeclareVariableStatement)decl.Batches[0].Statements[0]).Declarations;
                for (int i = 2; i < args.Count; i++)
                {
                    ExecuteParameter a = args[i];
                    string name = a.Variable != null ? TSqlTranslator.Var(a.Variable.Name) : TSqlTranslator.Var(parms[i - 2].VariableName.Value);
                    DeclareVariableElement d = parms.First(p => TSqlTranslator.Var(p.VariableName.Value) == name);
                    inner.vars[name] = null;
                    inner.varTypes[name] = TSqlTranslator.TypeText(d.DataType);
                    inner.Assign(name, Eval(a.ParameterValue));
                    if (a.IsOutput) outputs.Add(new KeyValuePair<string, ExecuteParameter>(name, a));
                }
            }
            // The inner batch shares the outer batch's cursors but keeps variables of its own.
            // Output parameters are copied back only after it ends, so an error inside leaves the
            // caller's variables unchanged.
            inner.Run(text);
            foreach (KeyValuePair<string, ExecuteParameter> o in outputs)
                Assign(TSqlTranslator.Var(((VariableReference)o.Value.ParameterValue).Name), inner.vars[o.Key]);
            Results.AddRange(inner.Results);
            if (inner.RowsAffected >= 0) RowsAffected = Math.Max(RowsAffected, 0) + inner.RowsAffected;
            rowCount = inner.rowCount;
        }

        /// <summary>TRUNCATE (seq null) and DBCC CHECKIDENT RESEED: the next IDENTITY value is seq + 1.</summary>
        private void Reseed(string table, object seq)
        {
            string sequence = Schema(table) + ".sqlite_sequence";
            try
            {
                Exec("DELETE FROM " + sequence + " WHERE name = " + Quote(table));
                if (seq != null) Exec("INSERT INTO " + sequence + " (name, seq) VALUES (" + Quote(table) + ", " + seq + ")");
            }
            catch (SqliteException) { }
        }

        private List<string> TableColumns(string table)
        {
            string[] names;
            return Query("SELECT name FROM pragma_table_info(" + Quote(table) + ", " + Quote(table.StartsWith("#") || table.StartsWith("@") ? "temp" : "dbo") + ")", out names)
                .Select(r => (string)r[0]).ToList();
        }

        /// <summary>The declared T-SQL type of a column of a table (#temp table, table variable), null if there is none.</summary>
        private string ColumnType(string table, string column)
        {
            string[] names;
            List<object[]> rows = Query("SELECT type FROM pragma_table_info(" + Quote(table.StartsWith("@") ? TSqlTranslator.Var(table) : table) + ", "
                + Quote(Schema(table)) + ") WHERE name = " + Quote(column) + " COLLATE NOCASE", out names);
            return rows.Count == 0 ? null : ((string)rows[0][0]).Replace(" TEXT", "").Replace(" REAL", "");
        }

        /// <summary>INSERT without a column list skips an IDENTITY column in SQL Server: the other columns, if it has one.</summary>
        private string ColumnsBesideIdentity(string table)
        {
            if (table == null) return null;
            string[] names;
            List<object[]> cols = Query("SELECT name, type, pk FROM pragma_table_info('" + table.Replace("'", "''") + "')", out names);
            if (!cols.Any(c => "INTEGER".Equals(c[1]) && 1L.Equals(c[2]))) return null;
            return string.Join(", ", cols.Where(c => !("INTEGER".Equals(c[1]) && 1L.Equals(c[2]))).Select(c => TSqlTranslator.Br((string)c[0])));
        }

        private void CreateTable(string name, TableDefinition def)
        {
            List<string> dates = new List<string>();
            string table = TSqlTranslator.Br(name), schema = Schema(name);
            Exec("CREATE TABLE " + schema + "." + table + " " + tr.TableDefinition(def, dates));
            if (name.StartsWith("#") && parameterized) dropAtEnd.Add(schema + "." + table);
            if (dates.Count == 0) return;
            // Date columns hold text "yyyy-MM-dd HH:mm:ss.fff" whatever form a date was written in.
            string set = string.Join(", ", dates.Select(d => TSqlTranslator.Br(d) + " = tsql_dt(" + TSqlTranslator.Br(d) + ")"));
            foreach (string ev in new string[] { "INSERT", "UPDATE" })
                Exec("CREATE TRIGGER " + schema + "." + TSqlTranslator.Br("tsql_dt_" + ev + "_" + name) + " AFTER " + ev + " ON " + table
                    + " BEGIN UPDATE " + table + " SET " + set + " WHERE rowid = NEW.rowid; END");
        }

        private void Select(SelectStatement sel)
        {
            string sql = tr.Statement(sel);
            string[] hintTypes, hintNames, names;
            TSqlTranslator.Hints(sel, out hintTypes, out hintNames);
            if (sel.Into != null)
            {
                SelectInto(sel.Into, sql, hintTypes);
                return;
            }
            QuerySpecification first = TSqlTranslator.FirstQuery(sel);
            Func<string, string> typeOf = q =>
            {
                string[] n, d = DeclaredTypes(q, out n);
                return d != null && d.Length > 0 ? d[0] : null;
            };
            for (int i = 0; hintTypes != null && first.FromClause != null && i < hintTypes.Length; i++)
            {
                ScalarExpression e = ((SelectScalarExpression)first.SelectElements[i]).Expression;
                ColumnReferenceExpression c = TSqlTranslator.TypedColumn(e);
                string[] t = hintTypes[i] != null || c == null ? null : DeclaredTypes("SELECT " + tr.Render(c) + " " + tr.Render(first.FromClause), out names);
                if (t != null) hintTypes[i] = t[0];
                c = c ?? e as ColumnReferenceExpression;
                if (hintTypes[i] == null && c != null) hintTypes[i] = tr.UnionColumnType(first.FromClause, c, typeOf);
            }
            for (int i = 0; hintTypes != null && sel.QueryExpression is BinaryQueryExpression && i < hintTypes.Length; i++)
                hintTypes[i] = TSqlTranslator.Wider(hintTypes[i], tr.BranchType(sel.QueryExpression, i, typeOf));
            string[] declared = DeclaredTypes(sql, out names);
            string cell;
            string[] cellNames;
            for (int i = 0; declared != null && i < declared.Length; i++)
                if (declared[i] == null && tr.PivotCells.TryGetValue(names[i], out cell)) declared[i] = DeclaredTypes(cell, out cellNames)[0];
            List<object[]> rows = Query(sql, out names);
            QuerySpecification spec = sel.QueryExpression as QuerySpecification;
            if (spec != null && spec.SelectElements.Any(e => e is SelectSetVariable))
            {
                if (rows.Count > 0)
                    for (int i = 0; i < spec.SelectElements.Count; i++)
                        Assign(TSqlTranslator.Var(((SelectSetVariable)spec.SelectElements[i]).Variable.Name), rows[rows.Count - 1][i]);
                rowCount = rows.Count;
                return;
            }
            if (hintNames != null && hintNames.Length == names.Length)
                for (int i = 0; i < names.Length; i++)
                    if (hintNames[i] != null) names[i] = hintNames[i];
            Results.Add(ResultSet.Build(names, declared, hintTypes != null && hintTypes.Length == names.Length ? hintTypes : null, rows));
            rowCount = rows.Count;
        }

        private void SelectInto(SchemaObjectName into, string sql, string[] hints)
        {
            string name = into.BaseIdentifier.Value;
            string target = Schema(name) + "." + TSqlTranslator.Br(name);
            string[] names, declared = DeclaredTypes(sql, out names);
            List<string> cols = new List<string>();
            for (int i = 0; i < names.Length; i++)
            {
                string type = declared != null && declared[i] != null ? declared[i] : hints != null && i < hints.Length ? hints[i] : null;
                cols.Add(TSqlTranslator.Br(names[i]) + " " + TSqlTranslator.ColumnType(type));
            }
            Exec("CREATE TABLE " + target + " (" + string.Join(", ", cols) + ")");
            Dml("INSERT INTO " + target + " " + sql);
            if (name.StartsWith("#") && parameterized) dropAtEnd.Add(target);
        }
    }
}
