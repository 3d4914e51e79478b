/*
 * Wraps one row of a published-file report as typed, read-only properties; each property looks up
 * its key in the attribute collection passed to the base constructor and converts the value with
 * CastTo on every read, so nothing is cached.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class PublishedFileReportItem : BaseReportItem
    {
        /// <summary>
        /// Adds no state of its own; attributes and context go straight to the base class.
        /// </summary>
        public PublishedFileReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {

        }

        public string Name => Attributes[PublishedFileReportAttributes.Name].CastTo<string>();
        public string Comments => Attributes[PublishedFileReportAttributes.Comments].CastTo<string>();
        /// <summary>
        /// The stored value is cast to the PublishedFileFormat type instead of being read as text.
        /// </summary>
        public PublishedFileFormat FileFormat => Attributes[PublishedFileReportAttributes.FileFormat].CastTo<PublishedFileFormat>();
        public int MatterId => Attributes[PublishedFileReportAttributes.MatterId].CastTo<int>();
        public string MatterNumber => Attributes[PublishedFileReportAttributes.MatterNumber].CastTo<string>();
        public string MatterDescription => Attributes[PublishedFileReportAttributes.MatterDescription].CastTo<string>();
        public string MatterClient => Attributes[PublishedFileReportAttributes.MatterClientName].CastTo<string>();
        public string MatterResponsible => Attributes[PublishedFileReportAttributes.MatterResponsibleName].CastTo<string>();
        public string MatterClientResponsible => Attributes[PublishedFileReportAttributes.MatterClientResponsibleName].CastTo<string>();
        /// <summary>
        /// Both dates are cast to nullable DateTime, so the type allows a row to carry no date.
        /// </summary>
        public DateTime? PublishedDate => Attributes[PublishedFileReportAttributes.PublishedDate].CastTo<DateTime?>();
        public DateTime? ExpirationDate => Attributes[PublishedFileReportAttributes.ExpirationDate].CastTo<DateTime?>();
        public string ModifiedBy => Attributes[PublishedFileReportAttributes.ModifiedBy].CastTo<string>();
    }
}
