using System;

namespace Lorrerex.eSolution.Class
{
    /// <summary>
    /// A query item: one "column = value" condition of a WHERE clause built by CustomSqlBuilder.
    /// A null value is matched with IS NULL.
    /// </summary>
    public class QI
    {
        internal readonly string Column;
        internal readonly object Value;

        public QI(string column, object value)
        {
            if (String.IsNullOrEmpty(column))
                throw new ArgumentException("A condition needs a column.", "column");
            Column = column;
            Value = value;
        }
    }
}
