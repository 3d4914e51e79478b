/*
 * Builds TemplateLibrary objects for TemplateLibraryCollection, either by loading a record by id
 * or by wrapping attribute values already read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Licensing.DataObjects
{
    public class TemplateLibraryCreator : Singleton<TemplateLibraryCreator>, IBusinessObjectCreator<TemplateLibrary>
    {
        /// <summary>
        /// Null when the record can't be loaded.
        /// </summary>
        public TemplateLibrary Create(int id, Context context = null)
        {
            var bo = new TemplateLibrary(id, context);
            // Any status other than Success gives null, so a missing or unreadable record shows
            // only as a null result.
            if (bo.Load() != Status.Success)
                return null;
            return bo;
        }

        public TemplateLibrary Create(JCAttributeCollection attributes, Context context = null)
        {
            return new TemplateLibrary(attributes, context);
        }
    }
}
