/*
 * Wraps one edition report row as read-only properties, each read from the attribute collection
 * handed to the constructor under an EditionReportAttributes key and converted with CastTo.
 */
namespace OBVATO.Core.DataObjects
{
    using OBVATO.Core.DataAccess;
    using OBVATO.Utilities.Extensions;
    public class EditionReportItem : BaseReportItem
    {
        /// <summary>
        /// Adds no setup of its own; the attributes and context go straight to the base class.
        /// </summary>
        public EditionReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public string Name
        {
            get
            {
                return this.Attributes[EditionReportAttributes.Name].CastTo<string>();
            }
        }
        public bool IsActive
        {
            get
            {
                return this.Attributes[EditionReportAttributes.IsActive].CastTo<bool>();
            }
        }
        /// <summary>
        /// Read as int?, unlike the non-nullable IsActive.
        /// </summary>
        public int? LicenceExternalId
        {
            get
            {
                return this.Attributes[EditionReportAttributes.LicenceExternalId].CastTo<int?>();
            }
        }
    }
}
