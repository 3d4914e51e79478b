/*
 * Re-resolves the folder of each jaltetro document that is linked to a VDR, as a migration step.
 * It counts the documents whose VDRId and FolderId are both set and non-zero, then reads them page
 * by page through EnumerableHelper.Paginate. Each document's folder is replaced with the one
 * BTJaltetroFolder.GetOrCreateFolder returns for the same path, the JaltetroDoc class id and the
 * document's VDR id. The document is then saved.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A schema derived from <see cref="Schema" />
    /// </summary>
    public sealed class JaltetroSchema_1_18 : Schema
    {
        /// <summary>
        /// Standard constructor
        /// </summary>
        public JaltetroSchema_1_18() : base("jaltetro") { AddParent("JaltetroSchema_1_17"); }

        /// <summary>
        /// Get the corresponding data access object
        /// </summary>
        /// <param name="storage">The DB Server</param>
        /// <returns>A <see cref="DASchema" /></returns>
        internal override DASchema GetDataAccessInstance(DbStorage storage) { return new DAJaltetroSchema_1_18(storage); }

        protected override Status Migrate(DbStorage storage, OBVATO.Core.Types.IJCProgress progress)
        {
            var status = Status.Success;
            var context = new Context();
            context.Storage = storage;
            context.CurrentUserCode = "jcupdate";
            context.Mode = ContextMode.Migration;
            var jaltetroDocs = new JaltetroDocCollection(context);

            // Null and zero are both excluded for each id, so documents without a VDR or without a
            // folder are never loaded.
            var vdrCriteria = new OBVATO.Core.Filter.Criteria();
            vdrCriteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            vdrCriteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.VDRId, 0, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            vdrCriteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.FolderId, null, Criterion.Operators.IsNotNull), Criteria.LogicalOperartors.And);
            vdrCriteria.Add(new OBVATO.Core.Filter.Criterion(JaltetroEntity.JaltetroDoc, JaltetroDocAttributes.FolderId, 0, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);

            // The count is taken once, before paging starts. The loader builds a fresh collection
            // for each offset and limit it is given, and 1000 is passed as the last argument.
            foreach (var doc in EnumerableHelper.Paginate<JaltetroDoc>(jaltetroDocs.QueryCount(vdrCriteria), (offset, limit) =>
            {
                jaltetroDocs = new JaltetroDocCollection(context);
                // Sorting by Id keeps the offset pages in a fixed order between separate loads.
                jaltetroDocs.SortDescriptor.Add(JaltetroEntity.JaltetroDoc, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
                jaltetroDocs.Load(vdrCriteria, offset, limit);
                return jaltetroDocs;
            }, 1000))
            {
                // This repeats the query filter in memory, and it keeps PathValue from being read
                // on a null folder.
                if (doc.Folder != null && doc.VDRId != null && doc.VDRId.Value != 0)
                { 
                    // The folder path is kept, and only the folder object is swapped for the one
                    // found or created under the document's VDR id.
                    doc.Folder = BTJaltetroFolder.GetOrCreateFolder(context, doc.Folder.PathValue, ClassIds.Get(typeof(JaltetroDoc)), doc.VDRId.Value, false);
                }
                
                // Every loaded document is saved, whether or not its folder was replaced.
                doc.Save();
            }

            return status;
        }

        private Logger Log 
        {
            get 
            {
                // Created on first read and then cached in m_logger.
                if (m_logger == null) m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Core.DataObjects.JaltetroSchema_1_18");
                return m_logger;
            }
        }
        private OBVATO.Utilities.Logging.Logger m_logger;
    }
}
