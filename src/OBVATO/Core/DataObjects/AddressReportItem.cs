/*
 * Presents one row of an address report as read-only typed properties. Each getter looks up its
 * key from AddressReportAttributes in the attribute collection handed to the base constructor,
 * then converts the value with CastTo. The lookup and conversion run again on every access, and
 * the class keeps no fields of its own. The same pattern is shared by the other report item
 * classes here.
 */
#region

using System;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities.Extensions;

#endregion

namespace OBVATO.Core.DataObjects
{
    public class AddressReportItem : BaseReportItem
    {
        #region Constructors

        /// <summary>
        /// Passes both arguments to BaseReportItem unchanged, with no checks of its own.
        /// </summary>
        public AddressReportItem(JCAttributeCollection attributes, Context context) : base(
            attributes, context)
        {
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Cast to non-nullable int. The declared type therefore gives callers no way to see an
        /// absent actor, unlike the nullable dates below.
        /// </summary>
        public int ActorId
        {
            get { return Attributes[AddressReportAttributes.ActorId].CastTo<int>(); }
        }

        public string TypeName
        {
            get { return Attributes[AddressReportAttributes.TypeName].CastTo<string>(); }
        }

        public string Address
        {
            get { return Attributes[AddressReportAttributes.Address].CastTo<string>(); }
        }

        public string City
        {
            get { return Attributes[AddressReportAttributes.City].CastTo<string>(); }
        }

        public string Division
        {
            get { return Attributes[AddressReportAttributes.Division].CastTo<string>(); }
        }

        public string Country
        {
            get { return Attributes[AddressReportAttributes.Country].CastTo<string>(); }
        }

        public string PostalCode
        {
            get { return Attributes[AddressReportAttributes.PostalCode].CastTo<string>(); }
        }

        public string AdditionalDeliveryInformation
        {
            get
            {
                return Attributes[AddressReportAttributes.AdditionalDeliveryInformation]
                    .CastTo<string>();
            }
        }

        /// <summary>
        /// Read as DateTime? rather than DateTime, so the property's type allows callers to get no
        /// start date at all. EndDate below follows the same rule.
        /// </summary>
        public DateTime? StartDate
        {
            get { return Attributes[AddressReportAttributes.StartDate].CastTo<DateTime?>(); }
        }

        public DateTime? EndDate
        {
            get { return Attributes[AddressReportAttributes.EndDate].CastTo<DateTime?>(); }
        }

        /// <summary>
        /// Rank is converted to a plain int, as ActorId is.
        /// </summary>
        public int Rank
        {
            get { return Attributes[AddressReportAttributes.Rank].CastTo<int>(); }
        }

        /// <summary>
        /// Cast to non-nullable bool, so the property always yields true or false.
        /// </summary>
        public bool IsConfidential
        {
            get { return Attributes[AddressReportAttributes.IsConfidential].CastTo<bool>(); }
        }

        public string Format
        {
            get { return Attributes[AddressReportAttributes.Format].CastTo<string>(); }
        }

        #endregion Properties
    }
}
