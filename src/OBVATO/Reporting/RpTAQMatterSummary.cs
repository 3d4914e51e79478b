/*
 * Builds the report data for a TAQ matter: the base summary plus a row that copies the court
 * numbers, appeal date and amounts from the matter's TAQ metadata object.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.Resources;
using System;

namespace OBVATO.Reporting
{
    public class RpTAQMatterSummary : RpMatterSummary
    {
        public RpTAQMetaDataRow TAQSummary { get; set; }
        public RpTAQMatterSummary(Matter matter)
            : base(matter)
        {

            TAQSummary = new RpTAQMetaDataRow(matter);

        }
    }
    public class RpTAQMetaDataRow
    {
        public string CourtNumber { get; set; }
        public string CourtNumberOne { get; set; }
        public string CourtNumberTwo { get; set; }
        public string CourtNumberThree { get; set; }
        public DateTime? AppealDate { get; set; }
        public decimal AppealAmount { get; set; }
        public decimal SettlementAmount { get; set; }

        public RpTAQMetaDataRow(Matter matter)
        {
            //Matter info
            if (matter.MatterTypeMetaData == null) return;
            // A missing or differently typed metadata object returns early, leaving the text null,
            // the date null and both amounts zero.
            if (matter.MatterTypeMetaData.MetaDataObject as TAQMatterBaseMetaData == null) return;
            var lst = matter.MatterTypeMetaData.MetaDataObject as TAQMatterBaseMetaData;

            // Unlike the civil and criminal rows, no matter model is consulted, so this row has no
            // jurisdiction or courthouse data.
            this.CourtNumber = lst.CourtNumber;
            this.CourtNumberOne = lst.CourtNoOne;
            this.CourtNumberTwo = lst.CourtNoTwo;
            this.CourtNumberThree = lst.CourtNoThree;
            this.AppealDate = lst.AppealDate;
            this.AppealAmount = lst.AppealAmount;
            this.SettlementAmount = lst.SettlementAmount;

        }

    }

}
