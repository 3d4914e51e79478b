/*
 * Filters by the logins an object has been published to, using publishing.published_login joined
 * with publishing.file_permission. Both condition texts come from CreateTestLiteralCriterion: it
 * is wrapped in EXISTS for the selected ids and in NOT EXISTS for CustomPublishedTos when the
 * empty item is chosen. Items are always flagged as matching and result sets are ignored.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Filter
{
    public class PublishedToFilter : MultiFilter
    {
        #region constructor
        public PublishedToFilter(string name, string key = null)
            : base(name, key)
        {
            IsEditable = true;

            EditableItemClassId = ClassIds.Get(typeof(Actor));

            // The attribute is a subquery over published object ids, built once here through
            // CreateAttributeLitteral.
            AttributeLitteral = new Litteral(CreateAttributeLitteral());
        }
        #endregion

        #region prop

        /// <summary>
        /// Les Ids actuels de l'objet publié
        /// </summary>
        public int[] CustomPublishedTos { get; set; }
        #endregion

        #region Methods

        public override bool Add(FilterItem item)
        {
            // Set at once because SetHasMatches below never updates items.
            item.HasMatches = true;
            return base.Add(item);
        }

        public override ICriteria ToCriteria()
        {
            if (!HasInput)
                return null;

            Criteria result = new Criteria();

            // Empty item
            if (AllowEmptyItem)
            {
                // The empty item is the one with Id -1; with none present, the empty test is
                // skipped.
                FilterItem emptyItem = Items.FirstOrDefault(x => x.Id == -1);
                if (emptyItem != null && emptyItem.IsSelected)
                {
                    result.Add(CreateEmptyCriteria(emptyItem), Criteria.LogicalOperartors.Or);
                }
            }

            // Others
            int[] ids = Items.Where(item => item.IsSelected == true).Select(item => item.Id).ToArray();

            if (ids.Length > 0)
            {
                // Example: ids 2 and 6 give EXISTS (select 1 ... object_id in (2,6)).
                var condition = new Litteral("EXISTS (" + CreateTestLiteralCriterion(ids) + ") ");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }

            return result;
        }

        public override bool HasMatches
        {
            get { return true; }
        }

        public override void SetHasMatches(List<JCAttributeCollection> results)
        {
        }
        #endregion

        #region Protected Methods
        protected override ICriteria CreateEmptyCriteria(FilterItem firstItem)
        {
            Criteria result = new Criteria();
            // Null or empty CustomPublishedTos leaves the returned Criteria with no condition.
            if (CustomPublishedTos != null && CustomPublishedTos.Length > 0)
            {
                var condition = new Litteral("NOT EXISTS (" + CreateTestLiteralCriterion(CustomPublishedTos) + ") ");
                result.Add(new Criterion(null, null, condition, Criterion.Operators.Literal), Criteria.LogicalOperartors.Or);
            }

            return result;
        }
        #endregion
        #region Litteral create

        /// <summary>
        /// Fonction permetant de créer une condition litterale contenant l,avant et l'aprés au sujet des tests qu'un element est present 
        /// dans un array
        /// </summary>
        /// <param name="ids">les Ids à chercher</param>
        /// <returns>Condition litterale pour chercher la présence des permissions</returns>
        private string CreateTestLiteralCriterion(int[] ids)
        {
            // Because the where clause tests file_permission.deleted, logins with no permission
            // row drop out: for them the column is null, and not null is not true.
            return "select 1 " +
            " from publishing.published_login" +
            " left join publishing.file_permission ON publishing.file_permission.login_id = publishing.published_login.id" +
            " where not publishing.file_permission.deleted" +
            $" and publishing.published_login.object_id in ({ string.Join(",", ids) })";
        }

        private string CreateAttributeLitteral()
        {
            // Here the deleted check sits in the join condition, so every published_login row
            // gives its object_id, whether or not a live permission exists.
            return "(SELECT " +
            "publishing.published_login.object_id " +
            " FROM publishing.published_login " +
            " left join publishing.file_permission ON publishing.file_permission.login_id = publishing.published_login.id and not deleted)";
        }
        #endregion
    }
}
