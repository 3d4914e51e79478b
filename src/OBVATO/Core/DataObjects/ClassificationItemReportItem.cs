/*
 * Presents one classification item row as typed, read-only properties. Each getter reads and
 * converts its attribute with CastTo on every access and caches nothing. Most keys come from
 * ClassificationReportAttributes; Id comes from StandardAttributes.
 */
#region


using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemReportItem : BaseReportItem
    {
        #region Constructors

        public ClassificationItemReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Id uses the shared StandardAttributes key instead of a classification-specific one.
        /// </summary>
        public int Id
        {
            get { return Attributes[StandardAttributes.Id].CastTo<int>(); }
        }

        public string Name
        {
            get { return Attributes[ClassificationReportAttributes.Name].CastTo<string>(); }
        }

        public int SystemId
        {
            get { return Attributes[ClassificationReportAttributes.SystemId].CastTo<int>(); }
        }

        /// <summary>
        /// BasedOnSystemId and GroupId are converted to int?, so their type lets callers get no
        /// value. SystemId is converted to a plain int.
        /// </summary>
        public int? BasedOnSystemId
        {
            get
            {
                return Attributes[ClassificationReportAttributes.BasedOnSystemId].CastTo<int?>();
            }
        }

        public int? GroupId
        {
            get { return Attributes[ClassificationReportAttributes.GroupId].CastTo<int?>(); }
        }

        public bool IsActive
        {
            get { return Attributes[ClassificationReportAttributes.IsActive].CastTo<bool>(); }
        }

        public string Color
        {
            get { return Attributes[ClassificationReportAttributes.Color].CastTo<string>(); }
        }

        #endregion Properties
    }
}
