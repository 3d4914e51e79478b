/*
 * Wraps one document version row: each property reads its JaltetroDocVersionReportAttributes key
 * from Attributes on every access, and Name combines the file name with the creation time.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroDocVersionReportItem : BaseReportItem
    {
        public JaltetroDocVersionReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public DateTime? FileTimestamp => Attributes[JaltetroDocVersionReportAttributes.FileTimestamp].CastTo<DateTime?>();

        public DateTime? CreatedOn => Attributes[JaltetroDocVersionReportAttributes.CreatedOn].CastTo<DateTime?>();

        public string FileName => Attributes[JaltetroDocVersionReportAttributes.FileName].CastTo<string>();

        public string UserLoginActorName => Attributes[JaltetroDocVersionReportAttributes.UserLoginActorName].CastTo<string>();

        public string Comments => Attributes[JaltetroDocVersionReportAttributes.Comments].CastTo<string>();

        public string Name {
            get {
                // Without a creation time the bare file name is returned. With one, _v plus year,
                // month, day, 24-hour hour, minute and second joined by underscores is appended
                // after any extension, so report.pdf becomes report.pdf_v followed by that stamp.
                if (this.CreatedOn.HasValue)
                {
                    return string.Format("{0}_v{1}", FileName, CreatedOn.Value.ToString("yyyy_MM_dd_HH_mm_ss"));
                }
                else
                {
                    return FileName;
                }
            }
        }
    }
}
