using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// The help links of the application (help key to address), kept as a setting value.
    /// </summary>
    public class CoreHelpDictionary : BaseMetaData
    {
        public CoreHelpDictionary()
        {
            Data = new Dictionary<string, string>();
        }

        public CoreHelpDictionary(Dictionary<string, string> data)
        {
            Data = data;
        }

        public Dictionary<string, string> Data { get; set; }
    }

    public class CoreHelpDictionaryMetaDataFactory : MetaDataFactoryRegister<CoreHelpDictionary>
    {
        public CoreHelpDictionaryMetaDataFactory()
            : base(() => new CoreHelpDictionary())
        {
        }
    }
}
