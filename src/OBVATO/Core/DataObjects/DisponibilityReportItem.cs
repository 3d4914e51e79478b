/*
 * Presents one availability entry of a report as typed reads over the base attribute collection:
 * its privacy flag, time span, completion state and assigned actor. Each property fetches its
 * value by a DisponibilityReportAttributes key and converts it with CastTo every time it is read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class DisponibilityReportItem : BaseReportItem
    {
        public DisponibilityReportItem(JCAttributeCollection attributes, Context context)
        : base(attributes, context)
        {
        }

        public bool Private => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.Private].CastTo<bool>();
        public string Description => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.Description].CastTo<string>();

        /// <summary>
        /// Start converts to a non-nullable DateTime, while End converts to DateTime?, so only the
        /// end of an entry is typed to allow no value.
        /// </summary>
        public DateTime Start => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.Start].CastTo<DateTime>();
        public DateTime? End => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.End].CastTo<DateTime?>();
        public bool AllDay => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.AllDay].CastTo<bool>();
        public bool Complete => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.Complete].CastTo<bool>();

        public int AssigneeActorId => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.AssigneeActorId].CastTo<int>();
        public string AssigneeActorName => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.AssigneeActorName].CastTo<string>();
        public string EmployeeColor => this.Attributes[Core.DataObjects.DisponibilityReportAttributes.EmployeeColor].CastTo<string>();
    }
}
