using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A row of the register of the changes of address: when, for whom, the old and the new address.
    /// </summary>
    public class AddressChangeReportItem : BaseReportItem
    {
        public AddressChangeReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public DateTime? Date => Attributes[AddressChangeReportAttributes.Date].CastTo<DateTime?>();
        public string Name => Attributes[AddressChangeReportAttributes.Name].CastTo<string>();
        public string From => Attributes[AddressChangeReportAttributes.From].CastTo<string>();
        public string To => Attributes[AddressChangeReportAttributes.To].CastTo<string>();
    }
}
