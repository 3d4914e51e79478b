/*
 * Wraps one row of a matter search report as typed read-only properties. Each getter looks up its
 * key from MatterSearchReportAttributes in the Attributes collection inherited from
 * BaseReportItem, and converts the value with CastTo on every read. The constructor passes the
 * attribute collection and context straight to the base class, and this class keeps no fields of
 * its own.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class MatterSearchReportItem : BaseReportItem
    {
        public MatterSearchReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public string Result { get { return Attributes[MatterSearchReportAttributes.Result].CastTo<string>(); } }
        public string Where { get { return Attributes[MatterSearchReportAttributes.Where].CastTo<string>(); } }
        public string Description { get { return Attributes[MatterSearchReportAttributes.Description].CastTo<string>(); } }
        public string Number { get { return Attributes[MatterSearchReportAttributes.Number].CastTo<string>(); } }
        public string Client { get { return Attributes[MatterSearchReportAttributes.Client].CastTo<string>(); } }
        public string ERD { get { return Attributes[MatterSearchReportAttributes.ERD].CastTo<string>(); } }
        public string ERC { get { return Attributes[MatterSearchReportAttributes.ERC].CastTo<string>(); } }
        /// <summary>
        /// The two dates are read as DateTime?, so their type allows a missing value, unlike
        /// MatterType, which is read as a plain int.
        /// </summary>
        public DateTime? OpenedOn { get { return Attributes[MatterSearchReportAttributes.OpenedOn].CastTo<DateTime?>(); } }
        public DateTime? ClosedOn { get { return Attributes[MatterSearchReportAttributes.ClosedOn].CastTo<DateTime?>(); } }
        public string Office { get { return Attributes[MatterSearchReportAttributes.Office].CastTo<string>(); } }
        public string CourtNumber { get { return Attributes[MatterSearchReportAttributes.CourtNumber].CastTo<string>(); } }
        public int MatterType { get { return Attributes[MatterSearchReportAttributes.MatterType].CastTo<int>(); } }
    }
}
