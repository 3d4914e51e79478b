/*
 * Groups per-matter Tec fee, outlay and CAR figures for reports by matter, by actor and by price
 * mode. Each grouping container holds a list of detail rows, and once the list is filled,
 * ComputeSums adds each figure across it into report totals. Actor rows build their own figures
 * from a set of RpTecMatterDetails. They either keep the matters sorted by number or roll them up
 * again per client.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Search;
using OBVATO.Core.Conflict.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Extensions;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    #region Matters Grouping
    public class RpTecFeeOutlayMatters
    {
        public List<RpTecMatterDetails> Matters { get; set; }
        public decimal SumTecFee { get; set; }
        public decimal SumTecFeeJur { get; set; }
        public decimal SumTecOutlay { get; set; }
        public decimal SumTecOutlayJur { get; set; }
        public decimal SumTecTotal { get; set; }
        public decimal SumCAR { get; set; }

        // Call method after all is loaded
        public void ComputeSums()
        {
            SumTecFee = Matters.Sum(x => x.TecFee);
            SumTecFeeJur = Matters.Sum(x => x.TecFeeJur);
            SumTecOutlay = Matters.Sum(x => x.TecOutlay);
            SumTecOutlayJur = Matters.Sum(x => x.TecOutlayJur);
            SumTecTotal = Matters.Sum(x => x.TecTotal);
            SumCAR = Matters.Sum(x => x.CAR);
        }
    }
    #endregion



    #region Actors Grouping
    public class RpTecFeeOutlayActors
    {
        public List<RpTecActorDetails> Actors { get; set; }
        public decimal SumTecFee { get; set; }
        public decimal SumTecFeeJur { get; set; }
        public decimal SumTecOutlay { get; set; }
        public decimal SumTecOutlayJur { get; set; }
        public decimal SumTecTotal { get; set; }
        public decimal SumCAR { get; set; }

        // Call method after all is loaded
        public void ComputeSums()
        {
            SumTecFee = Actors.Sum(x => x.TecFee);
            SumTecFeeJur = Actors.Sum(x => x.TecFeeJur);
            SumTecOutlay = Actors.Sum(x => x.TecOutlay);
            SumTecOutlayJur = Actors.Sum(x => x.TecOutlayJur);
            SumTecTotal = Actors.Sum(x => x.TecTotal);
            SumCAR = Actors.Sum(x => x.CAR);
        }
    }

    public class RpTecActorDetails
    {
        public RpTecActorDetails() { }

        /// <summary>
        /// Sums each figure of the given matters, while the identity fields stay unset for the
        /// caller or a subclass to fill. The sequence is enumerated once per figure.
        /// </summary>
        public RpTecActorDetails(IEnumerable<RpTecMatterDetails> amounts)
        {
            TecFee = amounts.Sum(x => x.TecFee);
            TecFeeJur = amounts.Sum(x => x.TecFeeJur);
            TecOutlay = amounts.Sum(x => x.TecOutlay);
            TecOutlayJur = amounts.Sum(x => x.TecOutlayJur);
            TecTotal = amounts.Sum(x => x.TecTotal);
            CAR = amounts.Sum(x => x.CAR);
        }

        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string ActorNumber { get; set; }
        public string ActorPhone { get; set; }
        public decimal TecFee { get; set; }
        public decimal TecFeeJur { get; set; }
        public decimal TecOutlay { get; set; }
        public decimal TecOutlayJur { get; set; }
        public decimal TecTotal { get; set; }
        public decimal CAR { get; set; }
    }

    public class RpTecActorMatterDetails : RpTecActorDetails
    {
        public RpTecActorMatterDetails() { }

        public RpTecActorMatterDetails(IEnumerable<RpTecMatterDetails> amounts) : base(amounts)
        {
            // Keeps the same matters, ordered by matter number, so the rows list them in that
            // order under the actor.
            Matters = amounts
                .OrderBy(x => x.MatterMatterNumber)
                .ToList();
        }

        public List<RpTecMatterDetails> Matters { get; set; }
    }

    public class RpTecActorClientDetails : RpTecActorDetails
    {
        public RpTecActorClientDetails() { }

        public RpTecActorClientDetails(IEnumerable<RpTecMatterDetails> amounts) : base(amounts)
        {
            Clients = new List<RpTecActorDetails>();

            // Sorting before grouping matters here, because GroupBy keeps the order in which keys
            // first appear, so clients come out by client number. For example, client 7 with
            // number B and client 3 with number A give client 3 first.
            foreach (var group in amounts.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var client = new RpTecActorDetails(group);
                // A group is never empty, so first is always set, and the client's name, number
                // and phone come from its first matter.
                var first = group.FirstOrDefault();

                client.ActorId = first.MatterClientId;
                client.ActorName = first.MatterClientName;
                client.ActorNumber = first.MatterClientNumber;
                client.ActorPhone = first.MatterClientPhone;

                Clients.Add(client);
            }
        }

        public List<RpTecActorDetails> Clients { get; set; }
    }
    #endregion



    #region Price Modes Grouping
    public class RpTecFeeOutlayPriceModes
    {
        public List<RpTecPriceModeMatterDetails> PriceModes { get; set; }
        public decimal SumTecFee { get; set; }
        public decimal SumTecFeeJur { get; set; }
        public decimal SumTecOutlay { get; set; }
        public decimal SumTecOutlayJur { get; set; }
        public decimal SumTecTotal { get; set; }
        public decimal SumCAR { get; set; }

        // Call method after all is loaded
        public void ComputeSums()
        {
            SumTecFee = PriceModes.Sum(x => x.TecFee);
            SumTecFeeJur = PriceModes.Sum(x => x.TecFeeJur);
            SumTecOutlay = PriceModes.Sum(x => x.TecOutlay);
            SumTecOutlayJur = PriceModes.Sum(x => x.TecOutlayJur);
            SumTecTotal = PriceModes.Sum(x => x.TecTotal);
            SumCAR = PriceModes.Sum(x => x.CAR);
        }
    }
    #endregion
}
