/*
 * Builds the filter set for the external outlay report in a fixed order: occurred-on date range,
 * source, existing-matter yes/no, and actor. It then calls the base initialization. The
 * existing-matter filter does not rely on an indexed attribute. It embeds a SQL expression that
 * the report's data-access class builds, under that class's column alias. Source and actor items
 * are queried only when loadItems is true.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ExternalOutlayReportFilters : FilterCollection
    {
        #region Constructor

        //*************************************************************************************************
        public ExternalOutlayReportFilters(Context context) : base(context) { }

        #endregion

        #region Methods

        //*************************************************************************************************
        public override void Initialize(bool loadItems = true)
        {
            // One data-access instance is created here and used only to build the existing-matter
            // expression and its alias.
            DataAccess.DAExternalOutlayReport daReport = new DataAccess.DAExternalOutlayReport(Context.Storage);

            Add(new Filter.DateRangeFilter(CoreStrings.OccurredOnFilter, "occurredon_externalOutlay", IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.OccurredOn));

            // Source
            AddSourceFilter(loadItems);

            // Existing matter
            AddExistingMatterFilter(daReport, loadItems);

            // Actor
            AddActorFilter(loadItems);

            base.Initialize(loadItems);
        }

        //*************************************************************************************************
        private void AddSourceFilter(bool loadItems)
        {
            var filter = new Filter.StringArrayINFilter(CoreStrings.SourceFilter, "source_externalOutlay", IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.Source, false, null) { AsAlias = ExternalOutlayReportAttributes.Source };

            if (loadItems)
            {
                IndexedExternalOutlayCollection coll = new IndexedExternalOutlayCollection(Context);
                var distinctValues = coll.GetDistinct<string>(IndexedExternalOutlayAttributes.Source);

                foreach (string item in distinctValues)
                {
                    filter.Add(new FilterItem(item));
                }
            }

            Add(filter);
        }

        //*************************************************************************************************
        private void AddExistingMatterFilter(DAExternalOutlayReport daReport, bool loadItems)
        {
            QueryBuilder qb = this.Context.Storage.CreateQueryBuilder();
            daReport.BuildHasExistingMatterQuery(qb,null);
            // The generated command text is embedded in a larger query, so any trailing semicolons
            // are trimmed off to leave a bare expression.
            Litteral query = new Litteral(qb.CommandText.TrimEnd(';'));
            // The alias must be the same column name the report uses for HasExistingMatter, so the
            // filter lines up with the report's output column.
            string attributeAlias = daReport.Column(ExternalOutlayReportAttributes.HasExistingMatter);

            // Entity is null because the value comes from the literal expression, not from an
            // indexed entity attribute. Empty items are not allowed.
            BooleanArrayINFilter filter = new Filter.BooleanArrayINFilter(CoreStrings.LinkedToMatterFilter, "existing_matter", null, ExternalOutlayReportAttributes.HasExistingMatter, false)
            {
                AttributeLitteral = query,
                AttributeLitteralAlias = attributeAlias
            };

            if (loadItems)
            {
                // Item id 0 is labelled Yes and id 1 is labelled No.
                filter.Add(new FilterItem(0, CoreStrings.TxtYes));
                filter.Add(new FilterItem(1, CoreStrings.TxtNo));
            }

            Add(filter);
        }

        //*************************************************************************************************
        private void AddActorFilter(bool loadItems)
        {
            var filter = new Filter.IntArrayINFilter(CoreStrings.EmployeeClassTypeName, "actor_name", IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActorId, true);

            if (loadItems)
            {
                filter.Add(new EmptyFilterItem(-1, CoreStrings.EmptyFilterItemName));
                // The alias to the report's ActorId column is set only in this branch.
                filter.AsAlias = ExternalOutlayReportAttributes.ActorId;
                ExternalOutlayReport report = new ExternalOutlayReport(Context);
                // Uses the distinct actor ids that occur in outlays. If GetIds returns anything
                // other than a List<int>, the cast gives null and only the empty item is added.
                var distinctValues = report.GetIds(IndexedDataEntity.ExternalOutlay, IndexedExternalOutlayAttributes.ActorId, distinct: true) as List<int>;

                if (distinctValues != null && distinctValues.Count > 0)
                {
                    IndexedActorCollection coll = new IndexedActorCollection(Context);
                    coll.SortDescriptor.Add(IndexedDataEntity.Actor, IndexedActorAttributes.Name, SortOrder.Ascending);

                    // Loads only the actors in that id list, sorted by name ascending. Items are
                    // added only when Query returns 0.
                    if (coll.Query(new Enum[] { StandardAttributes.Id, IndexedActorAttributes.Name }, new Criterion(IndexedDataEntity.Actor, StandardAttributes.Id, distinctValues.ToArray(),Criterion.Operators.In)) == 0)
                    {
                        foreach (IndexedActor actor in coll)
                        {
                            filter.Add(new FilterItem(actor.Id, actor.Name));
                        }
                    }
                }
            }

            Add(filter);
        }

        #endregion
    }
}
