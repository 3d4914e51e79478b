/*
 * Report models for work-in-progress (TEC) summaries are built from recorded activities, for a
 * matter, an actor or a client. RpTecMatterVariation loads matter details through a cache with the
 * given context and holds period figures that the caller assigns; it combines them into the column
 * names of the variation sheet. RpTecSummaryMatter and RpTecSummaryActor each take a group of
 * activities, sort them and compute hour and amount totals on every read. Each container class
 * adds up its children's totals. RpTecSummaryActorMatters splits activities by matter, and
 * RpTecSummaryActorClients splits them by client. No total is cached, so later changes to the
 * activity lists show up on the next read.
 */
namespace OBVATO.Reporting
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using OBVATO.Core.DataObjects;
    using OBVATO.SYRANOR;
    using OBVATO.Core;

    /// <summary>
    /// Synthèse de TEC par matter
    /// </summary>
    public class RpTecMatterVariation
    {
        /// <summary>
        /// DebuggerHidden stops the debugger from stepping into or breaking inside this
        /// constructor, so faults raised while loading the matter show at the caller.
        /// </summary>
        [System.Diagnostics.DebuggerHidden()]
        public RpTecMatterVariation(Int32 matterId, Context context)
        {
            // Every Matter* property below reads from this one object, so the matter details are
            // fetched once per row and not once per column.
            Matter = RpMatterInfos.CreateWithCache(matterId, context);
        }

        /// <summary>
        /// This is set only by the constructor here; a derived class that clears it makes every
        /// Matter* getter throw NullReferenceException.
        /// </summary>
        protected RpMatterInfos Matter { get; set; }

        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }
        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public int MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        /// <summary>
        /// None of the fourteen figures is computed in this class; the caller assigns them, and any
        /// left unset counts as 0 in the combined columns below.
        /// </summary>
        public decimal StartTecFee { get; set; }
        public decimal StartTecOutlay { get; set; }
        public decimal RecordedFee { get; set; }
        public decimal RecordedOutlay { get; set; }
        public decimal InvoiceProvFee { get; set; }
        public decimal InvoiceProvOutlay { get; set; }
        public decimal EndTecFee { get; set; }
        public decimal EndTecOutlay { get; set; }
        public decimal InvoicedFee { get; set; }
        public decimal InvoicedOutlay { get; set; }
        public decimal AdjustFee { get; set; }
        public decimal AdjustOutlay { get; set; }
        public decimal VariationFee { get; set; }
        public decimal VariationOutlay { get; set; }

        /// <summary>
        /// The names of the variation sheet: the matter's values, and the work in progress at the
        /// start and the end, its variation (fees and outlays together) and its movements.
        /// </summary>
        public int MatterId { get { return MatterMatterId; } }
        public string MatterNumber { get { return MatterMatterNumber; } }
        public string MatterDesc { get { return MatterMatterDescription; } }
        public int ClientId { get { return MatterClientId; } }
        public string ClientNumber { get { return MatterClientNumber; } }
        public string Client { get { return MatterClientName; } }
        public int ERCId { get { return MatterERCId; } }
        public string ERC { get { return MatterERCName; } }
        public int ERDId { get { return MatterERDId; } }
        public string ERD { get { return MatterERDName; } }
        /// <summary>
        /// Fees and outlays are merged into one opening value; for example StartTecFee 1200 and
        /// StartTecOutlay 300 give OpeningWIP 1500.
        /// </summary>
        public decimal OpeningWIP { get { return StartTecFee + StartTecOutlay; } }
        /// <summary>
        /// The movement columns pass fee and outlay through separately, unlike the opening, closing
        /// and variation columns.
        /// </summary>
        public decimal NewWIPPeriodFees { get { return RecordedFee; } }
        public decimal NewWIPPeriodOutlays { get { return RecordedOutlay; } }
        public decimal WIPProvisionalInvoiceFees { get { return InvoiceProvFee; } }
        public decimal WIPProvisionalInvoiceOutlays { get { return InvoiceProvOutlay; } }
        public decimal BilledWIPFees { get { return InvoicedFee; } }
        public decimal BilledWIPOutlays { get { return InvoicedOutlay; } }
        public decimal AdjustmentFee { get { return AdjustFee; } }
        public decimal AdjustmentOutlays { get { return AdjustOutlay; } }
        /// <summary>
        /// Works like OpeningWIP: EndTecFee 900 and EndTecOutlay 100 give ClosingWIP 1000.
        /// </summary>
        public decimal ClosingWIP { get { return EndTecFee + EndTecOutlay; } }
        /// <summary>
        /// The sum of the two assigned variation figures, not ClosingWIP minus OpeningWIP; the two
        /// only agree if the caller set them consistently.
        /// </summary>
        public decimal Variation { get { return VariationFee + VariationOutlay; } }
    }

    /// <summary>
    /// Synthèse de TEC par matter
    /// </summary>
    public class RpTecSummaryMatters
    {
        /// <summary>
        /// Matters starts empty, so every total is 0 until rows are added; Fees is not initialized
        /// and stays null until assigned.
        /// </summary>
        public RpTecSummaryMatters()
        {
            Matters = new List<RpTecSummaryMatter>();
        }
        public List<RpTecSummaryMatter> Matters { get; set; }
        public List<RpTecSummaryFee> Fees { get; set; }

        /// <summary>
        /// Each read adds up the child totals, and each child filters its activities again, so the
        /// cost grows with the number of activities on every access.
        /// </summary>
        public decimal Sum_HourFA => Matters.Sum(x => x.Sum_HourFA);
        public decimal Sum_HourNF => Matters.Sum(x => x.Sum_HourNF);
        public decimal Sum_HourInvoiced => Matters.Sum(x => x.Sum_HourInvoiced);
        public decimal Sum_FeeFA => Matters.Sum(x => x.Sum_FeeFA);
        public decimal Sum_FeeNF => Matters.Sum(x => x.Sum_FeeNF);
        public decimal Sum_FeeInvoiced => Matters.Sum(x => x.Sum_FeeInvoiced);
        public decimal Sum_Outlay => Matters.Sum(x => x.Sum_Outlay);
    }
    /// <summary>
    /// Synthèse de TEC par matter
    /// </summary>
    public class RpTecSummaryMatter
    {
        /// <summary>
        /// Activities and Matter stay null here; any Matter* or Sum_* read throws until code in the
        /// same assembly sets them through the internal setters.
        /// </summary>
        public RpTecSummaryMatter()
        { }

        /// <summary>
        /// Sorting by FromDate and then by Id gives a stable chronological order even when several
        /// activities share a date.
        /// </summary>
        public RpTecSummaryMatter(IEnumerable<RpMatterRecordedActivity> activities)
        {
            Activities = activities.OrderBy(x => x.FromDate).ThenBy(x => x.Id).ToList();
            // First throws InvalidOperationException on an empty sequence, so the group must hold
            // at least one activity; all activities are taken to belong to this matter. The input
            // is enumerated a second time here.
            Matter = activities.First().Matter;
        }

        internal List<RpMatterRecordedActivity> Activities { get; set; }
        internal RpMatterInfos Matter { get; set; }

        public int MatterMatterId { get { return Matter.MatterId; } }
        public string MatterMatterNumber { get { return Matter.MatterNumber; } }
        public DateTime? MatterOpenDate { get { return Matter.OpenDate; } }
        public DateTime? MatterEndDate { get { return Matter.EndDate; } }
        public int MatterClientId { get { return Matter.ClientId; } }
        public string MatterClientName { get { return Matter.ClientName; } }
        public string MatterClientNumber { get { return Matter.ClientNumber; } }
        public string MatterClientPhone { get { return Matter.ClientPhone; } }
        public int MatterERDId { get { return Matter.ERDId; } }
        public string MatterERDName { get { return Matter.ERDName; } }
        public int MatterERCId { get { return Matter.ERCId; } }
        public string MatterERCName { get { return Matter.ERCName; } }
        public string MatterMatterDescription { get { return Matter.MatterDescription; } }
        public string MatterMatterType { get { return Matter.MatterType; } }
        public int MatterMatterTypeId { get { return Matter.MatterMatterTypeId; } }
        public string MatterPriceMode { get { return Matter.PriceMode; } }
        public int MatterPriceModeSystemId { get { return Matter.PriceModeSystemId; } }
        public decimal MatterFlatRateAmount { get { return Matter.FlatRateAmount; } }
        public string MatterMatterState { get { return Matter.MatterState; } }
        public List<RpNoteRow> MatterNotes { get { return Matter.Notes; } }
        public int MatterInfoBureauId { get { return Matter.InfoBureauId; } }
        public string MatterInfoBureauIdentifiant { get { return Matter.InfoBureauIdentifiant; } }

        /// <summary>
        /// Hours skip outlays; FA keeps billable ones and NF the rest, so FA plus NF covers all fee
        /// hours. Invoiced is a separate filter on InvoiceId &gt; 0 that overlaps both: a billable
        /// uninvoiced 2h and a non-billable invoiced 1h give FA 2, NF 1, Invoiced 1.
        /// </summary>
        public decimal Sum_HourFA => Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Hour);
        public decimal Sum_HourNF => Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Hour);
        public decimal Sum_HourInvoiced => Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Hour);
        public decimal Sum_FeeFA => Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Amount);
        public decimal Sum_FeeNF => Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Amount);
        public decimal Sum_FeeInvoiced => Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Amount);
        /// <summary>
        /// Outlays add their Amount whatever their billable or invoice status, and their Hour is
        /// never counted.
        /// </summary>
        public decimal Sum_Outlay => Activities.Where(x => x.IsOutlay).Sum(x => x.Amount);
    }

    /// <summary>
    /// Synthèse de TEC par actor
    /// </summary>
    public class RpTecSummaryActors
    {
        /// <summary>
        /// Actors starts empty, so every total is 0 until actors are added; Fees stays null until
        /// assigned.
        /// </summary>
        public RpTecSummaryActors()
        {
            Actors = new List<RpTecSummaryActor>();
        }
        public List<RpTecSummaryActor> Actors { get; set; }
        public List<RpTecSummaryFee> Fees { get; set; }

        public decimal Sum_HourFA => Actors.Sum(x => x.Sum_HourFA);
        public decimal Sum_HourNF => Actors.Sum(x => x.Sum_HourNF);
        public decimal Sum_HourInvoiced => Actors.Sum(x => x.Sum_HourInvoiced);
        public decimal Sum_FeeFA => Actors.Sum(x => x.Sum_FeeFA);
        public decimal Sum_FeeNF => Actors.Sum(x => x.Sum_FeeNF);
        public decimal Sum_FeeInvoiced => Actors.Sum(x => x.Sum_FeeInvoiced);
        public decimal Sum_Outlay => Actors.Sum(x => x.Sum_Outlay);
    }
    /// <summary>
    /// Synthèse de TEC par actor
    /// </summary>
    public class RpTecSummaryActor
    {
        public RpTecSummaryActor()
        { }

        /// <summary>
        /// The sort adds the matter number between date and Id, so activities on the same date are
        /// grouped by matter. ActorId, ActorName, ActorNumber and ActorPhone are not set here; the
        /// caller fills them in.
        /// </summary>
        public RpTecSummaryActor(IEnumerable<RpMatterRecordedActivity> activities)
        {
            Activities = activities.OrderBy(x => x.FromDate).ThenBy(x => x.MatterMatterNumber).ThenBy(x => x.Id).ToList();

            // These count distinct ids in the input; activities on matters 10, 10 and 11, all for
            // client 5, give NbClients 1 and NbMatters 2.
            NbClients = activities.Select(x => x.MatterClientId).Distinct().Count();
            NbMatters = activities.Select(x => x.MatterMatterId).Distinct().Count();
        }

        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string ActorNumber { get; set; }
        public string ActorPhone { get; set; }

        internal List<RpMatterRecordedActivity> Activities { get; set; }

        /// <summary>
        /// The same filters as RpTecSummaryMatter, applied to every activity of this actor across
        /// matters.
        /// </summary>
        public decimal Sum_HourFA => Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Hour);
        public decimal Sum_HourNF => Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Hour);
        public decimal Sum_HourInvoiced => Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Hour);
        public decimal Sum_FeeFA => Activities.Where(x => !x.IsOutlay && x.IsFacturable).Sum(x => x.Amount);
        public decimal Sum_FeeNF => Activities.Where(x => !x.IsOutlay && !x.IsFacturable).Sum(x => x.Amount);
        public decimal Sum_FeeInvoiced => Activities.Where(x => !x.IsOutlay && x.InvoiceId > 0).Sum(x => x.Amount);
        public decimal Sum_Outlay => Activities.Where(x => x.IsOutlay).Sum(x => x.Amount);
        /// <summary>
        /// Unlike the Sum_ totals, these counts are fixed at construction and do not follow later
        /// changes to Activities.
        /// </summary>
        public int NbClients { get; set; }
        public int NbMatters { get; set; }
    }

    /// <summary>
    /// Synthèse de TEC par actor details by ERC
    /// </summary>
    public class RpTecSummaryActorWithERC : RpTecSummaryActor
    {
        /// <summary>
        /// Activities stays null, as in the base parameterless constructor, so the totals throw
        /// until it is set.
        /// </summary>
        public RpTecSummaryActorWithERC()
            :base()
        { }

        public RpTecSummaryActorWithERC(IEnumerable<RpMatterRecordedActivity> activities)
            :base(activities)
        {
        }

        /// <summary>
        /// Neither constructor fills this; the caller sets the ERC label for the row.
        /// </summary>
        public String ERCName { get; set; }
    }

    /// <summary>
    /// Synthèse de TEC par actor details by matters
    /// </summary>
    public class RpTecSummaryActorsMatters
    {
        /// <summary>
        /// Actors starts empty; Fees stays null until assigned.
        /// </summary>
        public RpTecSummaryActorsMatters()
        {
            Actors = new List<RpTecSummaryActorMatters>();
        }
        public List<RpTecSummaryActorMatters> Actors { get; set; }
        public List<RpTecSummaryFee> Fees { get; set; }

        public decimal Sum_HourFA => Actors.Sum(x => x.Sum_HourFA);
        public decimal Sum_HourNF => Actors.Sum(x => x.Sum_HourNF);
        public decimal Sum_HourInvoiced => Actors.Sum(x => x.Sum_HourInvoiced);
        public decimal Sum_FeeFA => Actors.Sum(x => x.Sum_FeeFA);
        public decimal Sum_FeeNF => Actors.Sum(x => x.Sum_FeeNF);
        public decimal Sum_FeeInvoiced => Actors.Sum(x => x.Sum_FeeInvoiced);
        public decimal Sum_Outlay => Actors.Sum(x => x.Sum_Outlay);
    }

    /// <summary>
    /// Synthèse de TEC par actor details by matters
    /// </summary>
    public class RpTecSummaryActorMatters : RpTecSummaryMatters
    {
        /// <summary>
        /// The base constructor still runs, so Matters is an empty list and every total is 0.
        /// </summary>
        public RpTecSummaryActorMatters()
        { }

        public RpTecSummaryActorMatters(IEnumerable<RpMatterRecordedActivity> activities)
            : base()
        {
            // group activities by matter
            foreach (var itemGroup in activities.OrderBy(x => x.MatterMatterNumber).GroupBy(x => x.MatterMatterId))
            {
                // Each group holds at least one activity, which the RpTecSummaryMatter constructor
                // needs for First; that constructor sorts the group by date again.
                Matters.Add(new RpTecSummaryMatter(itemGroup));
            }

            // Counted over all of the actor's activities, so NbMatters equals Matters.Count, while
            // the inherited Sum_ totals add up the per-matter rows.
            NbClients = activities.Select(x => x.MatterClientId).Distinct().Count();
            NbMatters = activities.Select(x => x.MatterMatterId).Distinct().Count();
        }

        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string ActorNumber { get; set; }
        public string ActorPhone { get; set; }

        public int NbClients { get; set; }
        public int NbMatters { get; set; }
    }

    /// <summary>
    /// Synthèse de TEC par actor details by client
    /// </summary>
    public class RpTecSummaryActorsClients
    {
        public RpTecSummaryActorsClients()
        {
            MainActors = new List<RpTecSummaryActorClients>();
        }
        public List<RpTecSummaryActorClients> MainActors { get; set; }
        public List<RpTecSummaryFee> Fees { get; set; }

        /// <summary>
        /// Each main actor's total is itself the sum of its per-client rows, so these figures add
        /// up two levels.
        /// </summary>
        public decimal Sum_HourFA => MainActors.Sum(x => x.Sum_HourFA);
        public decimal Sum_HourNF => MainActors.Sum(x => x.Sum_HourNF);
        public decimal Sum_HourInvoiced => MainActors.Sum(x => x.Sum_HourInvoiced);
        public decimal Sum_FeeFA => MainActors.Sum(x => x.Sum_FeeFA);
        public decimal Sum_FeeNF => MainActors.Sum(x => x.Sum_FeeNF);
        public decimal Sum_FeeInvoiced => MainActors.Sum(x => x.Sum_FeeInvoiced);
        public decimal Sum_Outlay => MainActors.Sum(x => x.Sum_Outlay);
    }

    /// <summary>
    /// Synthèse de TEC par actor details by client
    /// </summary>
    public class RpTecSummaryActorClients : RpTecSummaryActors
    {
        /// <summary>
        /// Actors is an empty list from the base constructor, so every total is 0.
        /// </summary>
        public RpTecSummaryActorClients()
        { }

        public RpTecSummaryActorClients(IEnumerable<RpMatterRecordedActivity> activities)
            : base()
        {
            // group activities by client
            foreach (var itemGroup in activities.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                // Each client row reuses RpTecSummaryActor, and its Actor* fields get the client's
                // id, name, number and phone from the group's first activity. Rows here are
                // therefore clients, each with NbClients 1.
                var actor = new RpTecSummaryActor(itemGroup);
                var firstItem = itemGroup.First();
                actor.ActorId = firstItem.MatterClientId;
                actor.ActorName = firstItem.MatterClientName;
                actor.ActorNumber = firstItem.MatterClientNumber;
                actor.ActorPhone = firstItem.MatterClientPhone;
                Actors.Add(actor);
            }

            // Counted over all of this actor's activities, so NbClients equals the number of
            // client rows in Actors.
            NbClients = activities.Select(x => x.MatterClientId).Distinct().Count();
            NbMatters = activities.Select(x => x.MatterMatterId).Distinct().Count();
        }

        /// <summary>
        /// These describe the main actor and are not set by the constructor; the caller assigns
        /// them, since the Actor* fields of the rows in Actors hold client data.
        /// </summary>
        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string ActorNumber { get; set; }
        public string ActorPhone { get; set; }

        public int NbClients { get; set; }
        public int NbMatters { get; set; }
    }
}
