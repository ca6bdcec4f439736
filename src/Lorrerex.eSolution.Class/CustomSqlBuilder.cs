using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Lorrerex.eSolution.Class
{
    /// <summary>
    /// Builds one parameterised SELECT, INSERT, UPDATE or DELETE on TableName for the business object T.
    /// Identifiers are bracket-quoted; every value goes into sqlParameters under "@" + its column name
    /// (a number is appended when a column occurs twice, e.g. in SET and in WHERE).
    /// </summary>
    public class CustomSqlBuilder<T>
    {
        private readonly StringBuilder sql = new StringBuilder();
        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        private bool hasWhere;

        public string TableName { get; set; }

        public string Sql
        {
            get { return sql.ToString(); }
        }

        public Dictionary<string, object> sqlParameters
        {
            get { return parameters; }
        }

        public void Select(params string[] columns)
        {
            Reset();
            List<string> quoted = new List<string>();
            foreach (string column in columns)
                quoted.Add(Quote(column));
            sql.Append("SELECT ").Append(String.Join(", ", quoted)).Append(" FROM ").Append(Table());
        }

        public void Insert(List<string> columns, T obj)
        {
            Reset();
            List<string> quoted = new List<string>();
            List<string> names = new List<string>();
            foreach (string column in columns)
            {
                quoted.Add(Quote(column));
                names.Add(AddParameter(column, ValueOf(obj, column)));
            }
            sql.Append("INSERT INTO ").Append(Table()).Append(" (").Append(String.Join(", ", quoted))
               .Append(") VALUES (").Append(String.Join(", ", names)).Append(")");
        }

        public CustomSqlBuilder<T> Update(List<string> columns, T obj)
        {
            Reset();
            List<string> sets = new List<string>();
            foreach (string column in columns)
                sets.Add(Quote(column) + " = " + AddParameter(column, ValueOf(obj, column)));
            sql.Append("UPDATE ").Append(Table()).Append(" SET ").Append(String.Join(", ", sets));
            return this;
        }

        /// <summary>Refuses to run without a condition, so a whole table is never deleted by mistake.</summary>
        public void Delete(params QI[] conditions)
        {
            if (conditions == null || conditions.Length == 0)
                throw new ArgumentException("Delete needs at least one condition.", "conditions");
            Reset();
            sql.Append("DELETE FROM ").Append(Table());
            Where(conditions);
        }

        /// <summary>Appends the conditions joined by AND; a later call adds to the same WHERE clause.</summary>
        public void Where(params QI[] conditions)
        {
            foreach (QI condition in conditions)
            {
                sql.Append(hasWhere ? " AND " : " WHERE ");
                hasWhere = true;
                if (condition.Value == null || condition.Value == DBNull.Value)
                    sql.Append(Quote(condition.Column)).Append(" IS NULL");
                else
                    sql.Append(Quote(condition.Column)).Append(" = ").Append(AddParameter(condition.Column, condition.Value));
            }
        }

        // Each statement replaces the previous one with its parameters.
        private void Reset()
        {
            sql.Length = 0;
            parameters.Clear();
            hasWhere = false;
        }

        private string Table()
        {
            if (String.IsNullOrEmpty(TableName))
                throw new InvalidOperationException("TableName must be set before the statement is built.");
            List<string> parts = new List<string>();
            foreach (string part in TableName.Split('.'))
                parts.Add(Quote(part));
            return String.Join(".", parts);
        }

        private string AddParameter(string column, object value)
        {
            string name = "@" + column;
            for (int i = 2; parameters.ContainsKey(name); i++)
                name = "@" + column + i;
            parameters.Add(name, value);
            return name;
        }

        private static object ValueOf(T obj, string column)
        {
            PropertyInfo property = typeof(T).GetProperty(column, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null)
                throw new ArgumentException("'" + typeof(T).Name + "' has no property for the column '" + column + "'.", "column");
            return obj == null ? null : property.GetValue(obj, null);
        }

        private static string Quote(string identifier)
        {
            return "[" + identifier.Replace("]", "]]") + "]";
        }
    }
}
