/*
 * Wraps one conflict-report record and exposes its fields as typed read-only properties. Each
 * property looks up its key in the attribute collection held by the base class and converts the
 * value with CastTo on every read, so nothing is cached here. Reads always reflect the
 * collection's current contents.
 */
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ConflictReportItem : BaseReportItem
    {
        /// <summary>
        /// Adds no state of its own; the attribute collection and context go straight to the base
        /// class.
        /// </summary>
        public ConflictReportItem(DataAccess.JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public string Result => Attributes[ConflictReportAttributes.Result].CastTo<string>();
        public string Source => Attributes[ConflictReportAttributes.Source].CastTo<string>();
        public string Associate => Attributes[ConflictReportAttributes.Associate].CastTo<string>();
        public string Number => Attributes[ConflictReportAttributes.Number].CastTo<string>();
        public string Description => Attributes[ConflictReportAttributes.Description].CastTo<string>();
        public string Relation => Attributes[ConflictReportAttributes.Relation].CastTo<string>();
        /// <summary>
        /// The nullable type arguments let these dates carry null, unlike Deleted below, which is
        /// read as a plain bool.
        /// </summary>
        public System.DateTime? OpenedOn => Attributes[ConflictReportAttributes.OpenedOn].CastTo<System.DateTime?>();
        public System.DateTime? ClosedOn => Attributes[ConflictReportAttributes.ClosedOn].CastTo<System.DateTime?>();
        public bool Deleted => Attributes[ConflictReportAttributes.Deleted].CastTo<bool>();
        public string Entity => Attributes[ConflictReportAttributes.Entity].CastTo<string>();
        public string[] OtherNames => Attributes[ConflictReportAttributes.OtherNames].CastTo<string[]>();
        public string Address => Attributes[ConflictReportAttributes.Address].CastTo<string>();
        public string Client => Attributes[ConflictReportAttributes.Client].CastTo<string>();
        /// <summary>
        /// These ids are read as nullable ints, separate from the string fields of the same names
        /// above.
        /// </summary>
        public int? AssociateId => Attributes[ConflictReportAttributes.AssociateId].CastTo<int?>();
        public int? RelationId => Attributes[ConflictReportAttributes.RelationId].CastTo<int?>();
        public int? ExternalId => Attributes[ConflictReportAttributes.ExternalId].CastTo<int?>();
        public int? SourceId => Attributes[ConflictReportAttributes.SourceId].CastTo<int?>();
        public string MatterType => Attributes[ConflictReportAttributes.MatterType].CastTo<string>();
    }
}
