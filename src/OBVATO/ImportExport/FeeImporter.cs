/*
 * Copies fee rates from the source context, grouped by the object each fee belongs to. Initialize
 * caches class ids and collects the distinct owners of non-deleted fees as (object class id,
 * object id) pairs. DoImport then replaces the base loop: it loads each owner's fees sorted by
 * rank, descending, and passes them one by one to Import. Import translates the owner id, level,
 * employee overrides and matter types through the shared mappings. It records each saved fee in
 * FeeMapping, which the fee imposition import reads. The first failed load or save ends the whole
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.BusinessEntities;
using OBVATO.BusinessEntities.Fees;
using OBVATO.BusinessEntities.Ledger;
using OBVATO.BusinessEntities.Management;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools.Billing;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.BusinessTools.Management;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    public class FeeImporter : BaseImporter<Fee, Fee>
    {
        /// <summary>
        /// Holds the distinct fee owners as (object class id, object id) pairs. A null object id is
        /// stored as 0.
        /// </summary>
        private List<Tuple<int, int>> m_Parents = new List<Tuple<int, int>>();
        private int m_employeeClassId;
        private int[] m_matterClassIds;
        private int m_clientClassId;
        private int m_infobureauClassId;
        private ProgressLogger m_Progress;


        public FeeImporter(MigrationContext context)
            : base(context, "fees", x =>
            {
                var coll = new FeeCollection(x);
                coll.SortDescriptor.Add(BusinessEntity.Fee, RankAttributes.Rank, SortOrder.Descending);

                return coll;
            })
        {
        }

        public override bool Validate() => true;

        protected override Status Initialize()
        {
            m_employeeClassId = ClassIds.Get(typeof(Employee));
            m_matterClassIds = ClassIds.GetDerivedClassIds(typeof(Matter), includeParentId: true);
            m_clientClassId = ClassIds.Get(typeof(ClientBO));
            m_infobureauClassId = ClassIds.Get(typeof(InfoBureau));

            // The query groups by owner, so each row loaded into this FeeCollection stands for one
            // owner, not one fee.
            var qb = Context.ContextFrom.Storage.CreateQueryBuilder();
            qb += "select object_class_id, object_id";
            qb += " from business.fee";
            qb += " where not deleted";
            qb += " group by object_class_id, object_id";
            qb += " order by object_class_id, object_id";

            var parents = new FeeCollection(Context.ContextFrom);
            parents.Load(qb);

            foreach (var parent in parents)
                m_Parents.Add(new Tuple<int, int>(parent.ObjectClassId, parent.ObjectId ?? 0));

            var totalFees = parents.QueryCount();
            // The progress logger is sized from parents.QueryCount() and is stepped once for each
            // imported fee in DoImport.
            m_Progress = Log.GetProgress(totalFees);

            return base.Initialize();
        }

        /// <summary>
        /// Overrides the base import loop so that fees are read owner by owner, each group sorted
        /// by rank, descending. A failed load or import returns at once, and the remaining owners
        /// are not processed.
        /// </summary>
        protected override Status DoImport()
        {
            Status result = Status.OK;

            foreach (var parent in m_Parents)
            {
                var fees = new FeeCollection(Context.ContextFrom);

                var criteria = new Criteria()
                    .Add(BusinessEntity.Fee, FeeAttributes.ObjectClassId, parent.Item1, Criterion.Operators.EqualTo)
                    .Add(BusinessEntity.Fee, FeeAttributes.ObjectId, parent.Item2, Criterion.Operators.EqualTo);
                fees.SortDescriptor.Add(BusinessEntity.Fee, RankAttributes.Rank, SortOrder.Descending);

                result = fees.Load(criteria);
                if (result != Status.OK)
                    return result;

                foreach (var fee in fees)
                {
                    result = Import(fee);
                    if (result != Status.OK)
                        return result;

                    m_Progress.PerformStep();
                }
            }

            return result;
        }

        protected override Status Import(Fee feeFrom)
        {
            // Only fees attached to an employee are imported. Every other fee returns OK without
            // being saved.
            if (feeFrom.ObjectClassId != ClassIds.Get(typeof(Employee)))
                return Status.OK;

            var feeTo = new Fee(0, Context.ContextTo);
            feeTo.CopyFrom(feeFrom, false, StandardAttributes.Id, FeeAttributes.ObjectId, FeeAttributes.EffectiveDate, FeeAttributes.EndLockDate, FeeAttributes.HourlyPersonalFees);

            // The owner id is translated through the mapping that matches the owner's class id.
            if (feeFrom.ObjectClassId == m_employeeClassId)
                feeTo.ObjectId = Context.Mappings.EmployeeMapping.Get(feeFrom.ObjectId ?? 0);
            else if (feeFrom.ObjectClassId == m_infobureauClassId)
                feeTo.ObjectId = Context.Mappings.InfoBurreauMapping.Get(feeFrom.ObjectId ?? 0);
            else if (feeFrom.ObjectClassId == m_clientClassId)
                feeTo.ObjectId = Context.Mappings.ClientMapping.Get(feeFrom.ObjectId ?? 0);
            else if (m_matterClassIds.Contains(feeFrom.ObjectClassId))
                feeTo.ObjectId = Context.Mappings.MatterMapping.Get(feeFrom.ObjectId ?? 0);

            // A fee whose owner has no mapping is skipped and reported as OK.
            if (feeTo.ObjectId == 0)
                return Status.OK;

            if (feeFrom.LevelId != null)
                feeTo.LevelId = Context.Mappings.ClassificationItemMapping.Get(feeFrom.LevelId.Value);

            // The override ids and matter types are translated before the save, so the saved fee
            // carries target ids.
            SetEmployeeOverrideIds(feeFrom, feeTo);
            SetMatterTypes(feeFrom, feeTo);

            var status = feeTo.Save();
            if (status != Status.OK)
            {
                Log.Error("Unable to import fee id {0}.", feeFrom.Id);

                return status;
            }

            // Maps the source fee id to the target fee id. FeeImpositionImporter.Initialize checks
            // whether this mapping has any entries.
            Context.Mappings.FeeMapping.Add(feeFrom.Id, feeTo.Id);

            return status;
        }

        /// <summary>
        /// Translates the matter types a fee is limited to. A null or empty source list leaves the
        /// target unchanged. Unmapped ids are dropped, and the HashSet merges duplicates. For
        /// example, source types [5, 7, 9], where 7 has no mapping and 5 and 9 both map to 42,
        /// become [42].
        /// </summary>
        private void SetMatterTypes(Fee feeFrom, Fee feeTo)
        {
            if (feeFrom.MatterTypeIds == null || feeFrom.MatterTypeIds.Any() == false)
                return;

            var matterTypeIds = new HashSet<int>();

            foreach (var oldMatterTypeId in feeFrom.MatterTypeIds)
            {
                var matterTypeId = Context.Mappings.ClassificationItemMapping.Get(oldMatterTypeId);
                if (matterTypeId != 0)
                    matterTypeIds.Add(matterTypeId);
            }

            // If none can be translated, the list stays empty: the fee applies to no type (null would
            // mean every type).
            feeTo.MatterTypeIds = matterTypeIds.ToArray();
        }

        /// <summary>
        /// Translates employee override ids the same way SetMatterTypes translates matter types,
        /// but through EmployeeMapping. A null or empty list is skipped, unmapped ids are dropped,
        /// and ids that map to the same employee are merged.
        /// </summary>
        private void SetEmployeeOverrideIds(Fee feeFrom, Fee feeTo)
        {
            if (feeFrom.EmployeeOverrideIds == null || feeFrom.EmployeeOverrideIds.Any() == false)
                return;

            var employeeOverrideIds = new HashSet<int>();

            foreach (var oldId in feeFrom.EmployeeOverrideIds)
            {
                var matterTypeId = Context.Mappings.EmployeeMapping.Get(oldId);
                if (matterTypeId != 0)
                    employeeOverrideIds.Add(matterTypeId);
            }

            feeTo.EmployeeOverrideIds = employeeOverrideIds.ToArray();
        }
    }
}
