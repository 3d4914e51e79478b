/*
 * Exposes one row of a TEC report as typed, read-only properties over the attribute collection
 * kept by BaseReportItem. Every getter takes one key from TECReportAttributes, indexes Attributes
 * with it, and hands the stored value to the CastTo extension for conversion to the property's
 * type. Nothing is cached or stored in this class, so each read reflects the collection at that
 * moment. Compared with ActivityReportItem, it adds time and money values as nullable decimals and
 * count values as long. It omits the planning, end-time and completion fields.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class TECReportItem : BaseReportItem
    {
        /// <summary>
        /// Forwards both arguments to the base constructor and adds no state; the row's values are
        /// reached only through the properties below.
        /// </summary>
        public TECReportItem(JCAttributeCollection attributes,Context context):base(attributes, context)
        {
        }

        public string Description
        {
            get
            {
                return Attributes[TECReportAttributes.Description].CastTo<string>();
            }
        }

        /// <summary>
        /// MatterId and DefinitionId are plain int, so their type has no null value; an absent
        /// stored value is handled inside CastTo, not here.
        /// </summary>
        public int MatterId
        {
            get
            {
                return Attributes[TECReportAttributes.MatterId].CastTo<int>();
            }
        }

        public int DefinitionId
        {
            get
            {
                return Attributes[TECReportAttributes.DefinitionId].CastTo<int>();
            }
        }

        public string DefinitionCode
        {
            get
            {
                return Attributes[TECReportAttributes.DefinitionCode].CastTo<string>();
            }
        }

        public string MatterNumber
        {
            get
            {
                return Attributes[TECReportAttributes.MatterNumber].CastTo<string>();
            }
        }
        public string MatterDescription
        {
            get
            {
                return Attributes[TECReportAttributes.MatterDescription].CastTo<string>();
            }
        }

        public DateTime StartTime
        {
            get
            {
                return Attributes[TECReportAttributes.StartTime].CastTo<DateTime>();
            }
        }

        public int[] AssigneeActorIds
        {
            get
            {
                return Attributes[TECReportAttributes.AssigneeActorIds].CastTo<int[]>();
            }
        }

        public int[] ClassificationDefIds
        {
            get
            {
                return Attributes[TECReportAttributes.ClassificationDefIds].CastTo<int[]>();
            }
        }

        public int[] ClassificationItemIds
        {
            get
            {
                return Attributes[TECReportAttributes.ClassificationItemIds].CastTo<int[]>();
            }
        }

        public bool IsImmutable
        {
            get
            {
                return Attributes[TECReportAttributes.IsImmutable].CastTo<bool>();
            }
        }

        public bool IsOutlay
        {
            get
            {
                return Attributes[TECReportAttributes.IsOutlay].CastTo<bool>();
            }
        }
        public bool IsLegalFee
        {
            get
            {
                return Attributes[TECReportAttributes.IsLegalFee].CastTo<bool>();
            }
        }

        public bool IsFacturable
        {
            get
            {
                return Attributes[TECReportAttributes.IsFacturable].CastTo<bool>();
            }
        }

        /// <summary>
        /// Returns the raw stored number as int; no enum or lookup is applied in this class.
        /// </summary>
        public int MatterType
        {
            get
            {
                return Attributes[TECReportAttributes.MatterType].CastTo<int>();
            }
        }

        /// <summary>
        /// FeeLevel and, further down, InvoiceId and TaxGroupTypeId are int?, so their type can
        /// carry the absence of a value to the caller.
        /// </summary>
        public int? FeeLevel
        {
            get
            {
                return Attributes[TECReportAttributes.FeeLevel].CastTo<int?>();
            }
        }

        public int? InvoiceId
        {
            get
            {
                return Attributes[TECReportAttributes.InvoiceId].CastTo<int?>();
            }
        }
        /// <summary>
        /// Reads the State key, matching the same-named property on ActivityReportItem.
        /// </summary>
        public int? ActivityState
        {
            get
            {
                return Attributes[TECReportAttributes.State].CastTo<int?>();
            }
        }

        /// <summary>
        /// TecDate is a DateTime? read from its own key, separate from the non-nullable StartTime;
        /// the class never relates or compares the two.
        /// </summary>
        public DateTime? TecDate
        {
            get
            {
                return Attributes[TECReportAttributes.TecDate].CastTo<DateTime?>();
            }
        }

        /// <summary>
        /// Reads the CodeColor key and returns the string unchanged.
        /// </summary>
        public string Color
        {
            get
            {
                return Attributes[TECReportAttributes.CodeColor].CastTo<string>();
            }
        }
        public int InfoBureauId
        {
            get
            {
                return Attributes[TECReportAttributes.InfoBureauId].CastTo<int>();
            }
        }

        public string InfoBureauIdentifiant
        {
            get
            {
                return Attributes[TECReportAttributes.InfoBureauIdentifiant].CastTo<string>();
            }
        }
        /// <summary>
        /// Each of the six decimal? amounts from here to TotalTEC is converted on its own. TotalTEC
        /// is read from its own stored key rather than summed from the others in this class, so
        /// nothing here makes it equal to any combination of them.
        /// </summary>
        public decimal? PlanifiedTime
        {
            get
            {
                return Attributes[TECReportAttributes.PlanifiedTime].CastTo<decimal?>();
            }
        }
        public decimal? RealTime
        {
            get
            {
                return Attributes[TECReportAttributes.RealTime].CastTo<decimal?>();
            }
        }
        public decimal? Honoraires
        {
            get
            {
                return Attributes[TECReportAttributes.Honoraires].CastTo<decimal?>();
            }
        }
        public decimal? Quantity
        {
            get
            {
                return Attributes[TECReportAttributes.Quantity].CastTo<decimal?>();
            }
        }
        /// <summary>
        /// Nullable here but non-nullable decimal on ActivityReportItem, so a caller handling both
        /// report kinds sees two different types under one name.
        /// </summary>
        public decimal? Debours
        {
            get
            {
                return Attributes[TECReportAttributes.Debours].CastTo<decimal?>();
            }
        }
        public decimal? TotalTEC
        {
            get
            {
                return Attributes[TECReportAttributes.TotalTEC].CastTo<decimal?>();
            }
        }
        public int? TaxGroupTypeId
        {
            get
            {
                return Attributes[TECReportAttributes.TaxGroupTypeId].CastTo<int?>();
            }
        }
        /// <summary>
        /// Reads the PricingMode key as a non-nullable int, as ActivityReportItem does.
        /// </summary>
        public int PricingModeSystemId
        {
            get
            {
                return Attributes[TECReportAttributes.PricingMode].CastTo<int>();
            }
        }
        /// <summary>
        /// EmployeeId and EmployeeName come from two separate keys; nothing here checks that they
        /// describe the same record.
        /// </summary>
        public int EmployeeId
        {
            get
            {
                return Attributes[TECReportAttributes.EmployeeId].CastTo<int>();
            }
        }
        public string EmployeeName
        {
            get
            {
                return Attributes[TECReportAttributes.EmployeeName].CastTo<string>();
            }
        }

        /// <summary>
        /// MatterCount and ClientCount are the only long values in this class and are passed
        /// through as stored rather than counted here.
        /// </summary>
        public long MatterCount
        {
            get
            {
                return Attributes[TECReportAttributes.MatterCount].CastTo<long>();
            }
        }
        public long ClientCount
        {
            get
            {
                return Attributes[TECReportAttributes.ClientCount].CastTo<long>();
            }
        }
    }
}
