/*
 * Builds InfoBureau objects in two ways: by reading one by id, or by wrapping an attribute set
 * that was already read. Both ways are also exposed through the non-generic
 * IBusinessObjectCreator, so callers that know only BusinessObject can use them.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class InfoBureauCreator : Singleton<InfoBureauCreator>, IBusinessObjectCreator<InfoBureau>, IBusinessObjectCreator
    {
        /// <summary>
        /// The office read by id; null when it cannot be read.
        /// </summary>
        public InfoBureau Create(int id, Context context)
        {
            InfoBureau infoBureau = new InfoBureau(id, context);
            // The object is created before the read and kept only if Load reports Status.Success;
            // any other status discards it, and the method returns null.
            return infoBureau.Load() == Status.Success ? infoBureau : null;
        }

        public InfoBureau Create(JCAttributeCollection attributes, Context context)
        {
            return new InfoBureau(attributes, context);
        }

        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
