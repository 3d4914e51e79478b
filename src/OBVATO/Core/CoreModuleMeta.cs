/*
 * Wraps a string-to-string dictionary of date formats as BaseMetaData, so CoreModule can store it
 * as a setting value, and registers a factory that builds an empty instance.
 */
using System.Collections.Generic;

namespace OBVATO.Core
{
    public class DateFormatDictionary : BaseMetaData
    {
        /// <summary>
        /// for serializer deserializer
        /// </summary>
        public DateFormatDictionary()
        {
            Data = new Dictionary<string, string>();
        }

        public DateFormatDictionary(Dictionary<string, string> data)
        {
            // Keeps the given dictionary itself, including null.
            Data = data;
        }

        public Dictionary<string, string> Data
        {
            get;
            set;
        }
    }

    public class DateFormatDictionaryMetaDataFactory : MetaDataFactoryRegister<DateFormatDictionary>
    {
        public DateFormatDictionaryMetaDataFactory() :
            base(() =>
            {
                return new DateFormatDictionary();
            })
        { }

    }
}
