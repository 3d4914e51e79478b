/*
 * Exposes one row of an assignee report as typed, read-only values. Each property looks up its own
 * AssigneeActorReportAttributes key in the Attributes collection given to the base constructor and
 * converts it with CastTo. Nothing is cached, so every read repeats the lookup and the conversion.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class AssigneeActorReportItem : BaseReportItem
    {
        // ------------------------------------------------------------------------
        #region Constructors
        // ------------------------------------------------------------------------

        public AssigneeActorReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context) { }

        // ------------------------------------------------------------------------
        #endregion
        #region Properties
        // ------------------------------------------------------------------------

        public string FullName
        {
            get
            {
                return Attributes[AssigneeActorReportAttributes.FullName].CastTo<string>();
            }
        }

        public int NumberOfOccurences
        {
            get
            {
                return Attributes[AssigneeActorReportAttributes.NumberOfOccurences].CastTo<int>();
            }
        }

        /// <summary>
        /// Unlike the other two values, the employee id is requested as int?, so callers must check
        /// HasValue before using the number.
        /// </summary>
        public int? EmployeeId
        {
            get
            {
                return Attributes[AssigneeActorReportAttributes.EmployeeId].CastTo<int?>();
            }
        }

        // ------------------------------------------------------------------------
        #endregion
    }
}
