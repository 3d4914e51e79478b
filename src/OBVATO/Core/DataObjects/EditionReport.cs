/*
 * Reads the edition report through DAEditionReport and wraps each returned attribute row in an
 * EditionReportItem bound to the same context.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the editions (DAEditionReport), in the context's language.
    /// </summary>
    public class EditionReport : BaseReport<EditionReportItem>
    {
        public EditionReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // Only the two-letter language is passed, so a culture such as fr-BE queries with fr.
            return new DAEditionReport(Context.Storage) { Language = Context.Culture.TwoLetterISOLanguageName };
        }

        protected override EditionReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new EditionReportItem(attributes, Context);
        }
    }
}
