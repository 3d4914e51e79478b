/*
 * Copies plannings into the target context in ascending id order, limited to the context's matter
 * ids when any are given. Each planning's matter, timetable template and responsible actor are
 * remapped through MatterMapping, TimeTableMapping and ActorMapping. A planning whose matter maps
 * to 0 is skipped with Ok rather than saved. Successful saves are recorded in PlanningMapping.
 */
#region

using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

#endregion

namespace OBVATO.ImportExport
{
    internal class PlanningImporter : BaseImporter<Planning, Planning>
    {
        #region Methods

        ///<summary>
        /// Initializes a new instance of the <see cref="PlanningImporter" /> class.
        /// </summary>
        /// <param name="context">Context.</param>
        public PlanningImporter(MigrationContext context)
            : base(context, "plannings", 
                   (x) =>
                       {
                           var rv = new PlanningCollection(x);
                           rv.SortDescriptor.Add(Planning.Entity, StandardAttributes.Id, SortOrder.Ascending,
                               SortNullOptions.NullsFirst);
                           return rv;
                       }, null, true)
        {
        }

        /// <summary>
        /// Validates this instance.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is validate; otherwise, <c>false</c>.
        /// </returns>
        public override bool Validate()
        {
            return true;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        protected override Status Initialize()
        {
            // A null or empty MatterIds leaves Criteria untouched, so plannings are not filtered
            // by matter.
            if ((this.Context.MatterIds != null) && (this.Context.MatterIds.Count() > 0))
            {
                this.Criteria = new Criterion(Planning.Entity, PlanningAttributes.MatterId, this.Context.MatterIds,
                                              Criterion.Operators.In);
            }

            return base.Initialize();
        }

        /// <summary>
        /// Imports the specified from.
        /// </summary>
        /// <param name="from">From.</param>
        /// <returns>
        /// Status.
        /// </returns>
        protected override Status Import(Planning from)
        {
            Planning to = new Planning(Context.ContextTo);
            to.CopyFrom(from, false, PlanningAttributes.MatterId, PlanningAttributes.TimetableTemplateId,
                        PlanningAttributes.ResponsibleActorId);
            to.MatterId = Context.Mappings.MatterMapping.Get(from.MatterId);
            // A matter that maps to 0 counts as not imported; returning Ok skips the planning with
            // no log and no mapping entry, so it is not reported as a failure.
            if (to.MatterId == 0)
            {
                return Status.Ok;
            }
            to.TemplateId = Context.Mappings.TimeTableMapping.Get(from.TemplateId);
            // A null responsible is passed to the mapping as 0, and whatever ActorMapping returns
            // for 0 becomes the target's responsible.
            to.ResponsibleActorId = Context.Mappings.ActorMapping.Get(from.ResponsibleActorId ?? 0);
            Status rv = to.Save();
            if (rv != Status.Ok)
            {
                // The error names the planning by Name, not by id as the other importers do.
                Log.Error("Planning {0} cannot be imported!", from.Name);
                return rv;
            }
            Context.Mappings.PlanningMapping.Add(from.Id, to.Id);
            return rv;
        }

        #endregion
    }
}
