/*
 * Read-only report row describing one administrator: actor id, name, position and an optional
 * start and end date. Each property reads its value from the attribute collection handed to the
 * base class, keyed by AdministratorReportAttributes. Nothing is computed or stored here, so the
 * values are whatever the attribute collection already holds.
 */
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class AdministratorReportItem : BaseReportItem
    {
        public AdministratorReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }
        public int ActorId
        {
            get
            {
                return Attributes[AdministratorReportAttributes.ActorId].CastTo<int>();
            }
        }
        public string Name
        {
            get
            {
                return Attributes[AdministratorReportAttributes.Name].CastTo<string>();
            }
        }
        /// <summary>
        /// Nullable, so a missing start or end date can reach the report as null.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return Attributes[AdministratorReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }
        public DateTime? EndDate
        {
            get
            {
                return Attributes[AdministratorReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }
        public string Position
        {
            get
            {
                return Attributes[AdministratorReportAttributes.Position].CastTo<string>();
            }
        }
    }
}
