/*
 * Gathers the inputs of an invoice creation as public fields: fee and outlay adjustments, the
 * activity ids to bill, dates, payers, template options, advances and remarks. Because they are
 * fields, they are read and written directly and never call NotifyPropertyChanged, even though the
 * class derives from BaseMetaData. AdjustmentData, PayerCollectionItemData and InvoiceTemplateData
 * describe the nested parts. PublishingUserChanged, a pair of old and new user logins, sits in the
 * same file without a base class.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class InvoiceCreation : BaseMetaData
    {
        /// <summary>
        /// Fee and Outlay each hold separate legal and paralegal adjustment amounts, each with its
        /// own note.
        /// </summary>
        public AdjustmentData Fee;
        public AdjustmentData Outlay;
        public int[] ActivityIds;
        public DateTime? Date;
        public DateTime? Deadline;
        public List<PayerCollectionItemData> Payers;
        public string ChargeFeePercentageRemark;

        public string InvoiceObject;

        public InvoiceTemplateData Template;

        public decimal AdvancesMnt;
        public string InvoiceRemark;

        public bool CancelWIP; //Cancel des WIP à la génération        
        public bool IsSolidarityPayers; //Le partage de facture est solidaire ou non
    }
    public class AdjustmentData
    {
        public decimal LegalAdjustment;
        public string LegalNote;
        public decimal ParalegalAdjustment;
        public string ParalegalNote;
    }

    public class PayerCollectionItemData
    {
        public int Id;
        public int ActorId;
        public int AddressId;
        /// <summary>
        /// Percent and amount are both nullable, so a payer may carry either, both or neither
        /// share; IsIncluded is kept apart from them.
        /// </summary>
        public Decimal? LedgerPercentValue;
        public Decimal? LedgerAmountValue;
        public bool IsIncluded;
        public int? RepondantActorId;
    }

    public class InvoiceTemplateData
    {
        public int Id;
        public bool PrintFeeAmount;
        public bool PrintZero;
        public bool PrintEmployeeInitial;
        public bool PrintActivityTime;
        public bool PrintTotalTime;
        public bool PrintCity;
        public bool PrintFeeBreakdown;
        public bool PrintFeeAndOutlayCumulative;
        public bool PrintPreviousBalance;
        public bool PrintAdvanceAmount;
        public bool PrintFeeDate;
        public bool PrintOutlayDate;
        public int? CodeMappingId;
        public Boolean PreviousBalanceToday;
        public Boolean ShowPayersVentilation;
        public Boolean GeneratePerPayers;
        public Boolean GroupAllFee;
        public Boolean GroupAllOutlay;
    }

    public class PublishingUserChanged
    {
        public String OldUserLogin;
        public String NewUserLogin;
    }

    public class InvoiceCreationFactory : MetaDataFactoryRegister<InvoiceCreation>
    {
        public InvoiceCreationFactory() : base(() => new InvoiceCreation()) { }
    }
}
