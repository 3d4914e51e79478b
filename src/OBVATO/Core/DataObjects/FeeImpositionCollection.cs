/*
 * Holds fee impositions, usually under a matter, and offers bulk loading of their fees and
 * employees. Each Load method gathers the ids of all items into one RelatedObjectsLoader query and
 * returns the related collection. The matching Assign method takes such objects and puts each one
 * onto the impositions that refer to it by id. For example, AssignEmployees accepts the
 * EmployeeCollection that LoadRelatedEmployees returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Fees imposed on matters.
    /// </summary>
    public class FeeImpositionCollection : BusinessObjectCollection<FeeImposition>
    {
        public FeeImpositionCollection(Context context = null) : base(context)
        {
        }

        public FeeImpositionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FeeImposition> InstanceCreator
        {
            get { return Singleton<FeeImpositionCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(FeeImposition instance)
        {
            if (Parent is Matter)
                instance.Matter = (Matter)Parent;
        }

        #region Bulk load

        /// <summary>
        /// The fees (the old fee_id column) of all the impositions, read in one query.
        /// </summary>
        public FeeCollection LoadRelatedFees(IEnumerable<Enum> attributes = null)
        {
            // Impositions without a fee id are skipped, and ids are not deduplicated here: ids 4,
            // null, 4 pass 4 and 4 to the loader. The optional attributes go to the loader
            // unchanged, and null is allowed.
            return RelatedObjectsLoader.Load<FeeCollection, Fee>(new FeeCollection(Context), BusinessEntity.Fee, StandardAttributes.Id,
                this.Select(x => x.Attributes[FeeImpositionAttributes.FeeId].CastTo<int?>()).Where(x => x.HasValue).Select(x => x.Value), attributes);
        }

#pragma warning disable 612
        public void AssignFees(IEnumerable<Fee> fees)
        {
            // Grouping by Id keeps ToDictionary from throwing on a repeated fee; the first of each
            // id wins. For example, fees with ids 3, 3 and 5 give the keys 3 and 5.
            Dictionary<int, Fee> byId = fees.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (FeeImposition imposition in this)
            {
                // The raw FeeId attribute is read instead of the Fee property, so the match uses
                // the stored id without going through the Fee wrapper.
                int? feeId = imposition.Attributes[FeeImpositionAttributes.FeeId].CastTo<int?>();
                Fee fee;
                // An imposition with no fee id, or with an id not among the fees given, is left as
                // it was.
                if (feeId.HasValue && byId.TryGetValue(feeId.Value, out fee))
                {
                    // The assignment runs only while this imposition's tracker is paused, and
                    // Resume comes straight after it.
                    imposition.Tracker.Pause();
                    imposition.Fee = fee;
                    imposition.Tracker.Resume();
                }
            }
        }
#pragma warning restore 612

        /// <summary>
        /// The employees of all the impositions, read in one query.
        /// </summary>
        public EmployeeCollection LoadRelatedEmployees(IEnumerable<Enum> attributes = null)
        {
            // Reads EmployeeId directly; impositions with no employee add no id, and repeated ids
            // are passed as they are.
            return RelatedObjectsLoader.Load<EmployeeCollection, Employee>(new EmployeeCollection(Context), BusinessEntity.Employee, StandardAttributes.Id, this.Where(x => x.EmployeeId.HasValue).Select(x => x.EmployeeId.Value), attributes);
        }

        public void AssignEmployees(IEnumerable<Employee> employees)
        {
            // Handles duplicates the same way as AssignFees, keeping the first employee of each
            // id.
            Dictionary<int, Employee> byId = employees.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            foreach (FeeImposition imposition in this)
            {
                Employee employee;
                // Impositions without an employee, or whose id is missing from the given
                // employees, keep their current link.
                if (imposition.EmployeeId.HasValue && byId.TryGetValue(imposition.EmployeeId.Value, out employee))
                {
                    imposition.Tracker.Pause();
                    imposition.Employee = employee;
                    imposition.Tracker.Resume();
                }
            }
        }

        #endregion

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFeeImposition(Context.Storage);
        }
    }
}
