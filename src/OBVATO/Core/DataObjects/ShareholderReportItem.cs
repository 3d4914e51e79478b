/*
 * Read-only report row describing one shareholder: actor id, name and an optional start and end
 * date. Each property reads from the attribute collection given to the base class, keyed by
 * ShareholderReportAttributes.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class ShareholderReportItem : BaseReportItem
    {
        public ShareholderReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        public int ActorId
        {
            get
            {
                return Attributes[ShareholderReportAttributes.ActorId].CastTo<int>();
            }
        }
        public string Name
        {
            get
            {
                return Attributes[ShareholderReportAttributes.Name].CastTo<string>();
            }
        }
        /// <summary>
        /// Start and end are nullable, so open-ended or unknown periods can reach the report as
        /// null.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return Attributes[ShareholderReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }
        public DateTime? EndDate
        {
            get
            {
                return Attributes[ShareholderReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }
    }
}
