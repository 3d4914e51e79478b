/*
 * A transaction aging row that also carries the payor actor, wrapped in an RpActor and exposed as
 * id, full name and initial.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpTransPayorAgingItem : RpTransAgingItem
    {
        public RpTransPayorAgingItem(AccountAgingReportItem mnt, SubLedgerTransaction trans, Actor actor)
            : base(mnt, trans)
        {
            Actor = new RpActor(actor);
        }

        internal RpActor Actor { get; set; }

        /// <summary>
        /// These properties read through Actor without a null check.
        /// </summary>
        public int ActorId => Actor.Id;

        public string ActorFullName => Actor.FullName;

        public string ActorInitial => Actor.Initial;
    }
}
