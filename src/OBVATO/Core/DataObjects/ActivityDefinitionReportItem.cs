/*
 * Exposes one activity-definition row of a report as typed properties over the attribute
 * collection held by the base report item. The constructor only passes the attributes and context
 * to the base class. Each property then looks up its entry by a key from
 * ActivityDefinitionReportAttributes and converts it with CastTo. Nothing is cached, so every
 * access repeats both the lookup and the conversion.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ActivityDefinitionReportItem : BaseReportItem
    {
        public ActivityDefinitionReportItem(JCAttributeCollection attributes, Context context)
        : base(attributes, context)
        {
        }
        
        /// <summary>
        /// Code, Description, GLAccountNumber and TaxName convert to string, and every other
        /// property here converts to bool.
        /// </summary>
        public string Code => this.Attributes[ActivityDefinitionReportAttributes.Code].CastTo<string>();
        public string Description => this.Attributes[ActivityDefinitionReportAttributes.Description].CastTo<string>();
        public bool IsSystem => this.Attributes[ActivityDefinitionReportAttributes.IsSystem].CastTo<bool>();
        public bool IsActive => this.Attributes[ActivityDefinitionReportAttributes.IsActive].CastTo<bool>();
        public bool IsFacturable => this.Attributes[ActivityDefinitionReportAttributes.IsFacturable].CastTo<bool>();
        public bool Location => this.Attributes[ActivityDefinitionReportAttributes.Location].CastTo<bool>();
        public bool IsLegalFees => this.Attributes[ActivityDefinitionReportAttributes.IsLegalFees].CastTo<bool>();
        public bool IsExpense => this.Attributes[ActivityDefinitionReportAttributes.IsExpense].CastTo<bool>();
        public bool Syncable => this.Attributes[ActivityDefinitionReportAttributes.Syncable].CastTo<bool>();
        public string GLAccountNumber => this.Attributes[ActivityDefinitionReportAttributes.GLAccountNumber].CastTo<string>();
        public bool IsOutlay => this.Attributes[ActivityDefinitionReportAttributes.IsOutlay].CastTo<bool>();
        public string TaxName => this.Attributes[ActivityDefinitionReportAttributes.TaxName].CastTo<string>();

    }
}
