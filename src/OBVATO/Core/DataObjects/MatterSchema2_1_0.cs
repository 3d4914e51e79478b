/*
 * Schema step for the "business" area, placed after MatterSchema_1_32 and depending on
 * BusinessSchema_1_63, whose migration tidies the fee impositions of every matter. Migrate reads
 * matters by Id in pages of 1000. Each page is loaded together with its metadata, classifications,
 * intervenors and fee impositions, so the loop can read them from the loaded objects. For each
 * matter it keeps only live impositions that have a fee and copies the fee's code onto each one.
 * It also adds the imposition's employee actor as an intervenor when that actor is missing, then
 * saves. Failures are logged per matter, and the returned status stays Success.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    public sealed class MatterSchema2_1_0 : Schema
    {
        /// <summary>
        /// Created on first use by the Log property and reused for every error message in Migrate.
        /// </summary>
        private Logger m_logger;

        /// <summary>
        /// Passes "business" to the base, then names the parent step and the dependency by string.
        /// </summary>
        public MatterSchema2_1_0()
            : base("business")
        {
            this.AddParent("MatterSchema_1_32");
            base.AddDependency("BusinessSchema_1_63");
        }

        #region protected methods

        /// <summary>
        /// Returns this version's data-access object, bound to the storage passed in.
        /// </summary>
        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DAMatterSchema2_1_0(storage);
        }

        /// <summary>
        /// Works through a migration-mode context whose user code is "jcupdate"; ret is never
        /// reassigned, so problems show only in the log.
        /// </summary>
        protected override Status Migrate(DbStorage storage, IJCProgress progress)
        {
            Status ret = Status.Success;

            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;

            // This first collection only serves the QueryCount call below; loadPage replaces the
            // captured variable with a fresh collection for each page.
            var matters = new MatterCollection(context);

            // Loads one page of matters from an offset and a limit; for example, offset 1000 with
            // limit 1000 yields the second thousand matters by ascending Id.
            Func<uint, uint, IEnumerable<Matter>> loadPage = (offset, limit) =>
            {
                matters = new MatterCollection(context);
                // Sorting by ascending Id keeps page boundaries stable, so consecutive offsets
                // neither skip nor repeat matters while the set is unchanged.
                matters.SortDescriptor.Add(MatterEntity.Matter, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                matters.Load(offset, limit);

                // Related data is loaded once per page and attached to its matters, instead of
                // being queried matter by matter.
                var metaDatas = matters.LoadRelatedMetaDatas(null);
                matters.AssignMetaDatas(metaDatas);

                // Items receive their definitions first, then are attached to classifications,
                // which are finally attached to the matters.
                var matterClassifications = matters.LoadRelatedClassifications(null);
                var matterClassificationItems = matterClassifications.LoadRelatedClassificationItems(null);
                var classificationDefs = matterClassificationItems.LoadRelatedClassificationDefs(null);
                matterClassificationItems.AssignClassificationDefs(classificationDefs);
                matterClassifications.AssignClassificationItems(matterClassificationItems);
                matters.AssignClassifications(matterClassifications);

                // Intervenors are attached so the loop can test whether an employee's actor
                // already takes part in the matter.
                var intervenors = matters.LoadRelatedIntervenors(null);
                var intervenorClassifications = intervenors.LoadRelatedClassifications(null);
                var intervenorClassificationItems = intervenorClassifications.LoadRelatedClassificationItems(null);
                intervenorClassifications.AssignClassificationItems(intervenorClassificationItems);
                intervenors.AssignClassifications(intervenorClassifications);
                matters.AssignIntervenors(intervenors);

                // Each imposition gets its fee and its employee, and each employee its actor,
                // which the loop reads through imposition.Fee and imposition.Employee.Actor.
                var feeImpositions = matters.LoadRelatedFeeImpositions(null);
                var fees = feeImpositions.LoadRelatedFees(null);
                feeImpositions.AssignFees(fees);
                var employees = feeImpositions.LoadRelatedEmployees(null);
                var actors = employees.LoadRelatedActors(null);
                employees.AssignActors(actors);
                feeImpositions.AssignEmployees(employees);
                matters.AssignFeeImpositions(feeImpositions);

                return matters;
            };

            // The total comes from QueryCount, taken once before paging starts, with 1000 matters
            // per page.
            foreach (var matter in EnumerableHelper.Paginate<Matter>(matters.QueryCount(), loadPage, 1000))
            {
                try
                {
                    // A single instant is used for every IsAlive test on this matter, so all the
                    // checks agree.
                    var now = System.DateTime.Now;

                    // Impositions are reviewed only if at least one is alive or the matter
                    // restricts fee impositions; for example, two expired impositions with
                    // RestrictFeeImposition false are all cleared.
                    if (matter.FeeImpositions.Any(x => x.IsAlive(now)) || matter.RestrictFeeImposition)
                    {
                        // ToList iterates over a copy, so removing items from FeeImpositions
                        // inside the loop does not disturb the enumeration.
                        foreach (var imposition in matter.FeeImpositions.ToList())
                        {
                            if (imposition.IsAlive(now) && imposition.Fee != null)
                            {
                                var employee = imposition.Employee;
                                // Adds the actor only when no intervenor already has its ActorId,
                                // so the same actor is not linked twice.
                                if (employee?.Actor != null && !matter.Intervenors.Any(x => x.ActorId == employee.Actor.Id))
                                {
                                    BTMatter.AddIntervenor(matter, employee.Actor, IntervenorRoleSystemIds.EmployeeInvolvedInMatter);
                                }

                                // The fee's code is copied onto the imposition, which is saved on
                                // its own; a failed save is logged and the matter continues.
                                imposition.FeeCode = imposition.Fee.Code;
                                if (imposition.Save() != Status.Success)
                                {
                                    this.Log.Error("MatterSchema2_1_0 - saving imposition: " + imposition.Error);
                                }
                            }
                            else
                            {
                                // Expired impositions and those without a fee are removed from the
                                // matter's collection before the matter is saved.
                                matter.FeeImpositions.Remove(imposition);
                            }
                        }
                    }
                    else
                    {
                        matter.FeeImpositions.Clear();
                    }

                    // Set just before Save so the classifications' obligatory rule does not block
                    // saving the matter.
                    matter.Classifications.DisableObligatoryRule = true;
                    if (matter.Save() != Status.Success)
                    {
                        this.Log.Error("MatterSchema2_1_0 - saving matter: " + matter.Error);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception is logged with its message, and the loop moves on to the next
                    // matter.
                    this.Log.Error("MatterSchema2_1_0 - " + e.Message);
                }
            }

            return ret;
        }

        #endregion protected methods

        #region Properties

        /// <summary>
        /// Logger interne.
        /// </summary>
        private Logger Log
        {
            // Builds the logger on the first read and returns the same instance afterwards.
            get
            {
                if (this.m_logger == null)
                {
                    this.m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.MatterSchema2_1_0");
                }
                return this.m_logger;
            }
        }

        #endregion Properties
    }
}
