/*
 * Exposes one row of an activity report as typed, read-only properties over an attribute
 * collection held by the base class. Each getter looks up one key from ActivityReportAttributes in
 * Attributes and converts the stored value to the property's declared type with the CastTo
 * extension. This class stores no value of its own, so every read goes back to the collection.
 * Properties therefore return what the collection holds when they are read, not what it held when
 * the item was built.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ActivityReportItem : BaseReportItem
    {
        /// <summary>
        /// Passes both arguments to BaseReportItem unchanged and adds no state of its own, so
        /// whatever the base does with a null collection or context applies here too.
        /// </summary>
        public ActivityReportItem(JCAttributeCollection attributes, Context context) : base(attributes, context)
        {
        }

        public string Description
        {
            get
            {
                return Attributes[ActivityReportAttributes.Description].CastTo<string>();
            }
        }

        /// <summary>
        /// Converted to int? rather than int, so a null result from CastTo can reach callers here,
        /// unlike with MatterId below.
        /// </summary>
        public int? PlanningId
        {
            get
            {
                return Attributes[ActivityReportAttributes.PlanningId].CastTo<int?>();
            }
        }
        public string PlanningName
        {
            get
            {
                return Attributes[ActivityReportAttributes.PlanningName].CastTo<string>();
            }
        }
        /// <summary>
        /// Converted to plain int, so this property can never return null; what it yields for an
        /// absent stored value is decided inside CastTo, not here.
        /// </summary>
        public int MatterId
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterId].CastTo<int>();
            }
        }

        public int TimeTableTemplateId
        {
            get
            {
                return Attributes[ActivityReportAttributes.TimeTableTemplateId].CastTo<int>();
            }
        }

        public int DefinitionId
        {
            get
            {
                return Attributes[ActivityReportAttributes.DefinitionId].CastTo<int>();
            }
        }
        public string DefinitionCode
        {
            get
            {
                return Attributes[ActivityReportAttributes.DefinitionCode].CastTo<string>();
            }
        }
        public string MatterNumber
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterNumber].CastTo<string>();
            }
        }
        public string MatterDescription
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterDescription].CastTo<string>();
            }
        }

        /// <summary>
        /// Reads the MatterClientName key, not a key named MatterClient. MatterResponsible and
        /// MatterClientResponsible below are renamed the same way, each reading a key ending in
        /// Name.
        /// </summary>
        public string MatterClient
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterClientName].CastTo<string>();
            }
        }

        public string MatterResponsible
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterResponsibleName].CastTo<string>();
            }
        }

        public string MatterClientResponsible
        {
            get
            {
                return Attributes[ActivityReportAttributes.MatterClientResponsibleName].CastTo<string>();
            }
        }

        /// <summary>
        /// StartTime is a non-nullable DateTime while EndTime below is DateTime?, so only the end
        /// time can come back as null.
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                return Attributes[ActivityReportAttributes.StartTime].CastTo<DateTime>();
            }
        }

        public DateTime? EndTime
        {
            get
            {
                return Attributes[ActivityReportAttributes.EndTime].CastTo<DateTime?>();
            }
        }

        public bool AllDay
        {
            get
            {
                return Attributes[ActivityReportAttributes.AllDay].CastTo<bool>();
            }
        }

        /// <summary>
        /// Each read runs CastTo again on the stored value, so a caller reading this array
        /// repeatedly in a loop pays the conversion each time. The two classification id arrays
        /// below behave the same way.
        /// </summary>
        public int[] AssigneeActorIds
        {
            get
            {
                return Attributes[ActivityReportAttributes.AssigneeActorIds].CastTo<int[]>();
            }
        }
        public int[] ClassificationDefIds
        {
            get
            {
                return Attributes[ActivityReportAttributes.ClassificationDefIds].CastTo<int[]>();
            }
        }
        public int[] ClassificationItemIds
        {
            get
            {
                return Attributes[ActivityReportAttributes.ClassificationItemIds].CastTo<int[]>();
            }
        }
        public bool IsCompleted
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsCompleted].CastTo<bool>();
            }
        }
       
        /// <summary>
        /// The flag is only reported here; no property in this class has a setter, so this class
        /// does not enforce immutability itself.
        /// </summary>
        public bool IsImmutable
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsImmutable].CastTo<bool>();
            }
        }

        public bool IsOutlay
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsOutlay].CastTo<bool>();
            }
        }
        public bool IsLegalFee
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsLegalFee].CastTo<bool>();
            }
        }

        public bool IsFacturable
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsFacturable].CastTo<bool>();
            }
        }

        public int? InvoiceId
        {
            get
            {
                return Attributes[ActivityReportAttributes.InvoiceId].CastTo<int?>();
            }
        }
        /// <summary>
        /// Reads the State key as a nullable int and returns the raw number; no mapping to named
        /// states is done here.
        /// </summary>
        public int? ActivityState
        {
            get
            {
                return Attributes[ActivityReportAttributes.State].CastTo<int?>();
            }
        }
        /// <summary>
        /// Reads the CodeColor key and returns the string unchanged, with no parsing or validation.
        /// </summary>
        public string Color
        {
            get
            {
                return Attributes[ActivityReportAttributes.CodeColor].CastTo<string>();
            }
        }
        public int InfoBureauId
        {
            get
            {
                return Attributes[ActivityReportAttributes.InfoBureauId].CastTo<int>();
            }
        }

        public string InfoBureauIdentifiant
        {
            get
            {
                return Attributes[ActivityReportAttributes.InfoBureauIdentifiant].CastTo<string>();
            }
        }
        public string Note
        {
            get
            {
                return Attributes[ActivityReportAttributes.Note].CastTo<string>();
            }
        }

        /// <summary>
        /// Reads the PricingMode key and converts it to a non-nullable int.
        /// </summary>
        public int PricingModeSystemId
        {
            get
            {
                return Attributes[ActivityReportAttributes.PricingMode].CastTo<int>();
            }
        }

        public bool IsSystem
        {
            get
            {
                return Attributes[ActivityReportAttributes.IsSystem].CastTo<bool>();
            }
        }

        /// <summary>
        /// Non-nullable decimal here, unlike the decimal? property of the same name on
        /// TECReportItem, so code shared between the two report kinds must handle both types.
        /// </summary>
        public decimal Debours
        {
            get
            {
                return Attributes[ActivityReportAttributes.Debours].CastTo<decimal>();
            }
        }
    }
}
