/*
 * Presents one folder row of a report as typed properties and lets rows be linked into a tree. The
 * attribute-backed getters read JaltetroFolderReportAttributes keys from the inherited Attributes
 * collection on each access. ChildFolders and ParentFolder are plain settable properties that the
 * constructor leaves null, so whatever builds the tree must assign them.
 */
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFolderReportItem : BaseReportItem
    {
        public JaltetroFolderReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context)
        {
        }

        public string Name { get { return Attributes[JaltetroFolderReportAttributes.Name].CastTo<string>(); } }
        public int? ParentId { get { return Attributes[JaltetroFolderReportAttributes.ParentId].CastTo<int?>(); } }
        public int? ObjectClassId { get { return Attributes[JaltetroFolderReportAttributes.ObjectClassId].CastTo<int?>(); } }
        public int? ObjectId { get { return Attributes[JaltetroFolderReportAttributes.ObjectId].CastTo<int?>(); } }
        public bool ContainsFile{ get { return Attributes[JaltetroFolderReportAttributes.ContainsFile].CastTo<bool>(); } }
        public bool ContainsFolder { get { return Attributes[JaltetroFolderReportAttributes.ContainsFolder].CastTo<bool>(); } }
        public bool HasMatch { get { return Attributes[JaltetroFolderReportAttributes.HasMatch].CastTo<bool>(); } }
        public string Identifier { get { return Attributes[JaltetroFolderReportAttributes.Identifier].CastTo<string>(); } }
        /// <summary>
        /// Nothing here keeps ChildFolders and ParentFolder consistent, and setting one does not
        /// update the other.
        /// </summary>
        public List<JaltetroFolderReportItem> ChildFolders { get; set; }
        public JaltetroFolderReportItem ParentFolder { get; set; }
    }
}
