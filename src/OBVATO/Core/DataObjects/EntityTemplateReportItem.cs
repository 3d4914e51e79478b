/*
 * Wraps one entity-template report row, whose values live in the attribute collection handed to
 * BaseReportItem. Each property looks up its own key in EntityTemplateReportAttributes and
 * converts the stored value with CastTo, so conversion happens on each read rather than once when
 * the row is built.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Read-only report row for an entity template. Every property reads its attribute on each
    /// access, and none can be set.
    /// </summary>
    public class EntityTemplateReportItem : BaseReportItem
    {

        #region Constructor
        /// <summary>
        /// The constructor does no work itself; the attributes and context are passed to
        /// BaseReportItem, and every getter later reads through its Attributes.
        /// </summary>
        public EntityTemplateReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        #endregion Constructor

        #region Properties

        public int EntityId
        {
            get
            {
                return Attributes[EntityTemplateReportAttributes.EntityId].CastTo<int>();
            }
        }

        public string EntityInternalName
        {
            get
            {
                // The internal name, key and display name are three separate string attributes,
                // each read on its own; nothing here ties them together.
                return Attributes[EntityTemplateReportAttributes.EntityInternalName].CastTo<string>();
            }
        }

        public string EntityKey
        {
            get
            {
                return Attributes[EntityTemplateReportAttributes.EntityKey].CastTo<string>();
            }
        }

        public string EntityName
        {
            get
            {
                return Attributes[EntityTemplateReportAttributes.EntityName].CastTo<string>();
            }
        }

        public string EntityTemplateName
        {
            get
            {
                return Attributes[EntityTemplateReportAttributes.EntityTemplateName].CastTo<string>();
            }
        }

        public bool IsActive
        {
            get
            {
                // Converted with CastTo<bool>, so an absent value yields whatever CastTo gives for
                // bool.
                return Attributes[EntityTemplateReportAttributes.IsActive].CastTo<bool>();
            }
        }

        /// <summary>
        /// This is read as a string, while EntityId is read as an int.
        /// </summary>
        public string PartnerEntityId
        {
            get
            {
                return Attributes[EntityTemplateReportAttributes.PartnerEntityId].CastTo<string>();
            }
        }

        #endregion Properties

    }
}
