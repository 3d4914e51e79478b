/*
 * Fills in the two parts of the base report. GetDAInstance gives a new collector on the context's
 * storage on every call, and CreateInstance wraps one row's attributes in an item that shares the
 * report's Context.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The list of the published files (DAPublishedFileReport rows as PublishedFileReportItem).
    /// </summary>
    public class PublishedFileReport : BaseReport<PublishedFileReportItem>
    {
        /// <summary>
        /// A context must be given here; unlike the collections, there is no default.
        /// </summary>
        public PublishedFileReport(Context context) : base(context) { }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAPublishedFileReport(Context.Storage);
        }

        protected override PublishedFileReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new PublishedFileReportItem(attributes, Context);
        }
    }
}
