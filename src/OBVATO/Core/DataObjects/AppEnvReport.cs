/*
 * Lists AppEnvReportItem rows read through DAAppEnvReport. The language of the rows comes from the
 * context's culture, and each row's attributes are wrapped in an item that shares the report's
 * context.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the editions (DAAppEnvReport), in the context's language.
    /// </summary>
    public class AppEnvReport : BaseReport<AppEnvReportItem>
    {
        public AppEnvReport(Context context) : base(context)
        {
        }

        internal override DataAccessCollector GetDAInstance()
        {
            // Only the two-letter language code is passed on. For example, a culture of fr-CH sets
            // Language to "fr", so regional variants of one language read the same rows.
            return new DAAppEnvReport(Context.Storage) { Language = Context.Culture.TwoLetterISOLanguageName };
        }

        protected override AppEnvReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new AppEnvReportItem(attributes, Context);
        }
    }
}
