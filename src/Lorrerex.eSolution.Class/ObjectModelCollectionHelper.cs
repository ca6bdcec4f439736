using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;

namespace Lorrerex.eSolution.Class
{
    /// <summary>
    /// Maps a business object onto its table by reflection: the table is the one its DAL declares
    /// (the "tablename" constant of Lorrerex.eSolution.ePayroll.DAL.[class]DAL), else the class name;
    /// a column is a public readable property of a simple type (string, number, bool, date, enum, Guid,
    /// byte[] or their nullable forms), named as the property. "CustomizeCompany" is the client's
    /// customisation setting, never a column; "ID" is the identity column.
    /// </summary>
    public static class ObjectModelCollectionHelper
    {
        private const string IdColumn = "ID";
        private const string CustomizeCompanyProperty = "CustomizeCompany";
        private const string DalNamespace = "Lorrerex.eSolution.ePayroll.DAL.";

        public static string GetTableName(Type type)
        {
            Type dal = typeof(ObjectModelCollectionHelper).Assembly.GetType(DalNamespace + type.Name + "DAL", false, true);
            FieldInfo tableName = dal == null ? null : dal.GetField("tablename", BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (tableName != null && tableName.FieldType == typeof(string) && tableName.IsLiteral)
                return (string)tableName.GetRawConstantValue();
            return type.Name;
        }

        /// <summary>The column of a property; throws if the type has no column of that name.</summary>
        public static string GetColumn(Type type, string propertyName)
        {
            PropertyInfo property = String.IsNullOrEmpty(propertyName) ? null
                : type.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            if (property == null || !IsColumn(property))
                throw new ArgumentException("'" + type.Name + "' has no column '" + propertyName + "'.", "propertyName");
            return property.Name;
        }

        /// <summary>Every column of T.</summary>
        public static List<string> GetColumns<T>(T obj)
        {
            return GetColumns<T>(obj, String.Empty, true, true);
        }

        /// <summary>
        /// The columns of T: includeNullValues false leaves out those whose value in obj is null, includeId false
        /// leaves out the identity column ID. customizeCompany is accepted for the client's customised columns, but
        /// the business objects carry no per-client marking, so every column applies to every client.
        /// </summary>
        public static List<string> GetColumns<T>(T obj, string customizeCompany, bool includeNullValues, bool includeId)
        {
            List<string> columns = new List<string>();
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!IsColumn(property))
                    continue;
                if (!includeId && String.Equals(property.Name, IdColumn, StringComparison.OrdinalIgnoreCase))
                    continue;
                if (!includeNullValues && (obj == null || property.GetValue(obj, null) == null))
                    continue;
                columns.Add(property.Name);
            }
            return columns;
        }

        /// <summary>
        /// "column = value" for each column whose value in obj is set: not null, not an empty string and
        /// not the default of a value type (0, false, DateTime.MinValue ...).
        /// </summary>
        public static List<QI> GetConditions<T>(T obj)
        {
            List<QI> conditions = new List<QI>();
            if (obj == null)
                return conditions;
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!IsColumn(property))
                    continue;
                object value = property.GetValue(obj, null);
                if (value == null || (value is string && ((string)value).Length == 0))
                    continue;
                if (value.GetType().IsValueType && value.Equals(Activator.CreateInstance(value.GetType())))
                    continue;
                conditions.Add(new QI(property.Name, value));
            }
            return conditions;
        }

        /// <summary>The name of the property a lambda such as x => x.ID reads.</summary>
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression)
                body = ((UnaryExpression)body).Operand;
            MemberExpression member = body as MemberExpression;
            if (member == null || !(member.Member is PropertyInfo))
                throw new ArgumentException("The expression must read a property, as in x => x.ID.", "property");
            return member.Member.Name;
        }

        private static bool IsColumn(PropertyInfo property)
        {
            if (!property.CanRead || property.GetIndexParameters().Length > 0
                || String.Equals(property.Name, CustomizeCompanyProperty, StringComparison.OrdinalIgnoreCase))
                return false;
            Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid) || type == typeof(byte[]);
        }
    }
}
