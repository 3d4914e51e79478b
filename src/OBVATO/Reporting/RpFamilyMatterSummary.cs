/*
 * Builds the report summary for a family matter: the base summary from RpMatterSummary plus a flat
 * row of family fields. The row's constructor first copies dates and the court number from the
 * matter's FamilyMatterBaseMetaData. It then builds a FamilyMatterModel to fill the jurisdiction
 * and courthouse fields. The summary constructor creates this row once, after the base constructor
 * has run.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Extensions;
using System;



namespace OBVATO.Reporting
{
    public class RpFamilyMatterSummary : RpMatterSummary
    {
        public RpFamilyMetaDataRow FamilySummary { get; set; }
        public RpFamilyMatterSummary(Matter matter)
            : base(matter)
        {

            // The row is always created, so FamilySummary is never null even when every field in
            // it is left empty.
            FamilySummary = new RpFamilyMetaDataRow(matter);

        }
    }

    /// <summary>
    /// Family metadata row. Dates stay null when the metadata is missing or of another type.
    /// </summary>
    public class RpFamilyMetaDataRow
    {
        public string CourtNumber { get; set; }
        public DateTime? SignificationDate { get; set; }
        public DateTime? PrescriptionDate { get; set; }
        public DateTime? WeddingDate { get; set; }
        public DateTime? DivorceDate { get; set; }
        public DateTime? AdoptionDate { get; set; }
        public DateTime? JudgmentChildSupportDate { get; set; }

        public string JurisdictionName { get; set; }
        public string CourtName { get; set; }
        public string CourtAddress { get; set; }

        public RpFamilyMetaDataRow(Matter matter)
        {
            //Matter info
            if (matter.MatterTypeMetaData == null) return;
            // The as-cast gives null for any other metadata type, such as civil or criminal, so
            // construction stops here and the strings stay null along with the dates.
            if (matter.MatterTypeMetaData.MetaDataObject as FamilyMatterBaseMetaData == null) return;
            var lst = matter.MatterTypeMetaData.MetaDataObject as FamilyMatterBaseMetaData;

            this.CourtNumber = lst.CourtNumber;
            this.SignificationDate = lst.SignificationDate;
            this.PrescriptionDate = lst.PrescriptionDate;
            this.WeddingDate = lst.WeddingDate;
            this.DivorceDate = lst.DivorceDate;
            this.AdoptionDate = lst.AdoptionDate;
            this.JudgmentChildSupportDate = lst.JudgmentChildSupportDate;

            // Court name and address are filled only when number validation is on and a courthouse
            // exists; the jurisdiction name is filled regardless.
            var model = new FamilyMatterModel(matter);
            this.JurisdictionName = model.JuridictionName;
            if (!model.DisableNumberValidation)
            {
                var district = model.JuridicialDistrictModel;
                if (district != null && district.Courthouse != null)
                {
                    this.CourtName = district.Courthouse.ActorName;
                    // A courthouse with no address gives an empty string, while no courthouse at
                    // all leaves CourtAddress null, so a report can tell the two cases apart.
                    this.CourtAddress = district.Courthouse.Address != null ? district.Courthouse.Address.FormatedAddress : string.Empty;
                }

            }
           
        }
    }

}
