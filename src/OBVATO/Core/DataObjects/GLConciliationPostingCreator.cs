/*
 * Builds reconciliation postings, either by reading one by id or from attributes already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLConciliationPostingCreator : Singleton<GLConciliationPostingCreator>, IBusinessObjectCreator<GLConciliationPosting>
    {
        /// <summary>
        /// The reconciliation posting read by id; null when it cannot be read.
        /// </summary>
        public GLConciliationPosting Create(int id, Context context)
        {
            GLConciliationPosting item = new GLConciliationPosting(id, context);
            // Any status other than Success gives null instead of an unloaded posting.
            return item.Load() == Status.Success ? item : null;
        }

        public GLConciliationPosting Create(JCAttributeCollection attributes, Context context)
        {
            return new GLConciliationPosting(attributes, context);
        }
    }
}
