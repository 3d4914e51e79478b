/*
 * Creates ReportTemplateFamily objects in two ways. One way loads a family from storage by its id.
 * The other way builds it directly from attributes that are already in memory.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.DocGenerator.DataObjects
{
    public class ReportTemplateFamilyCreator : Singleton<ReportTemplateFamilyCreator>, IBusinessObjectCreator<ReportTemplateFamily>
    {
        /// <summary>
        /// The ReportTemplateFamily read by id; null when it cannot be read.
        /// </summary>
        public ReportTemplateFamily Create(int id, Context context)
        {
            ReportTemplateFamily item = new ReportTemplateFamily(id, context);
            // Any status other than Status.Success gives null in place of the family, so the
            // caller must check for it.
            return item.Load() == Status.Success ? item : null;
        }

        /// <summary>
        /// Does not call Load, so the family holds only the attributes that were passed in.
        /// </summary>
        public ReportTemplateFamily Create(JCAttributeCollection attributes, Context context)
        {
            return new ReportTemplateFamily(attributes, context);
        }
    }
}
