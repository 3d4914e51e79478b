/*
 * Reads entity template report rows through DAEntityTemplateReport and wraps each attribute row in
 * an EntityTemplateReportItem of the same context.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the editions (DAEntityTemplateReport), in the context's language.
    /// </summary>
    public class EntityTemplateReport : BaseReport<EntityTemplateReportItem>
    {
        public EntityTemplateReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // The reader is built from the storage alone, with no further settings.
            return new DAEntityTemplateReport(Context.Storage);
        }

        protected override EntityTemplateReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new EntityTemplateReportItem(attributes, Context);
        }
    }
}
