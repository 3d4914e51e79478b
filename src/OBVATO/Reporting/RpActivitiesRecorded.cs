/*
 * Turns activity report items into report rows carrying dates, codes, amounts, hours, tax flags,
 * employee data, and matter and invoice details pulled through cached creators. RpInvoicedActivity
 * does all loading in its constructor, then exposes computed buckets that split hours and amounts
 * by outlay, code invoiceability and pricing mode. RpMatterRecordedActivity runs that constructor
 * first and then adds notes, state, completion and assignee names from the indexed activity,
 * relying on the Id and the Assignees list set by the base. RpMatterActivies aggregates a list of
 * these rows into hour, fee and outlay sums, split by the billable flag and by invoicing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Classes;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.FieldValueComparison;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Benchmark;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Cache;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Activitées Enregistrées pour les rapports
    /// </summary>
    public class RpInvoicedActivity
    {

        /// <summary>
        /// Order matters here: PriceModeSystemId, IsCodeInvoicable, Hour and FeeRate must all be
        /// set before the IsFixed step at the end, because the Hour_FA_* getters used there read
        /// them.
        /// </summary>
        public RpInvoicedActivity(InvoicedActivityReportItem activity)
        {
            this.Id = activity.ActivityId;

            this.FromDate = activity.OccurredOn;
            this.TecDate = activity.TecDate;

            this.Code = activity.DefinitionCode;
            this.Description = activity.Description;

            // A description longer than 900 characters is replaced by the description of the fully
            // loaded Activity, when that load returns one. Shorter descriptions are kept as given.
            if (!string.IsNullOrEmpty(this.Description) && this.Description.Length > 900)
            {
                var fullActivity = Singleton<ActivityCreator>.Instance.Create(this.Id, activity.Context) as Activity;
                if (fullActivity != null) this.Description = fullActivity.Description;
            }

            this.ToDate = activity.EndTime;
            this.IsOutlay = activity.IsOutlay;
            this.IsFacturable = activity.Billable;
            this.Color = activity.DefinitionColor;

            this.InfoBureauId = activity.InfoBureauId;
            this.InfoBureauIdentifiant = activity.InfoBureauIdentifiant;

            this.CodeId = activity.DefinitionId;
            // The tax group name and tax flags are set only when the definition exists and has a
            // tax group type. Otherwise TaxGroup stays null and both flags stay false, so Taxable
            // is false.
            var def = Singleton<ActivityDefinitionCachedCreator>.Instance.Create(activity.DefinitionId, activity.Context);
            if (def != null && def.TaxGroupTypeId.HasValue)
            {
                var cl = Singleton<ClassificationItemCachedCreator>.Instance.Create(def.TaxGroupTypeId.Value, activity.Context);
                this.TaxGroup = cl.Value.Value;
                this.TaxablePST = BTTax.IsTaxGroupTVQTaxable(null, cl.SystemId);
                this.TaxableGST = BTTax.IsTaxGroupTPSTaxable(null, cl.SystemId);
            }

            // A missing definition gives an empty code description and a non-invoiceable code,
            // which sends all non-outlay hours and amounts to the NT_NF buckets.
            this.CodeDescription = def != null ? def.Description.ToString() : "";
            this.IsCodeInvoicable = def != null ? def.IsFacturable : false;
            // Null fee parts count as zero; for example, fixed null, hourly 300 and outlay 20 give
            // an Amount of 320.
            this.Amount = activity.FeeBillableFixed.GetValueOrDefault() + activity.FeeBillableHourly.GetValueOrDefault()
                    + activity.Outlay.GetValueOrDefault();
            this.Qte = activity.Quantity;
            this.Hour = activity.ElapsedTime;

            this.Matter = RpMatterInfos.CreateWithCache(activity.MatterId, activity.Context);
            // PriceModeSystemId starts from the matter and may be replaced below by the invoice's
            // mode. PriceMode keeps the matter's text either way.
            this.PriceModeSystemId = this.Matter.PriceModeSystemId;
            this.PriceMode = this.Matter.PriceMode;

            this.Actor = RpActor.CreateWithCache(activity.EmployeeId, activity.Context);
            // Employee accounting codes, rate and weekly time are filled only for an actor with a
            // positive Id whose employee record has an InfoBureauRef. Otherwise they stay 0 or
            // null.
            if (this.Actor != null && this.Actor.Id > 0)
            {
                var employee = BTEmployee.GetEmployee(this.Actor.Id, activity.Context, true);
                if (employee != null && employee.InfoBureauRef != null)
                {
                    this.EmployeeInfoBureauId = employee.InfoBureauId;
                    this.EmployeeInfoBureauIdentifiant = employee.InfoBureauRef.Identifiant;
                    this.EmployeeHourlyRate = employee.HourlyRate;
                    this.EmployeeWeeklyTime = employee.WeeklyTime;
                }
            }

            // Invoice stays null when InvoiceId is zero or less, which makes the Invoice* getters
            // return their empty defaults.
            if (activity.InvoiceId > 0)
            {
                this.Invoice = RpARJournalTransaction.CreateWithCache(activity.InvoiceId, activity.Context);

                if (this.Invoice.PriceMode.HasValue)
                {
                    //pour les lettres au client, on prend le mode de facturation de la facture
                    //car il est possible que cette dernière ait eu un mode différent comparativement au mode du dossier

                    this.PriceModeSystemId = this.Invoice.PriceMode.Value;
                }
            }

            this.FeeRate = activity.FeeRate;
            this.FeeCode = activity.FeeCode;
            this.IsJudicial = def != null ? def.IsLegalFees : false;     


            // Created here so that the derived class can append assignee names after this
            // constructor has run.
            this.Assignees = new List<string>();

            // For an outlay, IsFixed is true when quantity times unit price matches Amount; for
            // example, 3 × 10 = 30 against an Amount of 30 gives true.
            if (IsOutlay)
            {
                decimal amt = this.Qte * activity.UnitPrice;
                this.IsFixed = amt.AmountEqual(this.Amount);
            }
            else if (IsFacturable)
            {
                // For a billable fee, IsFixed is true when Amount differs from bucketed hours
                // times fee rate, with a null FeeRate counting as 0. For example, 2 hourly-mode
                // hours at 150 give 300, so an Amount of 250 marks the activity fixed. An activity
                // that is neither an outlay nor billable keeps IsFixed false.
                decimal amt = ((Hour_FA_HO + Hour_FA_FO + Hour_FA_PB) * FeeRate.GetValueOrDefault());
                this.IsFixed = !amt.AmountEqual(this.Amount);
            }
        }

        /// <summary>
        /// Get time amount
        /// </summary>
        /// <param name="activity"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        protected decimal ComputeTimeAmount(IndexedActivity activity, ActivityTime time)
        {
            // Spreads the activity's TotalTEC onto one time entry. A zero total is returned at
            // once.
            decimal amount = activity.TotalTEC.GetValueOrDefault();
            if (amount.AmountIsZero())
            {
                return amount;
            }

            // When real time is recorded, an entry covering all of it keeps the full amount, a
            // shorter positive entry gets a share, and a zero or negative entry gets 0.
            if (activity.RealTime.GetValueOrDefault() > 0)
            {
                if (time.ElapsedTime == activity.RealTime.GetValueOrDefault())
                {
                }
                else if (time.ElapsedTime > 0)
                {
                    // The share is the entry's elapsed time times its fee rate, over its
                    // activity's computed amount. For example, TotalTEC 600 with 1 hour at 200 and
                    // a computed amount of 800 gives 600 × 200 / 800 = 150.
                    var tempTime = time.ElapsedTime * time.FeeRate;
                    var tempComputedAmount = time.Activity.ComputedAmount;

                    if (tempComputedAmount.AmountIsNotZero())
                    {
                        amount = amount * tempTime / tempComputedAmount;
                    }
                    else
                    {
                        // Without a computed amount, the split is by time; for example, 600 × 1 /
                        // 4 hours = 150.
                        amount = (amount * time.ElapsedTime) / activity.RealTime.GetValueOrDefault();
                    }
                }
                else
                {
                    amount = 0;
                }
            }
            else
            {
                // Without real time, the total is divided evenly over the activity's time entries;
                // for example, 600 over 3 entries gives 200.
                amount /= (decimal)time.Activity.TimeEntries.Count();
            }

            return amount.AsAmount();
        }

        /// <summary>
        /// L'id de l'inscription ACTIVITE
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Date début
        /// </summary>
        public DateTime? FromDate { get; set; }

        /// <summary>
        /// Date fin (si activité)
        /// </summary>
        public DateTime? ToDate { get; set; }

        /// <summary>
        /// Date efficace
        /// </summary>
        public DateTime? TecDate { get; set; }

        /// <summary>
        /// Code d'activité
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Description du code d'activité
        /// </summary>
        public string CodeDescription { get; set; }

        /// <summary>
        /// Id of the activity definition; the constructor uses it to load the cached definition.
        /// </summary>
        public int CodeId { get; set; }

        /// <summary>
        /// Taux horaire de référence
        /// </summary>
        public decimal? FeeRate { get; set; }

        /// <summary>
        /// Code du tarif
        /// </summary>
        public string FeeCode { get; set; }

        /// <summary>
        /// Description de l'activitée
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Statut de l'activité
        /// </summary>
        public string Statut { get; set; }

        /// <summary>
        /// Y a t-il des débours
        /// </summary>
        public bool IsOutlay { get; set; }

        /// <summary>
        /// L'activité est une honoraires judiciaire
        /// </summary>
        public bool IsJudicial { get; set; }

        /// <summary>
        /// L'activité est facturable
        /// </summary>
        public bool IsFacturable { get; set; }

        /// <summary>
        /// L'activité est complétée
        /// </summary>
        public bool IsCompleted { get; set; }

        /// <summary>
        /// Pricing mode id that drives every Hour_* and Mnt_* bucket. It comes from the matter, or
        /// from the invoice when the invoice has a mode.
        /// </summary>
        private int PriceModeSystemId { get; set; }

        /// <summary>
        /// Mode de tarification
        /// </summary>
        public string PriceMode { get; set; }

        /// <summary>
        /// Full names of assigned actors. The list stays empty unless RpMatterRecordedActivity
        /// fills it.
        /// </summary>
        public List<string> Assignees { get; set; }

        /// <summary>
        /// Statut
        /// </summary>
        public Int32? ActivityState { get; set; }

        /// <summary>
        /// La couleur par défaut de l'activitée
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Code de l'activité dans le logiciel de comptabilité
        /// </summary>
        public int InfoBureauId { get; set; }

        /// <summary>
        /// Code de l'activité dans le logiciel de comptabilité
        /// </summary>
        public string InfoBureauIdentifiant { get; set; }

        /// <summary>
        /// Code de l'employée dans le logiciel de comptabilité
        /// </summary>
        public int EmployeeInfoBureauId { get; set; }

        /// <summary>
        /// Code de l'employée dans le logiciel de comptabilité
        /// </summary>
        public string EmployeeInfoBureauIdentifiant { get; set; }

        /// <summary>
        /// Taux horaire de l'employee
        /// </summary>
        public decimal? EmployeeHourlyRate { get; set; }

        /// <summary>
        /// Nombre d'heure travail hebdo de l'emplyée
        /// </summary>
        public decimal? EmployeeWeeklyTime { get; set; }


        /// <summary>
        /// C'est taxable
        /// </summary>
        public bool Taxable
        {
            get
            {
                return this.TaxablePST || this.TaxableGST;
            }
        }

        /// <summary>
        /// Result of the TVQ taxability check on the tax group classification's SystemId.
        /// </summary>
        public bool TaxablePST { get; set; }

        /// <summary>
        /// Result of the TPS taxability check on the same SystemId.
        /// </summary>
        public bool TaxableGST { get; set; }

        /// <summary>
        /// Text of the tax group classification item; null when the definition has no tax group
        /// type.
        /// </summary>
        public string TaxGroup { get; set; }

        /// <summary>
        /// Invoiceability of the activity definition, which is separate from the activity's own
        /// IsFacturable flag. The Hour_* and Mnt_* buckets use this one.
        /// </summary>
        public bool IsCodeInvoicable { get; set; }

        /// <summary>
        /// Montant de l'activité (Chargable)
        /// </summary>
        public decimal Amount { get; set; }

        /// <summary>
        /// Quantité
        /// </summary>
        public decimal Qte { get; set; }

        /// <summary>
        /// Nombre d'heure de l'activité
        /// </summary>
        public decimal Hour { get; set; }

        /// <summary>
        /// Si l'activité est une activité forfaitaire
        /// </summary>
        public bool IsFixed { get; set; }

        /// <summary>
        /// Nombre d'heure planifiée (pour le calendrier)
        /// </summary>
        public decimal HourPlanified
        {
            get
            {
                // Span between FromDate and ToDate in hours, clamped at zero. For example, 9:00 to
                // 11:30 gives 2.5, while an end before the start, or a missing date, gives 0.
                if (this.FromDate.HasValue && this.ToDate.HasValue)
                {
                    return Math.Max(0, (decimal)(this.ToDate.Value - this.FromDate.Value).TotalHours);
                }
                return 0;
            }
        }

        /// <summary>
        /// Hour - FeeBillableHourly
        /// Fee_Activities: ==> TIME-FA-HO et (Confirmed = True And Outlay = False)
        /// </summary>
        public decimal Hour_FA_HO
        {
            get
            {
                // Non-outlay time on an invoiceable code counts here only under the hourly pricing
                // mode.
                if (!this.IsOutlay && this.IsCodeInvoicable && this.PriceModeSystemId == PricingModeIds.HourlyRate) return this.Hour;
                return 0;
            }
        }

        /// <summary>
        /// Hour - FeeBillableFixed
        /// Fee_Activities ==> TIME-FA-FO
        /// </summary>
        public decimal Hour_FA_FO
        {
            get
            {
                if (!this.IsOutlay && this.IsCodeInvoicable && PricingModeIds.IsFlatRate(this.PriceModeSystemId)) return this.Hour;
                return 0;
            }
        }

        /// <summary>
        /// Hour - FeeBillableFixed
        /// Fee_Activities ==> TIME-NT-PB
        /// </summary>
        public decimal Hour_FA_PB
        {
            get
            {
                if (!this.IsOutlay
                   && IsCodeInvoicable
                   && (this.PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay || this.PriceModeSystemId == PricingModeIds.ProbonoWithOutlay)) return this.Hour;
                return 0;
            }
        }

        /// <summary>
        /// Hour - FeeBillableFixed
        /// Fee_Activities ==> TIME-NT-NF
        /// </summary>
        public decimal Hour_NT_NF
        {
            get
            {
                // Catches non-outlay time whose code is not invoiceable or whose pricing mode is
                // flagged as not invoiceable, so a missing definition lands here whatever the
                // mode.
                if (!this.IsOutlay
                       && (!this.IsCodeInvoicable || PricingModeIds.IsNotInvoicable(this.PriceModeSystemId))) return this.Hour;
                return 0;
            }
        }

        /// <summary>
        /// Amount - FeeBillableHourly==> TIME-FA-HO
        /// Fee_Activities: ==> TIME-FA-HO et (Confirmed = True And Outlay = False)
        /// </summary>
        public decimal Mnt_FA_HO
        {
            get
            {
                // The Mnt_* getters split Amount using the same conditions as the matching Hour_*
                // getters.
                if (!this.IsOutlay
                        && this.IsCodeInvoicable
                        && this.PriceModeSystemId == PricingModeIds.HourlyRate) return this.Amount;
                return 0;
            }
        }

        /// <summary>
        /// Amount - FeeBillableFixed
        /// Fee_Activities ==> TIME-FA-FO
        /// </summary>
        public decimal Mnt_FA_FO
        {
            get
            {
                if (!this.IsOutlay
                     && this.IsCodeInvoicable
                     && PricingModeIds.IsFlatRate(this.PriceModeSystemId)) return this.Amount;
                return 0;
            }
        }

        /// <summary>
        /// Amount - FeeBillableFixed
        /// Fee_Activities ==> TIME-NT-PB
        /// </summary>
        public decimal Mnt_FA_PB
        {
            get
            {
                if (!this.IsOutlay
                        && this.IsCodeInvoicable
                       && (this.PriceModeSystemId == PricingModeIds.ProbonoExludeOutlay
                              || this.PriceModeSystemId == PricingModeIds.ProbonoWithOutlay)) return this.Amount;
                return 0;
            }
        }

        /// <summary>
        /// Amount - FeeBillableFixed
        /// Fee_Activities ==> TIME-NT-NF
        /// </summary>
        public decimal Mnt_NF_NF
        {
            get
            {
                if (!this.IsOutlay
                     && (!this.IsCodeInvoicable
                              || PricingModeIds.IsNotInvoicable(this.PriceModeSystemId))) return this.Amount;
                return 0;
            }
        }

        /// <summary>
        /// Amount - Outlay
        /// Fee_Activities ==> OUTLAY
        /// </summary>
        public decimal Mnt_Outlay
        {
            get
            {
                // Outlays are kept out of every other bucket, because all the other Hour_* and
                // Mnt_* getters require !IsOutlay.
                if (this.IsOutlay) return this.Amount;
                return 0;
            }
        }

        /// <summary>
        /// The Actor* getters read Actor without a null check, unlike the Invoice* getters.
        /// </summary>
        internal RpActor Actor { get; set; }
        public int ActorId { get { return this.Actor.Id; } }
        public string ActorFullName { get { return this.Actor.FullName; } }
        public string ActorInitial { get { return this.Actor.Initial; } }

        /// <summary>
        /// Cached matter data, read without a null check by each Matter* getter below.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId { get { return this.Matter.MatterId; } }
        public string MatterMatterNumber { get { return this.Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return this.Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return this.Matter.EndDate; } }
        public int MatterClientId { get { return this.Matter.ClientId; } }
        public string MatterClientName { get { return this.Matter.ClientName; } }
        public string MatterClientNumber { get { return this.Matter.ClientNumber; } }
        public string MatterClientPhone { get { return this.Matter.ClientPhone; } }
        public int MatterERDId { get { return this.Matter.ERDId; } }
        public string MatterERDName { get { return this.Matter.ERDName; } }
        public int MatterERCId { get { return this.Matter.ERCId; } }
        public string MatterERCName { get { return this.Matter.ERCName; } }
        public string MatterMatterDescription { get { return this.Matter.MatterDescription; } }
        public string MatterMatterType { get { return this.Matter.MatterType; } }
        public int MatterMatterTypeId { get { return this.Matter.MatterMatterTypeId; } }
        public string MatterPriceMode { get { return this.Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return this.Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return this.Matter.FlatRateAmount; } }
        public string MatterMatterState { get { return this.Matter.MatterState; } }
        public List<RpNoteRow> MatterNotes { get { return this.Matter.Notes; } }
        public int MatterInfoBureauId { get { return this.Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return this.Matter.InfoBureauIdentifiant; } }

        internal RpARJournalTransaction Invoice { get; set; }
        /// <summary>
        /// Each Invoice* getter returns an empty default when there is no invoice: 0, an empty
        /// string or null.
        /// </summary>
        public int InvoiceId { get { return Invoice != null ? Invoice.Id : 0; } }
        public string InvoiceTransNumber { get { return Invoice != null ? Invoice.TransNumber : ""; } }
        public DateTime? InvoiceTransDate { get { return Invoice != null ? Invoice.TransDate : (DateTime?)null; } }
        public string InvoiceTransType { get { return Invoice != null ? Invoice.TransType : ""; } }
        public string InvoiceReference { get { return Invoice != null ? Invoice.Reference : ""; } }
        public string InvoiceDescription { get { return Invoice != null ? Invoice.Description : ""; } }
        /// <summary>
        /// A value of -1 means either there is no invoice or the invoice has no pricing mode.
        /// </summary>
        public int InvoicePriceModeSystemId { get { return Invoice != null ? Invoice.PriceMode.GetValueOrDefault(-1) : -1; } }
        public string InvoicePriceMode { get { return Invoice != null ? Invoice.PriceModeString : ""; } }
    }



    public class RpMatterRecordedActivity : RpInvoicedActivity
    {
        /// <summary>
        /// The base constructor runs first, so Id and the Assignees list are ready before notes and
        /// assignee names are added.
        /// </summary>
        public RpMatterRecordedActivity(InvoicedActivityReportItem activity)
            : base(activity)
        {
            AssignNotes(activity.Context);

            // When the indexed activity is found, it overrides ToDate with its EndTime and
            // supplies completion and state. When it is not found, these keep their base values.
            var temp = Singleton<IndexedActivityCreator>.Instance.Create(activity.ActivityId, activity.Context) as IndexedActivity;
            if (temp != null)
            {
                this.ToDate = temp.EndTime;
                this.IsCompleted = temp.IsCompleted;
                this.ActivityState = temp.ActivityState;

                if (temp.ActivityState.HasValue)
                {
                    // Statut is the text of the state's classification item and stays null when
                    // that item is not found.
                    var cl = Singleton<ClassificationItemCachedCreator>.Instance.Create(temp.ActivityState.Value, activity.Context);
                    if (cl != null) this.Statut = cl.ToString();
                }

                // Each assignee id is resolved to a full name through the actor cache and appended
                // in array order.
                if (temp.AssigneeActorIds != null && temp.AssigneeActorIds.Length > 0)
                {
                    foreach (var assigneeId in temp.AssigneeActorIds)
                    {
                        this.Assignees.Add(RpActor.CreateWithCache(assigneeId, activity.Context).FullName);
                    }
                }
            }

        }

        /// <summary>
        /// Loads the notes attached to this activity, matched by the Activity class id and this.Id,
        /// and maps each to a note row with its value and date. It reads Id, so it must run after
        /// the base constructor.
        /// </summary>
        private void AssignNotes(Context context)
        {
            NoteCollection notes = new NoteCollection(context);

            Criteria cr = new Criteria();
            cr.Add(new Criterion(BusinessEntity.Note, NoteAttributes.ObjectClassId, ClassIds.Get(typeof(Activity))));
            cr.Add(new Criterion(BusinessEntity.Note, NoteAttributes.ObjectId, this.Id));
            notes.Load(cr);

            this.Notes = notes.Select(x => new RpNoteRow(x.Value, x.Date)).ToList();
        }



        /// <summary>
        /// EntryNote - Note saisie dans le temps pour l'activité
        /// </summary>
        public List<RpNoteRow> Notes { get; set; }
    }

    public class RpMatterActivies
    {
        /// <summary>
        /// Every sum below enumerates this list, so it must be set before any sum is read.
        /// </summary>
        public List<RpMatterRecordedActivity> Activities { get; set; }

        /// <summary>
        /// The billable split uses the activity's own IsFacturable flag, not the code and
        /// pricing-mode rules used by the Hour_* buckets.
        /// </summary>
        public decimal Sum_HourFA
        {
            get
            {
                return this.Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Hour);
            }
        }

        public decimal Sum_HourNF
        {
            get
            {
                return this.Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Hour);
            }
        }

        public decimal Sum_HourInvoiced
        {
            get
            {
                // Invoiced time overlaps the billable and non-billable sums, because an invoiced
                // activity also counts in one of them.
                return this.Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Hour);
            }
        }

        public decimal Sum_FeeFA
        {
            get
            {
                return this.Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Amount);
            }
        }

        public decimal Sum_FeeNF
        {
            get
            {
                return this.Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Amount);
            }
        }

        public decimal Sum_FeeInvoiced
        {
            get
            {
                return this.Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Amount);
            }
        }

        public decimal Sum_Outlay
        {
            get
            {
                // The outlay total covers every outlay, whatever its billable flag or invoice.
                return this.Activities.Where(x => x.IsOutlay).Sum(x => x.Amount);
            }
        }

    }
}
