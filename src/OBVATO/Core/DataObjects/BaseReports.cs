/*
 * Wraps one row of three kinds of report results in typed, read-only properties. Each class hands
 * its attribute collection and context straight to BaseReportItem. Each property getter reads one
 * entry from the inherited Attributes collection by a key from the matching attribute-key class,
 * then converts it with CastTo to the property's type. The values are read on every access and
 * nothing is cached, so a property always reflects the current contents of the collection. No
 * setters exist, so these classes never change the row.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.SQL;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One report row of a template name and whether it has a guide, read from
    /// TemplateGuideReportAttributes keys.
    /// </summary>
    public class TemplateGuideReportItem : BaseReportItem
    {
        /// <summary>
        /// The attribute collection and context go unchanged to BaseReportItem. Every getter below
        /// depends on the attributes it stores.
        /// </summary>
        public TemplateGuideReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public string Name
        {
            get
            {
                return Attributes[TemplateGuideReportAttributes.Name].CastTo<string>();
            }
        }

        public bool HasGuide
        {
            get
            {
                return Attributes[TemplateGuideReportAttributes.HasGuide].CastTo<bool>();
            }
        }
    }

    /// <summary>
    /// One identification-number row: the owning object and its class, the descriptor, the
    /// jurisdiction, the number itself and its validity period, all read from
    /// IdNumberReportAttributes keys.
    /// </summary>
    public class IdNumberReportItem : BaseReportItem
    {
        public IdNumberReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int ObjectId
        {
            get
            {
                return Attributes[IdNumberReportAttributes.ObjectId].CastTo<int>();
            }
        }

        public int ObjectClassId
        {
            get
            {
                return Attributes[IdNumberReportAttributes.ObjectClassId].CastTo<int>();
            }
        }

        public int DescriptorId
        {
            get
            {
                return Attributes[IdNumberReportAttributes.DescriptorId].CastTo<int>();
            }
        }

        public string DescriptorName
        {
            get
            {
                return Attributes[IdNumberReportAttributes.DescriptorName].CastTo<string>();
            }
        }

        /// <summary>
        /// Reads the DescriptorConfidential key, not a key named after this property, and converts
        /// it to int. Search for that key when tracing where the value comes from.
        /// </summary>
        public int DescriptorConfidentialFeatureId
        {
            get
            {
                return Attributes[IdNumberReportAttributes.DescriptorConfidential].CastTo<int>();
            }
        }

        public int JurisdictionId
        {
            get
            {
                return Attributes[IdNumberReportAttributes.JurisdictionId].CastTo<int>();
            }
        }

        public string JurisdictionName
        {
            get
            {
                return Attributes[IdNumberReportAttributes.JurisdictionName].CastTo<string>();
            }
        }

        /// <summary>
        /// The identification number is kept as a string, so no numeric conversion happens here.
        /// </summary>
        public string Value
        {
            get
            {
                return Attributes[IdNumberReportAttributes.Value].CastTo<string>();
            }
        }

        /// <summary>
        /// Converted to a nullable DateTime, so a row can carry no start date. The same holds for
        /// EndDate below.
        /// </summary>
        public DateTime? StartDate
        {
            get
            {
                return Attributes[IdNumberReportAttributes.StartDate].CastTo<DateTime?>();
            }
        }

        public DateTime? EndDate
        {
            get
            {
                return Attributes[IdNumberReportAttributes.EndDate].CastTo<DateTime?>();
            }
        }
    }

    /// <summary>
    /// One expense-account row joining an activity with a sub-ledger transaction, read from
    /// ExpenseAccountReportAttributes keys.
    /// </summary>
    public class ExpenseAccountReportItem : BaseReportItem
    {
        public ExpenseAccountReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context) { }

        public int ActivityId
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.ActivityId].CastTo<int>();
            }
        }

        public string ActivityDescription
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.ActivityDescription].CastTo<string>();
            }
        }

        public string TransactionDescription
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.TransactionDescription].CastTo<string>();
            }
        }

        public int TransactionId
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.TransactionId].CastTo<int>();
            }
        }

        public int TransactionActorId
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.TransactionActorId].CastTo<int>();
            }
        }

        /// <summary>
        /// TransactionDate, StartTime and EndTime all convert to nullable DateTime. Callers must
        /// handle missing times rather than assume a value.
        /// </summary>
        public DateTime? TransactionDate
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.TransactionDate].CastTo<DateTime?>();
            }
        }

        public DateTime? StartTime
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.StartTime].CastTo<DateTime?>();
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.EndTime].CastTo<DateTime?>();
            }
        }

        /// <summary>
        /// Converted to decimal rather than a floating-point type, so amounts keep exact decimal
        /// digits.
        /// </summary>
        public decimal Debours
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.Debours].CastTo<decimal>();
            }
        }

        public string Reference
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.Reference].CastTo<string>();
            }
        }

        public string Description
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.Description].CastTo<string>();
            }
        }

        /// <summary>
        /// CastTo converts the stored attribute to the SubLedgerTransactionType enum. The result
        /// depends on how that conversion maps the stored value.
        /// </summary>
        public SubLedgerTransactionType Type
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.Type].CastTo<SubLedgerTransactionType>();
            }
        }

        public string Code
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.Code].CastTo<string>();
            }
        }

        /// <summary>
        /// Converted to bool. Unlike the date properties, this type has no null, so any
        /// missing-value handling rests with CastTo.
        /// </summary>
        public bool IsPaid
        {
            get
            {
                return Attributes[ExpenseAccountReportAttributes.IsPaid].CastTo<bool>();
            }
        }
    }
}
