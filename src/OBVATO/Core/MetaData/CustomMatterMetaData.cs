/*
 * Carries custom matter values as keyed entries and as tables of rows of such entries. Each entry
 * keeps its value in one of five nullable typed slots, and SetValue and GetValue pick the slot
 * from the generic type argument alone. Lists and properties start null; nothing here creates
 * them.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class CustomMatterMetaData : BaseMetaData
    {
        public List<CustomMatterMetaDataKeyValue> CustomMatterMetaDataKeyValues { get; set; }
        public List<CustomMatterMetaDataTable> Tables { get; set; }
        public CustomMatterMetaData() : base() { }
    }

    public class CustomMatterMetaDataTable
    {
        public string Key { get; set; }
        public List<CustomMatterMetaDataTableRow> Rows { get; set; }
    }
    public class CustomMatterMetaDataTableRow
    {
        public List<CustomMatterMetaDataKeyValue> Values { get; set; }
    }

    public class CustomMatterMetaDataKeyValue
    {
        public bool IsRequired { get; set; }
        public string Key { get; set; }
        public bool? BoolValue { get; set; }
        public DateTime? DateValue { get; set; }
        public string StringValue { get; set; }
        public int? IntegerValue { get; set; }
        public decimal? DecimalValue { get; set; }
        public string PropertyError { get; set; }

        /// <summary>
        /// Dispatch uses the exact static T. SetValue&lt;bool?&gt;(true) fills BoolValue, whereas
        /// SetValue(true) infers T as bool, matches no branch and stores nothing. The other slots
        /// are never cleared, so an entry can hold several values at once.
        /// </summary>
        public void SetValue<T>(T value)
        {
            var convert = typeof(T);
            if (convert == typeof(bool?))
            {
                BoolValue = value as bool?;
            }
            else if (convert == typeof(DateTime?))
            {
                DateValue = value as DateTime?;
            }
            else if (convert == typeof(string))
            {
                StringValue = value as string;
            }
            else if (convert == typeof(int?))
            {
                IntegerValue = value as int?;
            }
            else if (convert == typeof(decimal?))
            {
                DecimalValue = value as decimal?;
            }
        }

        /// <summary>
        /// T must be a reference type, so GetValue&lt;string&gt;() returns StringValue. Any class
        /// type not listed falls through to null.
        /// </summary>
        public T GetValue<T>() where T : class
        {
            var convert = typeof(T);

            if (convert == typeof(bool?))
                return BoolValue as T;
            else if (convert == typeof(DateTime?))
                return DateValue as T;
            else if (convert == typeof(string))
                return StringValue as T;
            else if (convert == typeof(int?))
                return IntegerValue as T;
            else if (convert == typeof(decimal?))
                return DecimalValue as T;
            else
                return null;
        }
    }

    public class CustomMatterMetaDataFactory : MetaDataFactoryRegister<CustomMatterMetaData>
    {

        /// <summary>
        /// Each call gives an instance whose key/value and table lists are both null.
        /// </summary>
        public CustomMatterMetaDataFactory() : base(() => new CustomMatterMetaData())
        {
        }
    }
}
