using System.Collections.Generic;

namespace OBVATO.Core
{
    /// <summary>
    /// The date formats offered to the users, kept as a setting value.
    /// </summary>
    public class AvailableDateFormatList : BaseMetaData
    {
        public AvailableDateFormatList()
        {
            Data = new List<string>();
        }

        public AvailableDateFormatList(List<string> data)
        {
            Data = data;
        }

        public List<string> Data { get; set; }
    }

    public class AvailableDateFormatListMetaDataFactory : MetaDataFactoryRegister<AvailableDateFormatList>
    {
        public AvailableDateFormatListMetaDataFactory()
            : base(() => new AvailableDateFormatList())
        {
        }
    }
}
