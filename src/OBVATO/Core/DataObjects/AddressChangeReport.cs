using System;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The register of the changes of address of a corporation in a period (StartDate to EndDate,
    /// either open), with the names in the given language (DAAddressChangeReport rows as
    /// AddressChangeReportItem).
    /// </summary>
    public class AddressChangeReport : BaseReport<AddressChangeReportItem>
    {
        private readonly int m_CorporationId;
        private readonly string m_Language;

        public AddressChangeReport(int corporationId, string language, Context context) : base(context)
        {
            m_CorporationId = corporationId;
            m_Language = language;
        }

        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAAddressChangeReport(Context.Storage, m_CorporationId, m_Language, StartDate, EndDate);
        }

        protected override AddressChangeReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new AddressChangeReportItem(attributes, Context);
        }
    }
}
