using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Report of the entities under a parent entity (DAEntityReport), with their environment,
    /// owner and version; names come in the context's language.
    /// </summary>
    public class EntityReport : BaseReport<EntityReportItem>
    {
        public EntityReport(Context context) : base(context)
        {
        }

        /// <summary>
        /// Only the children of this entity are loaded.
        /// </summary>
        public int EntityParentId { get; set; }

        internal override DataAccessCollector GetDAInstance()
        {
            return new DAEntityReport(Context.Storage) { Language = Context.Culture.TwoLetterISOLanguageName, EntityParentId = EntityParentId };
        }

        protected override EntityReportItem CreateInstance(JCAttributeCollection attributes)
        {
            return new EntityReportItem(attributes, Context);
        }
    }
}
