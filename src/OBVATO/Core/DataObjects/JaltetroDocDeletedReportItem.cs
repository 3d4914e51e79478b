/*
 * Presents one row of the JaltetroDocDeleted report as typed read-only properties. Each getter
 * reads its key from JaltetroDocDeletedReportAttributes out of the inherited Attributes collection
 * and converts it with CastTo on every access, and the constructor only forwards its arguments to
 * BaseReportItem.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocDeletedReportItem : BaseReportItem
    {
        public JaltetroDocDeletedReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public int MatterId { get { return Attributes[JaltetroDocDeletedReportAttributes.MatterId].CastTo<int>(); } }
        public int MatterClassId { get { return Attributes[JaltetroDocDeletedReportAttributes.MatterClassId].CastTo<int>(); } }
        public string MatterNumber { get { return Attributes[JaltetroDocDeletedReportAttributes.MatterNumber].CastTo<string>(); } }
        public string InfoBureauName { get { return Attributes[JaltetroDocDeletedReportAttributes.InfoBureauName].CastTo<string>(); } }
        public string FileName { get { return Attributes[JaltetroDocDeletedReportAttributes.FileName].CastTo<string>(); } }
        /// <summary>
        /// DeletedDate, FolderId and ActivityId use nullable types, so their type allows a row
        /// without that value.
        /// </summary>
        public DateTime? DeletedDate { get { return Attributes[JaltetroDocDeletedReportAttributes.DeletedDate].CastTo<DateTime?>(); } }
        /// <summary>
        /// FileSize converts to long rather than int, so sizes beyond the int range still fit.
        /// </summary>
        public long FileSize { get { return Attributes[JaltetroDocDeletedReportAttributes.FileSize].CastTo<long>(); } }
        public int? FolderId { get { return Attributes[JaltetroDocDeletedReportAttributes.FolderId].CastTo<int?>(); } }
        public string FolderName { get { return Attributes[JaltetroDocDeletedReportAttributes.FolderName].CastTo<string>(); } }
        public string DeletedBy { get { return Attributes[JaltetroDocDeletedReportAttributes.DeletedBy].CastTo<string>(); } }
        public int? ActivityId { get { return Attributes[JaltetroDocDeletedReportAttributes.ActivityId].CastTo<int?>(); } }
    }
}
