/*
 * Summarizes a labor matter by reusing the civil metadata row, which stays empty unless the
 * metadata is civil-typed.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;

namespace OBVATO.Reporting
{
    public class RpLaborMatterSummary : RpMatterSummary
    {
        public RpCivilMetaDataRow LaborSummary { get; set; }
        public RpLaborMatterSummary(Matter matter)
            : base(matter)
        {

            LaborSummary = new RpCivilMetaDataRow(matter);

        }
    }

}
