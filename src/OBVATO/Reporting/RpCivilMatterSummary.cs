/*
 * Builds the report data for a civil matter: the base matter summary plus a row of civil metadata.
 * The row copies fields from the matter's civil metadata object and turns the investigated flag
 * into yes/no report text. It then asks a civil matter model for the jurisdiction and, when number
 * validation is on, for the courthouse name and address.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Reporting
{
    public class RpCivilMatterSummary : RpMatterSummary
    {
        public RpCivilMetaDataRow CivilSummary { get; set; }
        public RpCivilMatterSummary(Matter matter)
            : base(matter)
        {

            CivilSummary = new RpCivilMetaDataRow(matter);

        }
    }

    public class RpCivilMetaDataRow
    {
        public string CourtNumber { get; set; }
        public DateTime? SignificationDate { get; set; }
        public DateTime? PrescriptionDate { get; set; }
        public DateTime? EventDate { get; set; }
        public string EventLocation { get; set; }
        public string IsInvestigated { get; set; }
        public DateTime? AppealDate { get; set; }
        public DateTime? ReceptionDate { get; set; }
        public decimal AppealAmount { get; set; }
        public decimal SettlementAmount { get; set; }
        public decimal RiskOfLoss { get; set; }

        public string JurisdictionName { get; set; }
        public string CourtName { get; set; }
        public string CourtAddress { get; set; }

        public RpCivilMetaDataRow(Matter matter)
        {
            //Matter info
            if (matter.MatterTypeMetaData == null) return;
            // The as-cast yields null when the metadata object is missing or of another type.
            // Either early return leaves every property at its default: null text, null dates and
            // zero amounts.
            if (matter.MatterTypeMetaData.MetaDataObject as CivilMatterBaseMetaData == null) return;
            var lst = matter.MatterTypeMetaData.MetaDataObject as CivilMatterBaseMetaData;

            this.CourtNumber = lst.CourtNumber;
            this.SignificationDate = lst.SignificationDate;
            this.PrescriptionDate = lst.PrescriptionDate;
            this.EventDate = lst.EventDate;
            // Unlike the criminal row, the flag is stored as localized yes or no text from the
            // report resources.
            this.IsInvestigated = lst.IsInvestigated ? JCReportingStrings.TxtYes : JCReportingStrings.TxtNo;
            this.AppealDate = lst.AppealDate;
            this.AppealAmount = lst.AppealAmount;
            this.ReceptionDate = lst.ReceptionDate;
            this.SettlementAmount = lst.SettlementAmount;
            this.RiskOfLoss = lst.RiskOfLoss;
            this.EventLocation = lst.EventLocation;


            var model = new CivilMatterModel(matter);
            this.JurisdictionName = model.JuridictionName;
            // The jurisdiction name is set either way. Court name and address are filled only when
            // validation is not disabled and a courthouse is known; otherwise both stay null.
            if (!model.DisableNumberValidation)
            {
                var district = model.JuridicialDistrictModel;
                if (district != null && district.Courthouse != null)
                {
                    this.CourtName = district.Courthouse.ActorName;
                    // A courthouse without an address gives an empty string here, not null.
                    this.CourtAddress = district.Courthouse.Address != null ? district.Courthouse.Address.FormatedAddress : string.Empty;
                }
            }
        }
    }

}
