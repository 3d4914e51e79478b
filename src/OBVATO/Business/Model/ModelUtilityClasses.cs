/*
 * Plain property bags with no logic. RpInvoiceExtra carries the options and amounts used to
 * produce an invoice, and InvoicePayers describes one payer. Their meaning comes entirely from the
 * code that fills and reads them.
 */
using OBVATO.Classes.Logic;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Utility;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    public class RpInvoiceExtra
    {
        public decimal AdvancesMnt { get; set; }

        public decimal PreviousBalance { get; set; }
        public string Remark { get; set; }

        public Address InvoiceAddress { get; set; }

        public DateTime TECLimitDate { get; set; }

        /// <summary>
        /// Not initialized here, so it is null until a caller assigns a list.
        /// </summary>
        public List<InvoicePayers> Payers { get; set; }

        public int TemplateId { get; set; }

        public bool PrintFeeAmount { get; set; }

        public bool PrintZero { get; set; }

        public bool PrintEmployeeInitial { get; set; }

        public bool PrintActivityTime { get; set; }

        public bool PrintTotalTime { get; set; }

        public bool PrintPreviousBalance { get; set; }

        public bool PrintFeeDate { get; set; }

        public bool PrintOutlayDate { get; set; }

        public bool PrintVentilation { get; set; }

        public bool PrintCumulative { get; set; }

        public bool PrintAdvance { get; set; }

        public bool PrintCity { get; set; }

        public bool DetailActivity { get; set; }

        public bool PreviousBalanceToday { get; set; }

        /// <summary>
        /// These fee-percentage values are set independently. Nothing in this class derives the
        /// amount from the percentage or checks that they agree.
        /// </summary>
        public decimal ChargeFeePercentage { get; set; }
        public decimal ChargeFeePercentageMnt { get; set; }
        public string ChargeFeePercentageRemark { get; set; }
        public decimal FeeMajorationPercentage { get; set; }

        public string AdjustFeeRemark { get; set; }

        public string AdjustFeeJudicialRemark { get; set; }

        public string AdjustOutlayRemark { get; set; }

        public string AdjustOutlayJudicialRemark { get; set; }

        public GroupingDateOption GroupActivityDateOption { get; set; }

        /// <summary>
        /// Null means no code mapping was chosen.
        /// </summary>
        public int? CodeMappingId { get; set; }

        /// <summary>
        /// Also null until assigned.
        /// </summary>
        public List<MappingBehavior> MappingBehaviors { get; set; }

        public bool ShowPayersVentilation { get; set; }

        public bool GeneratePerPayers { get; set; }
        public bool IsSolidarityPayers { get; set; }

        public bool GroupAllFee { get; set; }

        public bool GroupAllOutlay { get; set; }

        public bool CancelWIP { get; set; }

    }

    public class InvoicePayers
    {
        public Actor Actor { get; set; }
        public bool IsIncluded { get; set; }
        /// <summary>
        /// Both share fields are nullable and either can be left unset. This class does not require
        /// either one or check them against each other.
        /// </summary>
        public decimal? PayPercent { get; set; }
        public decimal? PayAmount { get; set; }
        public Address Address { get; set; }
        public string ReferenceNumber { get; set; }
        public bool IsClient { get; set; }
        /// <summary>
        /// The respondent is a separate actor from the payer, and it has its own reference number.
        /// </summary>
        public Actor Respondant { get; set; }
        public string RespondantReferenceNumber { get; set; }
    }
}
