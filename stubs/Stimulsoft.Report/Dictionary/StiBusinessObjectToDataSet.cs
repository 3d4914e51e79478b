// Stand-in for Stimulsoft.Report.Dictionary.StiBusinessObjectToDataSet (Stimulsoft reporting, not served):
// turns an object or a list of objects into a DataSet. The table is named as given; each public readable
// property of a plain type (text, number, date, enum, bytes...) becomes a column; a property holding another
// object or a list becomes a table named after the property, filled the same way, down to a few levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

namespace Stimulsoft.Report.Dictionary
{
    /// <summary>
    /// A DataSet comes back as is and a DataTable as a copy in a new set; anything else is walked
    /// by AddObjects. Items are tracked by reference, so an object met twice, even under another
    /// table, adds only its first row. Properties that share a name share one table, and a column
    /// is added the first time a row needs it. A nested object is read only while the level is
    /// below c_MaxLevel, so at most three levels below the top table are filled.
    /// </summary>
    public class StiBusinessObjectToDataSet
    {
        private const int c_MaxLevel = 3;

        public DataSet ConvertBusinessObjectToDataSet(string name, object data)
        {
            if (data is DataSet dataSet)
                return dataSet;

            var result = new DataSet();
            if (data is DataTable table)
            {
                result.Tables.Add(table.Copy());
                return result;
            }
            AddObjects(result, name, data, 0, new HashSet<object>(ReferenceComparer.Instance));
            return result;
        }

        private static void AddObjects(DataSet dataSet, string tableName, object data, int level, HashSet<object> visited)
        {
            var items = data is IEnumerable enumerable && !(data is string)
                ? enumerable.Cast<object>().Where(x => x != null).ToList()
                : new List<object> { data };

            DataTable table = dataSet.Tables[tableName] ?? dataSet.Tables.Add(tableName);
            Type itemType = ElementType(data);
            if (itemType != null && IsPlain(itemType))
            {
                // A list of plain values becomes a one-column table.
                EnsureColumn(table, "Value", itemType);
                foreach (var item in items)
                    table.Rows.Add(item);
                return;
            }
            foreach (var property in Properties(itemType))
            {
                if (IsPlain(property.PropertyType))
                    EnsureColumn(table, property.Name, property.PropertyType);
            }

            foreach (var item in items)
            {
                if (item == null || !visited.Add(item))
                    continue;
                DataRow row = table.NewRow();
                foreach (var property in Properties(item.GetType()))
                {
                    object value = Read(property, item);
                    if (IsPlain(property.PropertyType))
                    {
                        EnsureColumn(table, property.Name, property.PropertyType);
                        row[property.Name] = value ?? DBNull.Value;
                    }
                    else if (value != null && level < c_MaxLevel)
                    {
                        AddObjects(dataSet, property.Name, value, level + 1, visited);
                    }
                }
                table.Rows.Add(row);
            }
        }

        private static Type ElementType(object data)
        {
            if (data == null)
                return null;
            Type type = data.GetType();
            if (data is string || !(data is IEnumerable))
                return type;
            if (type.IsArray)
                return type.GetElementType();
            var generic = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(x => x.IsGenericType && x.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            return generic != null ? generic.GetGenericArguments()[0] : typeof(object);
        }

        private static IEnumerable<PropertyInfo> Properties(Type type)
        {
            if (type == null)
                return Enumerable.Empty<PropertyInfo>();
            return type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(x => x.CanRead && x.GetIndexParameters().Length == 0);
        }

        private static object Read(PropertyInfo property, object item)
        {
            try
            {
                return property.GetValue(item, null);
            }
            catch (TargetInvocationException)
            {
                // A property that fails to read is left empty, as a report would show it.
                return null;
            }
        }

        private static void EnsureColumn(DataTable table, string name, Type type)
        {
            if (!table.Columns.Contains(name))
                table.Columns.Add(name, Nullable.GetUnderlyingType(type) ?? type);
        }

        private static bool IsPlain(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(DateTime) || type == typeof(DateTimeOffset) || type == typeof(TimeSpan)
                || type == typeof(Guid) || type == typeof(byte[]);
        }

        private sealed class ReferenceComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceComparer Instance = new ReferenceComparer();

            public new bool Equals(object x, object y)
            {
                return ReferenceEquals(x, y);
            }

            public int GetHashCode(object obj)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(obj);
            }
        }
    }
}
