/*
 * Builds a flat, report-ready model of one client invoice from a ledger transaction, its
 * activities and optional print settings. The constructor passes everything to LoadData, which
 * fills office, client and matter data and the invoice totals. LoadData then calls LoadDetails to
 * turn activities into printed lines, followed by LoadVentilation, LoadStats and the
 * applied-details loader. Last come the tax lines, the tax numbers and the split of the invoiced
 * amount among payers. The detail builders share m_ActivityCodeMappings and add into FeeAdjustMnt
 * and OutlayAdjustMnt, so FeeActivitesMnt is only right when computed after LoadDetails. Most
 * read-only properties pass straight through to Office, InvoicedTo, Client, Matter, Options or
 * InvoicedToDate.
 */
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.HelperClasses;
using OBVATO.Core.MetaData;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The parameterless constructor leaves every object property null, so the pass-through getters
    /// below throw a NullReferenceException until their source object is assigned.
    /// </summary>
    public class RpClientInvoice : IReportWithLogo
    {
        /// <summary>
        /// Cached totals behind the ActorStats* properties; null or zero means the next read sums
        /// again from ActorStats.
        /// </summary>
        private decimal? m_ActorStatsTotalHour;
        private decimal? m_ActorStatsTotalAdjust;
        private decimal? m_ActorStatsTotalFee;
        /// <summary>
        /// Maps an activity definition id to the mapping item that renames it. LoadDetails builds
        /// it only when a code mapping or detail mode is requested, so AddDetail and AddDetailGroup
        /// check it for null.
        /// </summary>
        private Dictionary<int, ActivityCodeMappingItem> m_ActivityCodeMappings;
        /// <summary>
        /// Ids above zero of the activities placed on the invoice, in StartTime then Id order;
        /// returned by GetInvoicedActivitiesIds.
        /// </summary>
        private List<int> m_InvoicedActivitiesIds;

        public RpClientInvoice()
        {
        }

        public RpClientInvoice(ClientTransaction invoice, IEnumerable<Activity> activities, IEnumerable<int> matterIds, RpInvoiceExtra extra, RpInvoiceCumulative invoicedToDate = null, bool includeZeroTimeEntry = false)
        {
            // The cumulative figures are defaulted before LoadData runs, so the InvoicedToDate*
            // getters always have an object to read even when no history is supplied.
            InvoicedToDate = invoicedToDate ?? new RpInvoiceCumulative();

            LoadData(invoice, activities, matterIds, extra, includeZeroTimeEntry);
        }

        public int InvoiceId { get; set; }

        /// <summary>
        /// Excluded from both data-contract and JSON serialization, as is HasLogo below, so both
        /// must be set again after a round trip.
        /// </summary>
        [IgnoreDataMember, JsonIgnore] public byte[] Logo { get; set; }

        [IgnoreDataMember, JsonIgnore] public bool HasLogo { get; set; }

        public DateTime InvoiceDate { get; set; }

        public String CityAndDate { get; set; }

        public DateTime TECLimitDate { get; set; }

        public string InvoiceObject { get; set; }


        public RpActorItem Office { get; set; }
        /// <summary>
        /// Office is built in LoadData from the matter's info bureau, after the bureau's own
        /// address has been moved to the front of its actor's address list.
        /// </summary>
        public string OfficeFirstEmail { get { return Office.FirstEmail; } }
        public string OfficeFirstPhone { get { return Office.FirstPhone; } }
        public string OfficeFirstAddress { get { return Office.FirstAddress; } }

        /// <summary>
        /// Filled by LoadData from the bureau's own fax, phone and address, falling back to the
        /// bureau actor's records; each stays null when nothing is found.
        /// </summary>
        public string OfficeFax { get; set; }
        public string OfficePhone { get; set; }
        public string OfficeAdd1Line { get; set; }

        public RpActorItem InvoicedTo { get; set; }
        public string InvoicedToFirstAndLastName { get { return InvoicedTo.FirstAndLastName; } }
        /// <summary>
        /// Billing address and email of the matter's client intervenor, set only when the invoice
        /// has a matter and those records exist.
        /// </summary>
        public string InvoicedToFirstAddress { get; set; }
        public string InvoicedToFirstEmail { get; set; }

        public string InvoicedToRefNumber { get; set; }

        public RpMatterClientRow Client { get; set; }
        public string ClientReferenceNumber { get { return Client.ReferenceNumber; } }
        public bool ClientTaxUndefined { get { return Client.TaxUndefined; } }
        public string ClientInvoiceNote { get { return Client.InvoiceNote; } }

        public RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }

        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public string MatterClientEmail { get { return Matter.ClientEmail; } }
        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public string MatterERDFirstAndLastName { get { return Matter.ERDFirstAndLastName; } }
        public string MatterERDWithTitle { get { return Matter.ERDWithTitle; } }
        public int MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterERCFirstAndLastName { get { return Matter.ERCFirstAndLastName; } }
        public string MatterERCWithTitle { get { return Matter.ERCWithTitle; } }

        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }

        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }

        public string MatterMatterState { get { return Matter.MatterState; } }

        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        public string MatterInvoiceNote { get { return Matter.MatterInvoiceNote; } }

        public string MatterCourNo { get; set; }

        public string MatterAssuredName { get; set; }

        public string Description { get; set; }

        public string Number { get; set; }

        public decimal BeforeTaxMnt { get; set; }
        /// <summary>
        /// PayableMnt starts equal to InvoicedMnt. LoadData adds PrevBalanceMnt and subtracts
        /// AdvanceMnt only when the matching print flags are on in the extra settings. For example,
        /// 500 invoiced with a 100 prior balance and a 50 advance, both flags set, gives 550.
        /// </summary>
        public decimal InvoicedMnt { get; set; }
        public decimal AdvanceMnt { get; set; }
        public decimal PrevBalanceMnt { get; set; }
        public decimal PayableMnt { get; set; }

        /// <summary>
        /// Fee total net of fee adjustments: invoice.AllFees minus the FeeAdjustMnt that the detail
        /// builders accumulate.
        /// </summary>
        public decimal FeeActivitesMnt { get; set; }

        /// <summary>
        /// Sums of adjustment activity amounts, added by AddDetail and AddDetailGroup; both start
        /// at zero and only grow during one LoadData run.
        /// </summary>
        public decimal FeeAdjustMnt { get; set; }

        public decimal OutlayAdjustMnt { get; set; }

        /// <summary>
        /// Copied from the extra settings; stays zero without them.
        /// </summary>
        public decimal ChargeFeePercentageMnt { get; set; }

        public string Remark { get; set; }

        public string TaxMessage { get; set; }

        public string TransReference { get; set; }

        /// <summary>
        /// Set in LoadData from the extra settings or from defaults, then forced off when fewer
        /// than two payers are included.
        /// </summary>
        public bool ShowPayerVentilation { get; set; }

        public bool GeneratePerPayers { get; set; }

        #region Options

        /// <summary>
        /// Built from the extra settings in LoadData; every Options* getter below dereferences it.
        /// </summary>
        public RpInvoiceOptions Options { get; set; }

        public bool OptionsPrintFeeAmount { get { return Options.PrintFeeAmount; } }
        public bool OptionsPrintZero { get { return Options.PrintZero; } }
        public bool OptionsPrintEmployeeInitial { get { return Options.PrintEmployeeInitial; } }
        public bool OptionsPrintActivityTime { get { return Options.PrintActivityTime; } }
        public bool OptionsPrintTotalTime { get { return Options.PrintTotalTime; } }
        public bool OptionsPrintPreviousBalance { get { return Options.PrintPreviousBalance; } }
        public bool OptionsPrintFeeDate { get { return Options.PrintFeeDate; } }
        public bool OptionsPrintOutlayDate { get { return Options.PrintOutlayDate; } }
        public bool OptionsPrintVentilation { get { return Options.PrintVentilation; } }
        public bool OptionsPrintCumulative { get { return Options.PrintCumulative; } }
        public bool OptionsPrintAdvance { get { return Options.PrintAdvance; } }
        public decimal OptionsChargeFeePercentage { get { return Options.ChargeFeePercentage; } }
        public decimal OptionsFeeMajorationPercentage { get { return Options.FeeMajorationPercentage; } }
        public bool IsSolidarityPayers { get { return Options.IsSolidarityPayers; } }
        public bool GroupAllFee { get { return Options.GroupAllFee; } }
        public bool GroupAllOutlay { get { return Options.GroupAllOutlay; } }

        #endregion

        /// <summary>
        /// Printed invoice lines, sorted by SortDate, then Code, then Id at the end of LoadDetails.
        /// </summary>
        public List<RpInvoiceDetail> Details { get; set; }

        /// <summary>
        /// One RpInvoiceTax per distribution line in invoice.Taxes, in that order.
        /// </summary>
        public List<RpInvoiceTax> Taxes { get; set; }

        public List<RpInvoiceTax> AdjustementTaxes { get; set; }

        /// <summary>
        /// Tax names joined into one phrase; TaxNumbers holds "name : registered number" pairs, one
        /// per line.
        /// </summary>
        public string TaxesNames { get; set; }

        public string TaxNumbers { get; set; }

        /// <summary>
        /// Hours per lawyer and price code across all passed activities, from LoadVentilation.
        /// </summary>
        public List<RpInvoiceVentilation> Ventilations { get; set; }

        public List<RpInvoiceAppliedDetail> AppliedDetails { get; set; }

        /// <summary>
        /// One row per ledger distribution entry, from LoadStats.
        /// </summary>
        public List<RpInvoiceActorStats> ActorStats { get; set; }

        #region ComputedFields

        public decimal ActorStatsTotalHour
        {
            get
            {
                // Sums Hour over ActorStats whenever the cache is null or zero and the list
                // exists, so a stored zero is recomputed on the next read. The fee and adjustment
                // totals below follow the same rule.
                if (m_ActorStatsTotalHour.GetValueOrDefault() == 0M && this.ActorStats != null)
                {
                    m_ActorStatsTotalHour = this.ActorStats.Sum(x => x.Hour);
                }
                return m_ActorStatsTotalHour ?? 0M;
            }
            set
            {
                m_ActorStatsTotalHour = value;
            }
        }
        public decimal ActorStatsTotalAdjust
        {
            get
            {
                if (m_ActorStatsTotalAdjust.GetValueOrDefault() == 0M && this.ActorStats != null)
                {
                    m_ActorStatsTotalAdjust = this.ActorStats.Sum(x => x.Adjust);
                }
                return m_ActorStatsTotalAdjust ?? 0M;
            }
            set
            {
                m_ActorStatsTotalAdjust = value;
            }
        }
        public decimal ActorStatsTotalFee
        {
            get
            {
                if (m_ActorStatsTotalFee.GetValueOrDefault() == 0M && this.ActorStats != null)
                {
                    m_ActorStatsTotalFee = this.ActorStats.Sum(x => x.Fee);
                }
                return m_ActorStatsTotalFee ?? 0M;
            }
            set
            {
                m_ActorStatsTotalFee = value;
            }
        }
        #endregion
        /// <summary>
        /// Prior billing totals for the matter; the parameterised constructor never leaves it null.
        /// </summary>
        public RpInvoiceCumulative InvoicedToDate { get; set; }
        public decimal InvoicedToDateTotalFee { get { return InvoicedToDate.TotalFee; } }
        public decimal InvoicedToDateTotalOutlay { get { return InvoicedToDate.TotalOutlay; } }
        public decimal InvoicedToDateInvoiced { get { return InvoicedToDate.Invoiced; } }
        public decimal InvoicedToDateInterest { get { return InvoicedToDate.Interest; } }
        public decimal InvoicedToDatePaid { get { return InvoicedToDate.Paid; } }
        public decimal InvoicedToDateCredit { get { return InvoicedToDate.Credit; } }
        public decimal InvoicedToDateRadiation { get { return InvoicedToDate.Radiation; } }
        public decimal InvoicedToDateBadDebtProvision { get { return InvoicedToDate.BadDebtProvision; } }
        public decimal InvoicedToDateReceivable { get { return InvoicedToDate.Receivable; } }
        public decimal InvoicedToDateAdvanceFee { get { return InvoicedToDate.AdvanceFee; } }
        public decimal InvoicedToDateAdvanceSettlement { get { return InvoicedToDate.AdvanceSettlement; } }
        public DateTime? InvoicedToDateLastInvoice { get { return InvoicedToDate.LastInvoice; } }

        public string HeaderContent { get; set; }

        public List<RpInvoicePayer> Payers { get; set; }

        public bool IsSplitPayer
        {
            get
            {
                // False with no payers and true with more than one. A single payer counts as a
                // split only when its actor differs from InvoicedTo, so a lone payer who is the
                // invoiced actor means no split.
                if (Payers == null || Payers.Count == 0) return false;
                else if (Payers.Count > 1) return true;
                else
                {
                    var actor = Payers.First().Actor;
                    return actor != null && actor.Id != InvoicedTo.Id;
                }
            }
        }
        /// <summary>
        /// Copied from invoice.IsNew in LoadData.
        /// </summary>
        public bool IsDraft { get; set; }

        public string Language { get; set; }

        public bool CancelWIP { get; set; }

        /// <summary>
        /// Fills the whole model from one invoice; a null invoice returns at once and leaves every
        /// property at its default. Order matters here. InvoiceDate must be set before the
        /// headquarters address test, the tax-rate lookup and the date options. LoadDetails must
        /// run before FeeActivitesMnt because it accumulates FeeAdjustMnt.
        /// </summary>
        private void LoadData(ClientTransaction invoice, IEnumerable<Activity> activities, IEnumerable<int> matterIds, RpInvoiceExtra extra, bool includeZeroTimeEntry)
        {
            if (invoice == null) return;

            var context = invoice.Context;

            InvoiceId = invoice.Id;
            // A missing transaction date becomes DateTime.MinValue, which then feeds the address
            // validity test, the tax-rate lookup and CityAndDate.
            InvoiceDate = invoice.TransDate.GetValueOrDefault();
            InvoicedTo = new RpActorItem(invoice.ActorRef);

            if (invoice.Invoice != null)
                InvoiceObject = invoice.Invoice.InvoiceObject;

            //Office information
            var infoBureau = Singleton<InfoBureauCreator>.Instance.Create(invoice.MatterRef.InfoBureauId, context);
            // The bureau's actor supplies the fallback phone, fax and address when the bureau has
            // none of its own.
            var actor = infoBureau.ActorRef;

            // Moves the bureau's configured address to index 0 of the actor's own address list, in
            // place, before Office is built. If that id is not in the list, the order is left
            // unchanged.
            if (infoBureau.AddressId > 0 && actor != null)
            {
                var index = actor.Addresses.FirstOrDefault(x => x.Id == infoBureau.AddressId);

                if (index != null)
                    actor.Addresses.Move(actor.Addresses.IndexOf(index), 0);
            }

            Office = new RpActorItem(infoBureau, false);
            //Phone fields
            var officeFax = infoBureau.FaxRef;
            var officePhone = infoBureau.PhoneRef;

            // Fax and phone type ids are tested against the system-id set that matches the actor
            // kind. An actor that is neither moral nor physical gets no fallback, and the first
            // matching phone of each type wins.
            if (actor != null)
            {
                if (actor is MoralActor)
                {
                    if (officeFax == null)
                        officeFax = actor.Phones.FirstOrDefault(x => x.Type != null && MoralPhoneSystemIds.IsFax(x.Type.SystemId));

                    if (officePhone == null)
                        officePhone = actor.Phones.FirstOrDefault(x => x.Type != null && MoralPhoneSystemIds.IsPhone(x.Type.SystemId));
                }
                else if (actor is PhysicalActor)
                {
                    if (officeFax == null)
                        officeFax = actor.Phones.FirstOrDefault(x => x.Type != null && PhysicalPhoneSystemIds.IsFax(x.Type.SystemId));

                    if (officePhone == null)
                        officePhone = actor.Phones.FirstOrDefault(x => x.Type != null && PhysicalPhoneSystemIds.IsPhone(x.Type.SystemId));
                }

            }

            if (officeFax != null) OfficeFax = officeFax.ToString();

            if (officePhone != null) OfficePhone = officePhone.ToString();

            //Main office address
            var officeAddress = infoBureau.AddressRef;
            // First fallback is a North American headquarters address still valid on the invoice
            // date; a missing end date counts as open-ended through DateTime.MaxValue. If none
            // qualifies, the actor's first address of any kind is used.
            if (officeAddress == null && actor != null)
            {
                officeAddress = actor.Addresses.OfType<NorthAmericanAddress>().FirstOrDefault(x => x.Type != null && x.Type.SystemId == MoralActorAddressSystemIds.Headquarters && x.End.GetValueOrDefault(DateTime.MaxValue) >= InvoiceDate);
            }

            if (officeAddress == null && actor != null)
            {
                officeAddress = actor.Addresses.FirstOrDefault();
            }

            if (officeAddress != null)
            {
                OfficeAdd1Line = BTRpData.FormatAddress(officeAddress, true);
            }

            Description = invoice.Description;
            IsDraft = invoice.IsNew;


            Number = invoice.Number;

            BeforeTaxMnt = invoice.MntBeforeTax;

            InvoicedMnt = invoice.TotalTransAmount;
            PayableMnt = InvoicedMnt;

            // Without extra settings, the advance, previous balance, fee percentage, remark and
            // TECLimitDate keep their defaults, and PayableMnt equals InvoicedMnt.
            if (extra != null)
            {
                AdvanceMnt = extra.AdvancesMnt;
                PrevBalanceMnt = extra.PreviousBalance;
                ChargeFeePercentageMnt = extra.ChargeFeePercentageMnt;
                if (extra.PrintPreviousBalance) PayableMnt += PrevBalanceMnt;
                if (extra.PrintAdvance) PayableMnt -= AdvanceMnt;
                Remark = extra.Remark;

                TECLimitDate = extra.TECLimitDate;
            }
            // Both stay null when the invoice has no matter. clientIntervenor then decides payer
            // matching and the single-payer fallback further down.
            Intervenor clientIntervenor = null;
            ClientBO clientBusiness = null;


            // Client, Matter, MatterCourNo and the billing contact are set only here. The office
            // lookup above and the code after LoadDetails read invoice.MatterRef directly, so a
            // matter is needed in practice.
            if (invoice.MatterRef != null)
            {
                clientIntervenor = invoice.MatterRef.GetClient();
                
                Client = new RpMatterClientRow(clientIntervenor, invoice.MatterRef);
                // The client's business settings supply the tax group used for the fallback tax
                // numbers.
                clientBusiness = clientIntervenor.Actor.GetClientBO(false);


                Matter = new RpMatterInfos(invoice.MatterRef);
                MatterCourNo = invoice.MatterRef.GetMatterCourtNumber();

                Address intAddress = clientIntervenor.GetIntervenorBillingAddress();
                if (intAddress != null)
                {
                    InvoicedToFirstAddress = BTRpData.FormatAddress(intAddress, false);
                }
                Email email = clientIntervenor.GetIntervenorBillingEmail();
                if (email != null)
                {
                    InvoicedToFirstEmail = email.Address;
                }
            }

            // The date pattern follows the current thread culture: day-month-year for French and
            // month-day-year for any other language.
            var dateFormat = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase) ? "d MMMM yyyy" : "MMMM d, yyyy";

            CityAndDate = InvoiceDate.ToString(dateFormat);

            // The city is added only when requested, when the office address is a North American
            // one and when its City is not empty. French output puts ", le " between city and
            // date; other languages use only ", ".
            if (extra != null && extra.PrintCity && officeAddress != null && officeAddress is NorthAmericanAddress)
            {
                var northamAdr = officeAddress.CastTo<NorthAmericanAddress>();

                if (!String.IsNullOrEmpty(northamAdr.City))
                {
                    CityAndDate = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.Equals("fr", StringComparison.OrdinalIgnoreCase) ? northamAdr.City + ", le " + CityAndDate : northamAdr.City + ", " + CityAndDate;
                }
            }

            // Options is built from extra even when extra is null. Cumulative printing is switched
            // off if no cumulative data exists.
            Options = new RpInvoiceOptions(extra);
            if (InvoicedToDate == null)
                Options.PrintCumulative = false;


            List<Activity> activityList = null;
            // A new invoice takes its lines from
            // BTSubLedgerTransaction.GetInvoiceAdjustedActivities for the matter and matter ids,
            // while a saved invoice uses the given activities. Both lists are ordered by start
            // time, then id, so line order and the id list are stable.
            if (invoice.IsNew)
            {
                activityList = BTSubLedgerTransaction.GetInvoiceAdjustedActivities(invoice.MatterRef, matterIds, activities).OrderBy(x => x.StartTime).ThenBy(x => x.Id).ToList();
            }
            else
            {
                activityList = activities.OrderBy(x => x.StartTime).ThenBy(x => x.Id).ToList();
            }

            // Ids of zero or less are left out of the list returned by GetInvoicedActivitiesIds.
            m_InvoicedActivitiesIds = activityList.Where(x => x.Id > 0).Select(x => x.Id).ToList();

            // Must run before the next line because it accumulates FeeAdjustMnt; the tax division
            // comes from the invoice's matter.
            LoadDetails(context, activityList, extra, BTTax.GetTaxDivision(invoice.Context, invoice.MatterRef), includeZeroTimeEntry);

            // For example, AllFees of 1,000 with a -150 fee adjustment line gives 1,150.
            FeeActivitesMnt = invoice.AllFees - FeeAdjustMnt;

            // LoadVentilation reads the activities argument as given, not the adjusted and ordered
            // activityList.
            LoadVentilation(activities);
            LoadStats(invoice.Distribution);
            LoadDetails(invoice.AppliedDetails);

            Taxes = new List<RpInvoiceTax>();
            AdjustementTaxes = new List<RpInvoiceTax>();

            List<string> taxNumbers = new List<string>();

            if (invoice.Taxes != null)
            {
                var taxIdList = new List<int>();

                //Load all distribution lines
                foreach (var td in invoice.Taxes.Taxes)
                {
                    //Tax Amount
                    var tax = td.GetTax(context);
                    // One report tax line per distribution entry; Percent, adjustment and amount
                    // are derived below.
                    var taxLine = new RpInvoiceTax();

                    taxLine.SystemId = tax.SystemId;
                    taxLine.Name = tax.Name.ToString();

                    // A registered number is collected for each tax except the NoTax system id, as
                    // "name : number".
                    taxLine.Number = BTTax.GetTaxRegisteredNumber(taxLine.SystemId, invoice.Context);
                    if (taxLine.SystemId != TaxSystemId.NoTax)
                    {
                        taxNumbers.Add(taxLine.Name + " : " + taxLine.Number);
                    }

                    // Uses the rate in effect on the invoice date. Percent is filled only for
                    // variable-type rates; otherwise it keeps its default.
                    var rate = td.GetTax(context).Rates.Get(InvoiceDate);
                    if (rate != null && rate.Type == TaxRateType.Variable) taxLine.Percent = rate.Value;
                    taxLine.CalculatedTax = td.ComputedTax;

                    // The tax adjustment is the first posting of this invoice's GL transaction on
                    // the tax's received account whose tax metadata marks it as an adjustment.
                    var credit = invoice.GLTransactionRef.Postings.FirstOrDefault(x => x.AccountId == tax.ReceivedGLAccountId && x.TaxMetaData != null && x.TaxMetaData.IsAdjustment);
                    if (credit != null)
                    {
                        // A nonzero credit is taken as is; otherwise the debit is negated, so a
                        // 5.00 debit becomes -5.00. Amount is then this adjustment plus the
                        // computed tax.
                        taxLine.Adjustement = credit.Credit.AmountIsNotZero() ? credit.Credit : -credit.Debit;
                        taxLine.AdjustementDescription = credit.EditedAccountDescription;
                    }

                    taxLine.Amount = taxLine.Adjustement + taxLine.CalculatedTax;
                    taxLine.TaxablesMnt = td.Amount;

                    //Add new taxLine
                    Taxes.Add(taxLine);
                }

            }

            // Each tax name is prefixed with ModelStrings.TxtToThe, and the pieces are joined with
            // ModelStrings.TxtJoinAnd.
            TaxesNames = string.Join(ModelStrings.TxtJoinAnd, Taxes.Select(x => ModelStrings.TxtToThe + x.Name));

            InfoBureauModel infoBureauViewModel = null;
            var infoBureauItem = invoice.MatterRef.InfoBureauRef;

            if (infoBureauItem != null)
            {
                infoBureauViewModel = new InfoBureauModel(infoBureauItem);
                // The report header text comes from the matter's info bureau and stays null when
                // the matter has none.
                HeaderContent = infoBureauViewModel.InvoiceAccountStatementHeader;
            }

            if (invoice.MatterRef.InfoBureauRef != null)
            {
                // When the invoice's own taxes yielded no registered number, numbers come from a
                // tax group instead. That group is the client's tax group unless it is the NoTax
                // group; otherwise it is the GST/PST group among the available classifications.
                if (taxNumbers.Count() == 0)
                {
                    var mainInfoBureau = BTInfoBureau.GetDefaultInfoBureau(context);
                    if (mainInfoBureau != null)
                    {
                        ClassificationItem taxGroup = null;
                        if (clientBusiness != null && clientBusiness.TaxGroupClassificationItemId.HasValue)
                            taxGroup = Singleton<ClassificationItemCreator>.Instance.Create(clientBusiness.TaxGroupClassificationItemId.Value, context);
                        if (taxGroup != null && taxGroup.SystemId == TaxGroupTypeId.NoTax)
                        {
                            taxGroup = null;
                        }
                        if (taxGroup == null)
                        {
                            taxGroup = BTTax.GetAvailableTaxGroupClassification(context).FirstOrDefault(x => x.SystemId == TaxGroupTypeId.GSTPSTTaxes);
                        }
                        var taxGroupObj = BTTax.GetTaxGroup(invoice.MatterRef, taxGroup != null ? taxGroup.Id : (int?)null);
                        if (taxGroupObj != null)
                        {
                            // From that group, the first GST or HST tax and the first other tax
                            // each add one "name : number" entry, so at most two lines are added.
                            var gstpstTax = taxGroupObj.Taxes.FirstOrDefault(x => x.Tax != null && BTTax.IsGSTOrHST(x.Tax.SystemId));
                            if (gstpstTax != null)
                            {
                                taxNumbers.Add(gstpstTax.Tax.Name?.ToString() + " : " + BTTax.GetTaxRegisteredNumber(gstpstTax.Tax.SystemId, context));
                            }
                            var qstpvpTax = taxGroupObj.Taxes.FirstOrDefault(x => x.Tax != null && !BTTax.IsGSTOrHST(x.Tax.SystemId));
                            if (qstpvpTax != null)
                            {
                                taxNumbers.Add(qstpvpTax.Tax.Name?.ToString() + " : " + BTTax.GetTaxRegisteredNumber(qstpvpTax.Tax.SystemId, context));
                            }
                        }
                    }
                }
            }
            TaxNumbers = string.Join(Environment.NewLine, taxNumbers.ToArray());

            //Payers
            List<InvoicePayers> payers = null;
            bool isSolidarity = false;
            bool showVentilation = true;
            bool generatePerPayers = false;

            // Payers come either from the extra settings, with their solidarity, ventilation and
            // per-payer flags, or from the matter's payer intervenors. On the matter path,
            // ventilation defaults to shown and per-payer generation to off.
            if (extra != null && extra.Payers != null)
            {
                payers = extra.Payers.ToList();
                isSolidarity = extra.IsSolidarityPayers;
                showVentilation = extra.ShowPayersVentilation;
                generatePerPayers = extra.GeneratePerPayers;
            }
            else
            {
                var intporters = invoice.MatterRef.GetPayers();
                if (intporters != null && intporters.Any())
                {
                    payers = new List<InvoicePayers>();
                    foreach (var payer in intporters)
                    {
                        // One InvoicePayers is built per payer intervenor; IsClient is true when
                        // that intervenor holds the client role.
                        var pay = new InvoicePayers();
                        pay.Actor = payer.Actor;
                        pay.ReferenceNumber = payer.ReferenceNumber;
                        pay.IsClient = payer.HasRole(IntervenorRoleSystemIds.Client);

                        // Address, inclusion, fixed amount and percentage come from the
                        // intervenor's ledger metadata when it has the expected type. Without that
                        // metadata, those fields keep the InvoicePayers defaults.
                        if (payer.IntervenorLedgerMetaData != null && payer.IntervenorLedgerMetaData.MetaDataObject != null && payer.IntervenorLedgerMetaData.MetaDataObject is IntervenorLedgerBaseMetaData)
                        {
                            var metaData = payer.IntervenorLedgerMetaData.MetaDataObject as IntervenorLedgerBaseMetaData;
                            if (metaData != null)
                            {
                                if (metaData.AddressId > 0)
                                    pay.Address = Singleton<AddressCreator>.Instance.Create(metaData.AddressId, invoice.Context);

                                pay.IsIncluded = metaData.IsIncluded;
                                pay.PayAmount = metaData.InvoiceAmountValue;
                                pay.PayPercent = metaData.InvoicePercentValue;
                            }
                        }

                        payers.Add(pay);
                    }
                }

                // On the matter path, solidarity is read from the matter parameter metadata.
                if (invoice.MatterRef != null && invoice.MatterRef.MatterParameterMetaData != null &&
                    invoice.MatterRef.MatterParameterMetaData.MetaDataObject != null && invoice.MatterRef.MatterParameterMetaData.MetaDataObject is MatterParameterBaseMetaData)
                {
                    isSolidarity = (invoice.MatterRef.MatterParameterMetaData.MetaDataObject as MatterParameterBaseMetaData).IsSolidarityPayers;
                }
            }

            if (payers != null)
            {
                ShowPayerVentilation = showVentilation;
                GeneratePerPayers = generatePerPayers;

                // Only payers flagged as included are kept. With fewer than two, the ventilation
                // and per-payer flags are cleared whatever the settings asked.
                Payers = payers.Where(x => x.IsIncluded).Select(x => new RpInvoicePayer(x)).ToList();

                if ((Payers.Count > 1) == false)
                {
                    ShowPayerVentilation = false;
                    GeneratePerPayers = false;
                }

                //Ajustement
                var balanceToDispatch = InvoicedMnt;
                // Splits InvoicedMnt in three steps. Fixed amounts go first. Each percentage then
                // applies to what is left after all fixed amounts. The remainder goes to the
                // client's payer line, or else to the first payer. For example, with 1,000
                // invoiced, A fixed at 200, B at 50 percent, C the client and amounts starting at
                // zero: A gets 200, B gets 50% of 800 = 400, and C gets the remaining 400.
                var alreadyDispatched = Payers.Sum(x => x.PayAmount.GetValueOrDefault(0));
                foreach (var payer in Payers)
                {
                    if (payer.PayAmount.GetValueOrDefault(0) != 0)
                    {
                        payer.Amount = payer.PayAmount.Value;
                    }
                    // A payer with both a fixed amount and a percentage receives both; the
                    // percentage share passes through AsAmount.
                    if (payer.PayPercent.HasValue)
                    {
                        var totalToDispatch = InvoicedMnt - alreadyDispatched;
                        payer.Amount += (totalToDispatch * payer.PayPercent.GetValueOrDefault() / 100).AsAmount();
                    }
                    balanceToDispatch -= payer.Amount;
                }

                // With solidarity payers, the remainder is dropped instead of being pushed to the
                // client or the first payer.
                if (isSolidarity)
                {
                    // In this case, the client share all popertionnal to is number as for others.
                    balanceToDispatch = 0;
                }

                // Every payer line whose actor is the client's actor gets the client's respondent
                // name and title. Only the first such line absorbs the remaining balance.
                if (clientIntervenor != null)
                {
                    foreach (var payer in Payers)
                    {
                        if (payer.Actor.Id == clientIntervenor.ActorId)
                        {
                            if (balanceToDispatch.AmountIsNotZero())
                            {
                                payer.Amount += balanceToDispatch;
                                balanceToDispatch = 0;
                            }

                            payer.RepondantName = Client.ClientRepondantName;
                            payer.RepondantWithTitle = Client.ClientRepondantWithTitle;
                        }
                    }
                }

                // Any balance still unassigned, for instance when no payer is the client, is added
                // to the first payer line.
                if (balanceToDispatch.AmountIsNotZero() && Payers.Any())
                {
                    Payers.First().Amount += balanceToDispatch;
                }
            }
            else if (clientIntervenor != null)
            {
                // With no payer list at all, the client intervenor becomes the sole payer. Payers
                // stays null when there is no client either.
                var payer = new RpInvoicePayer(clientIntervenor);
                payer.RepondantName = Client.ClientRepondantName;
                payer.RepondantWithTitle = Client.ClientRepondantWithTitle;
                Payers = new List<RpInvoicePayer>() { payer };
            }


            if (extra != null)
            {
                this.CancelWIP = extra.CancelWIP;
            }


            // The transaction reference is copied last and has no effect on the amounts above.
            TransReference = invoice.Reference;

        }

        /// <summary>
        /// Builds Details from the ordered activities. The GroupAll options first collapse all fees
        /// or all outlays of each matter into one line and remove them from the list. The remaining
        /// activities go through code-mapping grouping when a mapping id or detail mode is set;
        /// otherwise each becomes one line.
        /// </summary>
        private void LoadDetails(Context context, IEnumerable<Activity> activities, RpInvoiceExtra extra, Division division, bool includeZeroTimeEntry)
        {
            Details = new List<RpInvoiceDetail>();

            //Parameters
            var isDetailActivity = extra != null ? extra.DetailActivity : false;
            var defaultDateActivity = extra != null ? extra.GroupActivityDateOption : GroupingDateOption.InvoiceDate;

            var activityList = activities;
            // After grouping all fees only outlays remain, and after grouping all outlays only
            // fees remain, so with both options set nothing reaches the later steps.
            if (extra != null && extra.GroupAllFee)
            {
                foreach (var group in activityList.Where(x => x.Definition.IsOutlay == false).GroupBy(x => x.MatterId))
                {
                    AddDetailGroupAll(group, division, defaultDateActivity, includeZeroTimeEntry, extra);
                }
                activityList = activityList.Where(x => x.Definition.IsOutlay);
            }
            if (extra != null && extra.GroupAllOutlay)
            {
                foreach (var group in activityList.Where(x => x.Definition.IsOutlay == true).GroupBy(x => x.MatterId))
                {
                    AddDetailGroupAll(group, division, defaultDateActivity, includeZeroTimeEntry, extra);
                }
                activityList = activityList.Where(x => x.Definition.IsOutlay == false);
            }


            if (activityList.Any())
            {
                // extra cannot be null inside this branch, because isDetailActivity is false
                // whenever extra is null.
                if ((extra != null && extra.CodeMappingId.GetValueOrDefault(0) != 0) || isDetailActivity)
                {
                    m_ActivityCodeMappings = new System.Collections.Generic.Dictionary<int, ActivityCodeMappingItem>();
                    IEnumerable<IGrouping<string, Activity>> activityGroups = null;

                    if (extra.CodeMappingId.GetValueOrDefault(0) != 0)
                    {
                        // Only items tied to an activity definition are indexed; a later item for
                        // the same definition replaces an earlier one.
                        var mapping = Singleton<ActivityCodeMappingCreator>.Instance.Create(extra.CodeMappingId.Value, context);
                        if (mapping != null)
                        {
                            var mappingCodes = mapping.Items.LoadRelatedActivityCodes();
                            mapping.Items.AssignActivityCodes(mappingCodes);

                            foreach (var item in mapping.Items.Where(x => x.ActivityDefinitionId.HasValue))
                            {
                                m_ActivityCodeMappings[item.ActivityDefinitionId.Value] = item;
                            }
                        }
                    }

                    // The key joins GetActivityGroup with the matter id. Definitions 12 and 15
                    // mapped to target code 7 in matter 40 both give "CODE7|M40" and share one
                    // line, while an unmapped definition 20 gives "DEF20|M40".
                    activityGroups = activityList.GroupBy(x => GetActivityGroup(x.DefinitionId) + "|M" + x.MatterId.ToString());

                    foreach (var grp in activityGroups)
                    {
                        // A group collapses into one line when detail mode is on or its definition
                        // is mapped. For a mapped definition, a behavior with the same mapping id
                        // decides instead: the group collapses only when the behavior is not
                        // marked Detailed, and it also sets the date option. The group's first
                        // activity stands for the whole group.
                        var detail = isDetailActivity;
                        var dateOption = defaultDateActivity;

                        var grpActivity = grp.First();
                        ActivityCodeMappingItem mapping = null;
                        if (m_ActivityCodeMappings.TryGetValue(grpActivity.DefinitionId, out mapping))
                        {
                            detail = true;
                            if (extra.MappingBehaviors != null)
                            {
                                var behaviorId = extra.MappingBehaviors.FirstOrDefault(x => x.ActivityCodeId == mapping.ActivityCodeMappingId);
                                if (behaviorId != null)
                                {
                                    detail = behaviorId.Detailed == false;
                                    dateOption = behaviorId.DateOption;
                                }
                            }
                        }

                        if (detail)
                        {
                            AddDetailGroup(grp, division, dateOption, includeZeroTimeEntry, extra);
                        }
                        else
                        {
                            foreach (var activity in grp)
                            {
                                AddDetail(activity, division, includeZeroTimeEntry, extra);
                            }

                        }

                    }

                }
                else
                {
                    //Compile Fees
                    foreach (var activity in activityList)
                    {
                        // Without mapping or detail mode, each activity becomes its own line.
                        AddDetail(activity, division, includeZeroTimeEntry, extra);
                    }
                }
            }
            // Adjustment lines built by AddDetail carry SortDate DateTime.MaxValue, so they fall
            // after all dated lines; ties sort by code, then id.
            Details = Details.OrderBy(x => x.SortDate).ThenBy(x => x.Code).ThenBy(x => x.Id).ToList();

        }

        /// <summary>
        /// Converts a type of activity to an activity group. 
        /// CODE#: type belongs to a specific mapping code.
        /// DEF#: type is shared between many other Id.
        /// </summary>
        /// <param name="definitionId"></param>
        /// <returns></returns>
        private string GetActivityGroup(int definitionId)
        {
            // Mapped definitions are keyed by target code, so several definitions can share a
            // group. m_ActivityCodeMappings is not null-checked here, so it must be built first.
            ActivityCodeMappingItem mapping = null;
            if (m_ActivityCodeMappings.TryGetValue(definitionId, out mapping))
            {
                return "CODE" + mapping.TargetCodeId.ToString();
            }
            else
            {
                return "DEF" + definitionId.ToString();
            }
        }

        /// <summary>
        /// Turns one activity into one line: amount, code, descriptions, dates, tax flags, hour
        /// ventilation and assignee. It then adds the line to Details and, for adjustment
        /// definitions, updates FeeAdjustMnt or OutlayAdjustMnt and rewrites the line as an
        /// adjustment.
        /// </summary>
        private void AddDetail(Activity item, Division division, bool includeZeroTimeEntry, RpInvoiceExtra extra)
        {
            var result = new RpInvoiceDetail();

            result.Id = item.Id;
            result.Matter = RpMatterInfos.CreateWithCache(item.MatterId, item.Context);
            result.Amount = item.InvoicableAmount;
            ActivityCodeMappingItem mapping = null;
            // A mapped definition takes the target code and its French and English default
            // descriptions. The printed text is the target's description when
            // UseDefinitionDescription is set, otherwise the activity's own.
            if (m_ActivityCodeMappings != null && m_ActivityCodeMappings.TryGetValue(item.DefinitionId, out mapping))
            {
                result.Code = mapping.TargetCode.Code;
                result.DefaultDescriptionFR = mapping.TargetCode.Description["fr"];
                result.DefaultDescriptionEN = mapping.TargetCode.Description["en"];
                result.Code = mapping.TargetCode.Code;
                if (mapping.UseDefinitionDescription)
                {
                    result.Description = mapping.TargetCode.Description.Value;
                }
                else
                {
                    result.Description = item.Description;
                }
            }
            else
            {
                result.Code = item.Definition.Code;
                result.Description = item.Description;
                if (item.Definition.Description != null)
                {
                    result.DefaultDescriptionFR = item.Definition.Description["fr"];
                    result.DefaultDescriptionEN = item.Definition.Description["en"];
                }
            }
            result.SortDate = item.StartTime;

            result.DetailDate = item.StartTime.Date;

            result.IsOutlay = item.Definition.IsOutlay;
            result.IsJudicial = item.Definition.IsLegalFees;
            result.IsTaxable = item.Definition.IsTaxable;

            // A taxable line looks up the tax group for the definition's group type in the given
            // division. TaxGST means the group holds at least one GST or HST tax, and TaxPST at
            // least one other tax; a NoTax group leaves both flags at their defaults.
            if (result.IsTaxable)
            {
                var countries = CountryCollection.Get(item.Context);
                var group = BTTax.GetTaxGroup(item.Definition.TaxGroupType, division, item.Context);
                if (group != null && group.Type.SystemId != TaxGroupTypeId.NoTax)
                {
                    result.TaxGST = group.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                    result.TaxPST = group.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                }
            }

            // A fee line uses Quantity as hours and splits time entries into ventilation rows.
            // Entries with a fee merge by fee code and actor. Entries without a fee but with an
            // actor merge by actor and equal rate, under an empty code. Zero-time entries are
            // skipped unless includeZeroTimeEntry is set.
            if (result.IsOutlay == false)
            {
                result.Hour = item.Quantity.GetValueOrDefault();

                foreach (var entry in item.TimeEntries.Where(x => includeZeroTimeEntry || x.ElapsedTime != 0))
                {
                    if (entry.Fee != null)
                    {
                        var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == entry.Fee.Code && x.ActorId == entry.ActorId);
                        if (ventilation == null)
                        {

                            ventilation = new RpInvoiceVentilation();

                            // The fee's employee actor is preferred for the names, but ActorId
                            // still comes from the entry. When no actor is found, ActorId and the
                            // names stay unset.
                            var employee = entry.Fee.Employee?.Actor ?? entry.Actor;
                            if (employee != null)
                            {
                                ventilation.ActorId = entry.ActorId;
                                ventilation.LawyerCode = employee.GetInitial();
                                ventilation.LawyerName = employee.DisplayName;
                                ventilation.LawyerName_FL = employee.GetFirstAndLastName();
                                ventilation.LawyerName_TFL = employee.GetFirstAndLastName(true);
                            }
                            ventilation.PriceCode = entry.Fee.Code;
                            ventilation.PriceValue = entry.FeeRate;

                            result.TimeEntries.Add(ventilation);
                        }
                        ventilation.Hour += entry.ElapsedTime;
                    }
                    else if (entry.Actor != null)
                    {
                        // Rates are compared with AmountEqual, so two different rates for one
                        // actor give two rows.
                        var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == "" && x.PriceValue.AmountEqual(entry.FeeRate) && x.ActorId == entry.ActorId);
                        if (ventilation == null)
                        {
                            ventilation = new RpInvoiceVentilation();

                            ventilation.ActorId = entry.ActorId;
                            ventilation.LawyerCode = entry.Actor.GetInitial();
                            ventilation.LawyerName = entry.Actor != null ? entry.Actor.DisplayName : string.Empty;
                            ventilation.LawyerName_FL = entry.Actor.GetFirstAndLastName();
                            ventilation.LawyerName_TFL = entry.Actor.GetFirstAndLastName(true);
                            ventilation.PriceCode = "";
                            ventilation.PriceValue = entry.FeeRate;

                            result.TimeEntries.Add(ventilation);
                        }
                        ventilation.Hour += entry.ElapsedTime;
                    }
                }
            }
            else
            {
                // Outlays show quantity and unit price instead of hours; missing values become
                // zero.
                result.OutlayQte = item.Quantity.GetValueOrDefault();
                result.OutlayUnitPrice = item.UnitPrice.GetValueOrDefault();
            }

            //Assignee
            if (item.Assignees.Any())
            {
                // The first assignee supplies the line's initials and name.
                var emploee = item.Assignees.First().Actor;
                result.LawyerCode = emploee.GetInitial();
                result.LawyerName = emploee != null ? emploee.DisplayName : string.Empty;
            }

            if (item.ActivityState != null)
            {
              result.ActivityState =  item.ActivityState.ToString();
            }

            Details.Add(result);

            var isAdjustment = false;

            //2011-12-15 : Afficher la date de l'ajustement **************************************-09-15 13:59 pour pas être à cheval sur deux dates
            if (item.Definition.SystemId == ActivityDefSystemId.AdjustFee ||
                item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicial)
            {
                // Regular fee adjustments count only when SrcTransId is 0 or equals InvoiceId.
                // Those tied to another transaction stay ordinary lines and add nothing to
                // FeeAdjustMnt. The provisional and outlay branches below always count.
                if ((item.SrcTransId == 0 || item.SrcTransId == InvoiceId))
                {
                    isAdjustment = true;

                    FeeAdjustMnt = FeeAdjustMnt + item.Amount.GetValueOrDefault();

                    // An adjustment line may take its description from the matching remark in the
                    // extra settings. In the judicial sub-branch an empty remark keeps the
                    // activity's text; in the other sub-branch the remark is applied even when
                    // empty.
                    if (extra != null)
                    {
                        if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicial)
                        {
                            if (!String.IsNullOrEmpty(extra.AdjustFeeRemark))
                            {
                                result.Description = extra.AdjustFeeRemark;
                            }
                        }
                        else
                        {
                            result.Description = extra.AdjustFeeRemark;
                        }
                    }
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeProvisional ||
                item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicialProvisional)
            {
                isAdjustment = true;
                FeeAdjustMnt = FeeAdjustMnt + item.Amount.GetValueOrDefault();

                if (extra != null)
                {
                    if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicialProvisional)
                    {
                        if (!String.IsNullOrEmpty(extra.AdjustFeeJudicialRemark))
                        {
                            result.Description = extra.AdjustFeeJudicialRemark;
                        }
                    }
                    else
                    {
                        result.Description = extra.AdjustFeeJudicialRemark;
                    }
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlay ||
                     item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicial)
            {
                isAdjustment = true;

                OutlayAdjustMnt = OutlayAdjustMnt + item.Amount.GetValueOrDefault();

                if (extra != null)
                {
                    if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicial)
                    {
                        if (!String.IsNullOrEmpty(extra.AdjustOutlayRemark))
                        {
                            result.Description = extra.AdjustOutlayRemark;
                        }
                    }
                    else
                    {
                        result.Description = extra.AdjustOutlayRemark;
                    }
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayProvisional ||
                     item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicialProvisional)
            {
                isAdjustment = true;

                OutlayAdjustMnt = OutlayAdjustMnt + item.Amount.GetValueOrDefault();

                if (extra != null)
                {
                    if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicialProvisional)
                    {
                        if (!String.IsNullOrEmpty(extra.AdjustOutlayJudicialRemark))
                        {
                            result.Description = extra.AdjustOutlayJudicialRemark;
                        }
                    }
                    else
                    {
                        result.Description = extra.AdjustOutlayJudicialRemark;
                    }
                }
            }

            // Adjustment lines are dated 23:00 on their own day and sorted last through
            // DateTime.MaxValue. Their lawyer and hours are cleared.
            if (isAdjustment)
            {
                if (result.DetailDate.HasValue)
                {
                    result.DetailDate = result.DetailDate.Value.Date.AddHours(23);
                    result.SortDate = DateTime.MaxValue;
                }
                result.LawyerCode = "";
                result.LawyerName = "";
                result.Hour = 0M;

                result.IsAdjustement = true;
            }
        }

        /// <summary>
        /// Collapses a group of activities into one line. The latest activity by StartTime supplies
        /// the id, code, descriptions, tax flags, adjustment type and assignee. Amount, hours and
        /// ventilation rows are summed over the whole group. extra is dereferenced for adjustments,
        /// which the LoadDetails call path keeps non-null.
        /// </summary>
        private void AddDetailGroup(IEnumerable<Activity> ActivityGroup, Division division, GroupingDateOption defaultDateOption, bool includeZero, RpInvoiceExtra extra)
        {
            var result = new RpInvoiceDetail();

            var item = ActivityGroup.OrderByDescending(x => x.StartTime).First();
            result.Id = item.Id;
            result.Matter = RpMatterInfos.CreateWithCache(item.MatterId, item.Context);
            result.Amount = ActivityGroup.Sum(x => x.InvoicableAmount);

            ActivityCodeMappingItem mapping = null;
            if (m_ActivityCodeMappings != null && m_ActivityCodeMappings.TryGetValue(item.DefinitionId, out mapping))
            {
                result.Code = mapping.TargetCode.Code;
                result.DefaultDescriptionFR = mapping.TargetCode.Description["fr"];
                result.DefaultDescriptionEN = mapping.TargetCode.Description["en"];
                // The target's description is used when any item of the same mapping has
                // UseDefinitionDescription set, not only the item for this definition.
                if (m_ActivityCodeMappings.Values.Any(x => x.ActivityCodeMappingId == mapping.ActivityCodeMappingId && x.UseDefinitionDescription))
                    result.Description = mapping.TargetCode.Description.Value;
                else
                    result.Description = item.Description;
            }
            else
            {
                result.Code = item.Definition.Code;
                result.Description = item.Description;
                if (item.Definition.Description != null)
                {
                    result.DefaultDescriptionFR = item.Definition.Description["fr"];
                    result.DefaultDescriptionEN = item.Definition.Description["en"];
                }
            }

            // InvoiceDate dates the line on the invoice, and LastActivityDate uses the latest
            // activity's start. Any other option leaves DetailDate and SortDate unset.
            switch (defaultDateOption)
            {
                case GroupingDateOption.InvoiceDate:
                    result.DetailDate = this.InvoiceDate;
                    result.SortDate = this.InvoiceDate;
                    break;
                case GroupingDateOption.LastActivityDate:
                    result.DetailDate = item.StartTime;
                    result.SortDate = item.StartTime;
                    break;
            }

            result.IsOutlay = item.Definition.IsOutlay;
            result.IsJudicial = item.Definition.IsLegalFees;
            result.IsTaxable = item.Definition.IsTaxable;

            if (result.IsTaxable)
            {
                var countries = CountryCollection.Get(item.Context);
                var group = BTTax.GetTaxGroup(item.Definition.TaxGroupType, division, item.Context);
                if (group != null && group.Type.SystemId != TaxGroupTypeId.NoTax)
                {
                    result.TaxGST = group.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                    result.TaxPST = group.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                }
            }

            if (result.IsOutlay == false)
            {
                result.Hour = ActivityGroup.Sum(x => x.Quantity.GetValueOrDefault());

                // Ventilation rows merge across every activity of the group, with the same
                // matching rules as AddDetail.
                foreach (var att in ActivityGroup)
                {
                    foreach (var entry in att.TimeEntries.Where(x => includeZero || x.ElapsedTime != 0))
                    {
                        if (entry.Fee != null)
                        {
                            var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == entry.Fee.Code && x.ActorId == entry.ActorId);
                            if (ventilation == null)
                            {

                                ventilation = new RpInvoiceVentilation();

                                var employee = entry.Fee.Employee?.Actor ?? entry.Actor;
                                if (employee != null)
                                {
                                    ventilation.ActorId = entry.ActorId;
                                    ventilation.LawyerCode = employee.GetInitial();
                                    ventilation.LawyerName = employee.DisplayName;
                                    ventilation.LawyerName_FL = employee.GetFirstAndLastName();
                                    ventilation.LawyerName_TFL = employee.GetFirstAndLastName(true);
                                }
                                ventilation.PriceCode = entry.Fee.Code;
                                ventilation.PriceValue = entry.FeeRate;

                                result.TimeEntries.Add(ventilation);
                            }
                            ventilation.Hour += entry.ElapsedTime;
                        }
                        else if (entry.Actor != null)
                        {
                            var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == "" && x.PriceValue.AmountEqual(entry.FeeRate) && x.ActorId == entry.ActorId);
                            if (ventilation == null)
                            {
                                ventilation = new RpInvoiceVentilation();

                                ventilation.ActorId = entry.ActorId;
                                ventilation.LawyerCode = entry.Actor.GetInitial();
                                ventilation.LawyerName = entry.Actor.DisplayName;
                                ventilation.LawyerName_FL = entry.Actor.GetFirstAndLastName();
                                ventilation.LawyerName_TFL = entry.Actor.GetFirstAndLastName(true);
                                ventilation.PriceCode = "";
                                ventilation.PriceValue = entry.FeeRate;

                                result.TimeEntries.Add(ventilation);
                            }
                            ventilation.Hour += entry.ElapsedTime;
                        }
                    }
                }
            }

            //Assignee
            if (item.Assignees.Any())
            {
                var emploee = item.Assignees.First().Actor;
                result.LawyerCode = emploee.GetInitial();
                result.LawyerName = emploee != null ? emploee.DisplayName : string.Empty;
            }

            if (item.ActivityState != null)
            {
                result.ActivityState = item.ActivityState.ToString();
            }

            Details.Add(result);

            var isAdjustment = false;

            //2011-12-15 : Afficher la date de l'ajustement **************************************-09-15 13:59 pour pas être à cheval sur deux dates
            if (item.Definition.SystemId == ActivityDefSystemId.AdjustFee ||
                item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicial)
            {
                isAdjustment = true;

                // Unlike AddDetail there is no SrcTransId test here: the amounts of every activity
                // in the group are added to the adjustment total.
                FeeAdjustMnt = FeeAdjustMnt + ActivityGroup.Sum(x => x.Amount.GetValueOrDefault());

                if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicial)
                {
                    if (!String.IsNullOrEmpty(extra.AdjustFeeRemark))
                    {
                        result.Description = extra.AdjustFeeRemark;
                    }
                }
                else
                {
                    result.Description = extra.AdjustFeeRemark;
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeProvisional ||
                     item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicialProvisional)
            {
                isAdjustment = true;

                FeeAdjustMnt = FeeAdjustMnt + ActivityGroup.Sum(x => x.Amount.GetValueOrDefault());

                if (item.Definition.SystemId == ActivityDefSystemId.AdjustFeeJudicialProvisional)
                {
                    if (!String.IsNullOrEmpty(extra.AdjustFeeJudicialRemark))
                    {
                        result.Description = extra.AdjustFeeJudicialRemark;
                    }
                }
                else
                {
                    result.Description = extra.AdjustFeeJudicialRemark;
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlay ||
                     item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicial)
            {
                isAdjustment = true;

                OutlayAdjustMnt = OutlayAdjustMnt + ActivityGroup.Sum(x => x.Amount.GetValueOrDefault());

                if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicial)
                {
                    if (!String.IsNullOrEmpty(extra.AdjustOutlayRemark))
                    {
                        result.Description = extra.AdjustOutlayRemark;
                    }
                }
                else
                {
                    result.Description = extra.AdjustOutlayRemark;
                }
            }
            else if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayProvisional ||
                     item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicialProvisional)
            {
                isAdjustment = true;

                OutlayAdjustMnt = OutlayAdjustMnt + ActivityGroup.Sum(x => x.Amount.GetValueOrDefault());

                if (item.Definition.SystemId == ActivityDefSystemId.AdjustOutlayJudicialProvisional)
                {
                    if (!String.IsNullOrEmpty(extra.AdjustOutlayJudicialRemark))
                    {
                        result.Description = extra.AdjustOutlayJudicialRemark;
                    }
                }
                else
                {
                    result.Description = extra.AdjustOutlayJudicialRemark;
                }
            }
            // Only DetailDate moves to 23:00 here. SortDate keeps the value chosen by the date
            // option, so grouped adjustments are not pushed to the end the way AddDetail's are.
            if (isAdjustment)
            {
                if (result.DetailDate.HasValue)
                {
                    result.DetailDate = result.DetailDate.Value.Date.AddHours(23);
                }
                result.LawyerCode = "";
                result.LawyerName = "";
                result.Hour = 0M;

                result.IsAdjustement = true;
            }

        }

        /// <summary>
        /// Builds one line from all fees or all outlays of a matter, as asked by GroupAllFee or
        /// GroupAllOutlay. The line has an empty code and the fee or outlay adjustment remark as
        /// text. It is always flagged as an adjustment and never as judicial, and it does not add
        /// to FeeAdjustMnt or OutlayAdjustMnt. An empty group adds nothing.
        /// </summary>
        private void AddDetailGroupAll(IEnumerable<Activity> ActivityGroup, Division division, GroupingDateOption defaultDateOption, bool includeZero, RpInvoiceExtra extra)
        {
            if (!ActivityGroup.Any()) return;
            var result = new RpInvoiceDetail();

            var item = ActivityGroup.OrderByDescending(x => x.StartTime).First();
            var isOutlay = item.Definition.IsOutlay;
            result.Id = item.Id;
            result.Matter = RpMatterInfos.CreateWithCache(item.MatterId, item.Context);
            result.Amount = ActivityGroup.Sum(x => x.InvoicableAmount);
            result.Code = "";
            // extra is dereferenced here; the GroupAll options that lead to this method can only
            // be read from a non-null extra.
            result.Description = isOutlay ? extra.AdjustOutlayRemark : extra.AdjustFeeRemark;
            // The default descriptions repeat the remark, and only when the representative
            // definition has a description.
            if (item.Definition.Description != null)
            {
                result.DefaultDescriptionFR = result.Description;
                result.DefaultDescriptionEN = result.Description;
            }

            switch (defaultDateOption)
            {
                case GroupingDateOption.InvoiceDate:
                    result.DetailDate = this.InvoiceDate;
                    result.SortDate = this.InvoiceDate;
                    break;
                case GroupingDateOption.LastActivityDate:
                    result.DetailDate = item.StartTime;
                    result.SortDate = item.StartTime;
                    break;
            }

            result.IsOutlay = item.Definition.IsOutlay;
            result.IsJudicial = false;
            // The line is taxable when any activity in the group is, but the tax group is looked
            // up from the representative activity's definition only.
            result.IsTaxable = ActivityGroup.Any(x => x.Definition.IsTaxable);

            if (result.IsTaxable)
            {
                var countries = CountryCollection.Get(item.Context);
                var group = BTTax.GetTaxGroup(item.Definition.TaxGroupType, division, item.Context);
                if (group != null && group.Type.SystemId != TaxGroupTypeId.NoTax)
                {
                    result.TaxGST = group.Taxes.Any(x => BTTax.IsGSTOrHST(x.Tax.SystemId));
                    result.TaxPST = group.Taxes.Any(x => !BTTax.IsGSTOrHST(x.Tax.SystemId));
                }
            }

            if (result.IsOutlay == false)
            {
                result.Hour = ActivityGroup.Sum(x => x.Quantity.GetValueOrDefault());

                foreach (var att in ActivityGroup)
                {
                    foreach (var entry in att.TimeEntries.Where(x => includeZero || x.ElapsedTime != 0))
                    {
                        if (entry.Fee != null)
                        {
                            var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == entry.Fee.Code && x.ActorId == entry.ActorId);
                            if (ventilation == null)
                            {

                                ventilation = new RpInvoiceVentilation();

                                var employee = entry.Fee.Employee?.Actor ?? entry.Actor;
                                if (employee != null)
                                {
                                    ventilation.ActorId = entry.ActorId;
                                    ventilation.LawyerCode = employee.GetInitial();
                                    ventilation.LawyerName = employee.DisplayName;
                                    ventilation.LawyerName_FL = employee.GetFirstAndLastName();
                                    ventilation.LawyerName_TFL = employee.GetFirstAndLastName(true);
                                }
                                ventilation.PriceCode = entry.Fee.Code;
                                ventilation.PriceValue = entry.FeeRate;

                                result.TimeEntries.Add(ventilation);
                            }
                            ventilation.Hour += entry.ElapsedTime;
                        }
                        else if (entry.Actor != null)
                        {
                            var ventilation = result.TimeEntries.FirstOrDefault(x => x.PriceCode == "" && x.PriceValue.AmountEqual(entry.FeeRate) && x.ActorId == entry.ActorId);
                            if (ventilation == null)
                            {
                                ventilation = new RpInvoiceVentilation();

                                ventilation.ActorId = entry.ActorId;
                                ventilation.LawyerCode = entry.Actor.GetInitial();
                                ventilation.LawyerName = entry.Actor.DisplayName;
                                ventilation.LawyerName_FL = entry.Actor.GetFirstAndLastName();
                                ventilation.LawyerName_TFL = entry.Actor.GetFirstAndLastName(true);
                                ventilation.PriceCode = "";
                                ventilation.PriceValue = entry.FeeRate;

                                result.TimeEntries.Add(ventilation);
                            }
                            ventilation.Hour += entry.ElapsedTime;
                        }
                    }
                }
            }

            //2011-12-15 : Afficher la date de l'ajustement **************************************-09-15 13:59 pour pas être à cheval sur deux dates
            if (result.DetailDate.HasValue)
                result.DetailDate = result.DetailDate.Value.Date.AddHours(23);
            // Lawyer fields are cleared and the line is flagged as an adjustment. Hours stay
            // summed, unlike AddDetail and AddDetailGroup, which zero them.
            result.LawyerCode = "";
            result.LawyerName = "";
            result.IsAdjustement = true;

            Details.Add(result);

        }

        /// <summary>
        /// Builds the invoice-wide hour breakdown per lawyer and price code from each time entry
        /// that has a fee id or an actor. Keys join the actor id and fee code, for example "17-X",
        /// or "17-" without a fee. The first entry for a key fixes the names and rate, and later
        /// entries only add hours. Entries without a fee show price code "-", and zero-time entries
        /// are not filtered out.
        /// </summary>
        private void LoadVentilation(IEnumerable<Activity> activities)
        {
            var items = new Dictionary<string, RpInvoiceVentilation>();


            //fetch for all the fee ventilation...
            foreach (var att in activities.Where(x => x.TimeEntries.Any()))
            {
                foreach (var entry in att.TimeEntries.Where(x => x.FeeId.HasValue || x.Actor != null))
                {
                    RpInvoiceVentilation ventilation = null;
                    var key = entry.ActorId.ToString() + "-" + (entry.FeeId.HasValue ? entry.Fee.Code : "");
                    if (entry.FeeId.HasValue)
                    {
                        if (!items.TryGetValue(key, out ventilation))
                        {
                            ventilation = new RpInvoiceVentilation();

                            ventilation.ActorId = entry.ActorId;
                            ventilation.LawyerCode = entry.Actor.GetInitial();
                            ventilation.LawyerName = entry.Actor != null ? entry.Actor.DisplayName : string.Empty;
                            ventilation.LawyerName_FL = entry.Actor.GetFirstAndLastName();
                            ventilation.LawyerName_TFL = entry.Actor.GetFirstAndLastName(true);
                            ventilation.PriceCode = entry.Fee.Code;
                            ventilation.PriceValue = entry.FeeRate;
                            ventilation.Hour = 0M;
                            items[key] = ventilation;
                        }
                        ventilation.Hour += entry.ElapsedTime;
                    }
                    else if (entry.Actor != null)
                    {
                        if (!items.TryGetValue(key, out ventilation))
                        {
                            ventilation = new RpInvoiceVentilation();

                            ventilation.ActorId = entry.ActorId;
                            ventilation.LawyerCode = entry.Actor.GetInitial();
                            ventilation.LawyerName = entry.Actor != null ? entry.Actor.DisplayName : string.Empty;
                            ventilation.LawyerName_FL = entry.Actor.GetFirstAndLastName();
                            ventilation.LawyerName_TFL = entry.Actor.GetFirstAndLastName(true);
                            ventilation.PriceCode = "-";
                            ventilation.PriceValue = entry.FeeRate;
                            ventilation.Hour = 0M;
                            items[key] = ventilation;
                        }
                        ventilation.Hour += entry.ElapsedTime;
                    }
                }
            }

            Ventilations = items.Values.ToList();
        }


        /// <summary>
        /// Adds one stats row per ledger distribution entry: billed hours, billed fee, and the
        /// adjustment as total minus billed fee, so a total of 1,200 with 1,000 billed gives 200.
        /// The totals are then stored through the setters, so the lazy getters return them unless a
        /// total is zero.
        /// </summary>
        private void LoadStats(IEnumerable<SubLedgerDistribution> distribution)
        {
            ActorStats = new List<RpInvoiceActorStats>();
            foreach (var item in distribution)
            {
                var stat = new RpInvoiceActorStats();

                stat.LawyerName = item.ActorRef != null ? item.ActorRef.DisplayName : string.Empty;
                stat.Hour = item.BilledHour;
                stat.Fee = item.BilledHourMnt;
                stat.Adjust = item.TotalMnt - item.BilledHourMnt;
                ActorStats.Add(stat);
            }

            ActorStatsTotalAdjust = ActorStats.Sum(x => x.Adjust);
            ActorStatsTotalHour = ActorStats.Sum(x => x.Hour);
            ActorStatsTotalFee = ActorStats.Sum(x => x.Fee);
        }

        private void LoadDetails(AppliedDetailCollection details)
        {
            // Wraps each applied detail of the invoice in a report row, in collection order.
            AppliedDetails = new List<RpInvoiceAppliedDetail>();
            foreach (var item in details)
            {
                AppliedDetails.Add(new RpInvoiceAppliedDetail(item));
            }

        }

        public IEnumerable<int> GetInvoicedActivitiesIds()
        {
            // Returns the ids recorded by LoadData. It is null when the parameterless constructor
            // was used or the invoice passed in was null.
            return m_InvoicedActivitiesIds;
        }
    }
}
