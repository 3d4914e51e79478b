/*
 * Gives typed access to a matter id and a last activity date, read through CastTo from the
 * inherited Attributes on each access.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class MatterWithoutActivityReportItem : BaseReportItem
    {
        public MatterWithoutActivityReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public int MatterId { get { return Attributes[MatterWithoutActivityReportAttributes.MatterId].CastTo<int>(); } }
        public DateTime? LastActivityDate { get { return Attributes[MatterWithoutActivityReportAttributes.LastActivityDate].CastTo<DateTime?>(); } }
        /// <summary>
        /// MatterRef is a plain settable property that the constructor never sets, so it stays null
        /// until other code assigns it.
        /// </summary>
        public Matter MatterRef { get; set; }
    }
}
