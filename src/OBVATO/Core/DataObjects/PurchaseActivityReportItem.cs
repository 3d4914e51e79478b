/*
 * Presents one purchase activity row as typed, read-only values. The base class receives the
 * attribute collection and context. Every property here fetches its own
 * PurchaseActivityReportAttributes key from Attributes and converts it through CastTo to the
 * declared type. Nothing is cached, so repeated reads repeat the lookup. Most values come in id
 * and text pairs covering the info bureau, matter, assignee, definition, transaction and supplier,
 * and each half of a pair is read as its own attribute.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class PurchaseActivityReportItem : BaseReportItem
    {
        // ------------------------------------------------------------------------
        #region Constructors
        // ------------------------------------------------------------------------

        public PurchaseActivityReportItem(JCAttributeCollection attributes, Context context)
            : base(attributes, context) { }

        // ------------------------------------------------------------------------
        #endregion
        #region Properties
        // ------------------------------------------------------------------------

        public int ActivityId
        {
            get
            {
                // ActivityId is converted to a non-nullable int, like every other id here except
                // TransactionId.
                return Attributes[PurchaseActivityReportAttributes.ActivityId].CastTo<int>();
            }
        }

        public int InfoBureauId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.InfoBureauId].CastTo<int>();
            }
        }

        public string InfoBureauIdentifiant
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.InfoBureauIdentifiant].CastTo<string>();
            }
        }

        /// <summary>
        /// MatterId and MatterNumber are separate attributes. The number is returned as stored
        /// text, not derived from the id.
        /// </summary>
        public int MatterId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.MatterId].CastTo<int>();
            }
        }

        public string MatterNumber
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.MatterNumber].CastTo<string>();
            }
        }

        public int AssigneeActorId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.AssigneeActorId].CastTo<int>();
            }
        }

        public string AssigneeActorName
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.AssigneeActorName].CastTo<string>();
            }
        }

        public int DefinitionId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.DefinitionId].CastTo<int>();
            }
        }

        public string DefinitionCode
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.DefinitionCode].CastTo<string>();
            }
        }

        /// <summary>
        /// The color is passed through as the stored string, with no parsing or validation here.
        /// </summary>
        public string DefinitionColor
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.DefinitionColor].CastTo<string>();
            }
        }

        public string ActivityDescription
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.ActivityDescription].CastTo<string>();
            }
        }

        /// <summary>
        /// ActivityStartDate is non-nullable, unlike the dates on JaltetroDocVersionReportItem.
        /// </summary>
        public System.DateTime ActivityStartDate
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.ActivityStartDate].CastTo<System.DateTime>();
            }
        }

        /// <summary>
        /// The total is read as decimal, so amounts keep base-ten fractions without binary
        /// floating-point rounding.
        /// </summary>
        public decimal ActivityTotal
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.ActivityTotal].CastTo<decimal>();
            }
        }

        /// <summary>
        /// The invoiced flag and InvoiceNumber are read independently and nothing here checks that
        /// they agree. A caller should not assume a number is present just because the flag is
        /// true.
        /// </summary>
        public bool ActivityInvoiced
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.ActivityInvoiced].CastTo<bool>();
            }
        }

        public string InvoiceNumber
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.InvoiceNumber].CastTo<string>();
            }
        }

        /// <summary>
        /// TransactionId is the only nullable id on this type, so callers must test HasValue.
        /// TransactionNumber and TransactionGL are plain strings read separately from it.
        /// </summary>
        public int? TransactionId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.TransactionId].CastTo<int?>();
            }
        }

        public string TransactionNumber
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.TransactionNumber].CastTo<string>();
            }
        }

        public string TransactionGL
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.TransactionGL].CastTo<string>();
            }
        }

        public int SupplierActorId
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.SupplierActorId].CastTo<int>();
            }
        }

        /// <summary>
        /// Like SupplierActorId, this name is fetched on its own, and the two values are not
        /// checked against each other.
        /// </summary>
        public string SupplierActorName
        {
            get
            {
                return Attributes[PurchaseActivityReportAttributes.SupplierActorName].CastTo<string>();
            }
        }

        // ------------------------------------------------------------------------
        #endregion
    }
}
