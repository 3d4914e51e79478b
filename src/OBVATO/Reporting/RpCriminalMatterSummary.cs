/*
 * Builds the report data for a criminal matter: the base matter summary plus a row of criminal
 * metadata fields. The row copies court, date, location, investigation and risk values from the
 * matter's criminal metadata object. It uses a criminal matter model for the jurisdiction and,
 * unless number validation is disabled, the courthouse name and address.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Extensions;
using System;



namespace OBVATO.Reporting
{
    public class RpCriminalMatterSummary : RpMatterSummary
    {
        public RpCriminalMetaDataRow CriminalSummary { get; set; }
        public RpCriminalMatterSummary(Matter matter)
            : base(matter)
        {

            CriminalSummary = new RpCriminalMetaDataRow(matter);

        }
    }

    public class RpCriminalMetaDataRow
    {
        public string CourtNumber { get; set; }
        public DateTime? SignificationDate { get; set; }
        public DateTime? PrescriptionDate { get; set; }
        public DateTime? EventDate { get; set; }
        public string EventLocation { get; set; }
        public bool IsInvestigated { get; set; }
        public decimal RiskOfLoss { get; set; }

        public string JurisdictionName { get; set; }
        public string CourtName { get; set; }
        public string CourtAddress { get; set; }

        public RpCriminalMetaDataRow(Matter matter)
        {
            //Matter info
            if (matter.MatterTypeMetaData == null) return;
            // A missing metadata object, or one of another type, returns early and leaves all
            // properties at their defaults: null text and dates, false and zero.
            if (matter.MatterTypeMetaData.MetaDataObject as CriminalMatterBaseMetaData == null) return;
            var lst = matter.MatterTypeMetaData.MetaDataObject as CriminalMatterBaseMetaData;

            this.CourtNumber = lst.CourtNumber;
            this.SignificationDate = lst.SignificationDate;
            this.PrescriptionDate = lst.PrescriptionDate;
            this.EventDate = lst.EventDate;
            this.EventLocation = lst.EventLocation;
            // Kept as a bool here, not converted to yes/no text.
            this.IsInvestigated = lst.IsInvestigated;
            this.RiskOfLoss = lst.RiskOfLoss;

            var model = new CriminalMatterModel(matter);
            this.JurisdictionName = model.JuridictionName;
            if (!model.DisableNumberValidation)
            {
                var district = model.JuridicialDistrictModel;
                if (district != null && district.Courthouse != null)
                {
                    this.CourtName = district.Courthouse.ActorName;
                    // Court name and address stay null when there is no courthouse. A courthouse
                    // without an address gives an empty string.
                    this.CourtAddress = district.Courthouse.Address != null ? district.Courthouse.Address.FormatedAddress : string.Empty;
                }
                
            }
           
        }
    }

}
