/*
 * Exposes one row of an external document report as typed, read-only properties over the attribute
 * collection held by the base report item. Each getter looks up its own key in that collection on
 * every access and converts the value with CastTo, so nothing is cached. Ids are read as nullable
 * ints, so callers can tell a missing id from zero.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ExternalJaltetroDocReportItem : BaseReportItem
    {
        /// <summary>
        /// Hands both arguments to the base class and keeps no state of its own.
        /// </summary>
        public ExternalJaltetroDocReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {

        }

        #region Properties

        /// <summary>
        /// Each key comes from ExternalJaltetroDocReportAttributes, and the target type in CastTo
        /// must match what that attribute holds.
        /// </summary>
        public int? OfficeId { get { return Attributes[ExternalJaltetroDocReportAttributes.OfficeId].CastTo<int?>(); } }
        public int? FolderId { get { return Attributes[ExternalJaltetroDocReportAttributes.FolderId].CastTo<int?>(); } }
        public int? UserActorId { get { return Attributes[ExternalJaltetroDocReportAttributes.UserActorId].CastTo<int?>(); } }
        public int? MatterId { get { return Attributes[ExternalJaltetroDocReportAttributes.MatterId].CastTo<int?>(); } }
        public int? JaltetroDocId { get { return Attributes[ExternalJaltetroDocReportAttributes.JaltetroDocId].CastTo<int?>(); } }
        public string Filename { get { return Attributes[ExternalJaltetroDocReportAttributes.Filename].CastTo<string>(); } }
        public string ExternalId { get { return Attributes[ExternalJaltetroDocReportAttributes.ExternalId].CastTo<string>(); } }
        public string EntrySource { get { return Attributes[ExternalJaltetroDocReportAttributes.EntrySource].CastTo<string>(); } }
        public string MatterNumber { get { return Attributes[ExternalJaltetroDocReportAttributes.MatterNumber].CastTo<string>(); } }
        public string FolderName { get { return Attributes[ExternalJaltetroDocReportAttributes.FolderName].CastTo<string>(); } }
        public string OfficeName { get { return Attributes[ExternalJaltetroDocReportAttributes.OfficeName].CastTo<string>(); } }
        public string UserActorName { get { return Attributes[ExternalJaltetroDocReportAttributes.UserActorName].CastTo<string>(); } }

        #endregion Properties
    }
}
