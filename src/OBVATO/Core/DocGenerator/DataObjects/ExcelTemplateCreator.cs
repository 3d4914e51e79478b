/*
 * Builds ExcelTemplate objects in two ways. One way loads the object from storage by its id. The
 * other way wraps attribute values that are already in memory.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ExcelTemplateCreator : Singleton<ExcelTemplateCreator>, IBusinessObjectCreator<ExcelTemplate>
    {
        /// <summary>
        /// The ExcelTemplate read by id; null when it cannot be read.
        /// </summary>
        public ExcelTemplate Create(int id, Context context)
        {
            ExcelTemplate item = new ExcelTemplate(id, context);
            // Any Load result other than Status.Success gives null, so callers must check for null
            // before using the item.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// Does not call Load, so the template holds only the attributes it was given.
        /// </summary>
        public ExcelTemplate Create(JCAttributeCollection attributes, Context context)
        {
            return new ExcelTemplate(attributes, context);
        }
    }
}
