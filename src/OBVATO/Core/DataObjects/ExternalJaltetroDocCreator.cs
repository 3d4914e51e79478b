/*
 * Builds ExternalJaltetroDoc objects in two ways: from an id, loading at once, or from attributes
 * already in hand, without any storage access.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalJaltetroDocCreator : Singleton<ExternalJaltetroDocCreator>, IBusinessObjectCreator<ExternalJaltetroDoc>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ExternalJaltetroDoc Create(int id, Context context)
        {
            ExternalJaltetroDoc item = new ExternalJaltetroDoc(id, context);
            // Any status other than Success gives null, so callers must check the result before
            // use.
            return item.Load() == Status.Success ? item : null;
        }

        public ExternalJaltetroDoc Create(JCAttributeCollection attributes, Context context)
        {
            // No Load call, so the object holds just the attributes passed in.
            return new ExternalJaltetroDoc(attributes, context);
        }
    }
}
