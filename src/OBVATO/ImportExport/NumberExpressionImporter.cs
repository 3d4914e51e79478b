/*
 * Supplies the base importer with a sorted source collection of number expressions and overrides
 * Import to copy one expression into the destination context. Each copy has its info bureau,
 * parent and classification item ids rewritten through mappings from earlier steps, and only after
 * a successful save is the source-to-destination id pair recorded, which later children need to
 * resolve their parent.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.ImportExport
{
    class NumberExpressionImporter : BaseImporter<NumberExpression, NumberExpression>
    {
        public NumberExpressionImporter(MigrationContext context)
            : base(context, "number expresssions", x =>
            {
                var collection = new NumberExpressionCollection(x);
                // Rank ascending with nulls first, then id, so a parent is normally imported
                // before children that refer to it through the mapping.
                collection.SortDescriptor.Add(BaseEntity.NumberExpression, NumberExpressionAttributes.Rank, SortOrder.Ascending, SortNullOptions.NullsFirst);
                collection.SortDescriptor.Add(BaseEntity.NumberExpression, StandardAttributes.ID, SortOrder.Ascending);
                return collection;
            }, null, false)
        {
        }

        /// <summary>
        /// No preconditions are checked, so validation always succeeds.
        /// </summary>
        public override bool Validate()
        {
            return true;
        }

        protected override Status Import(NumberExpression from)
        {
            NumberExpression to = new NumberExpression(Context.ContextTo);
            // The three listed attributes are the ones rewritten below from mappings rather than
            // taken from the source.
            to.CopyFrom(from, false, NumberExpressionAttributes.InfoBureauId, NumberExpressionAttributes.Rank, NumberExpressionAttributes.ParentId);
            to.InfoBureauId = Context.Mappings.InfoBurreauMapping.Get(from.InfoBureauId);
            // A zero parent id means a root expression; otherwise the parent must already be
            // mapped.
            if(from.ParentId != 0)
                to.ParentId = Context.Mappings.NumberExpressionMapping.Get(from.ParentId);

            // GetValueOrDefault makes a null and a zero item id behave alike: neither is looked
            // up, so the copied value stays.
            if (from.ClassificationItemId.GetValueOrDefault() != 0)
                to.ClassificationItemId = Context.Mappings.ClassificationItemMapping.Get(from.ClassificationItemId.Value);

            var status = to.Save();
            if (status != Status.ok)
            {
                Log.Error("NumberExpression id {0} cannot be imported!", from.Id);
                return status;
            }

            // A failed save returns before this point, so children of that expression find no
            // parent mapping.
            Context.Mappings.NumberExpressionMapping.Add(from.Id, to.Id);
            return status;
        }
    }
}
