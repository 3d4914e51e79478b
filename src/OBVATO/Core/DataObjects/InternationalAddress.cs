using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An address on three free lines, for the countries outside North America.
    /// </summary>
    public class InternationalAddress : Address
    {
        public InternationalAddress(Context context = null) : base(context)
        {
            Format = AddressFormat.International;
        }

        public InternationalAddress(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public InternationalAddress(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The address in this format standing for an address of the other format.
        /// </summary>
        public InternationalAddress(NorthAmericanAddress old) : base(old, AddressFormat.International)
        {
        }

        public InternationalAddress(Actor actor, Context context = null) : base(actor, AddressFormat.International, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAddress(Context.Storage);
        }

        /// <summary>
        /// The three lines, the country's name and the additional delivery information.
        /// </summary>
        public override string FormatAddress()
        {
            return JoinLines(FirstLine, SecondLine, ThirdLine, Country?.Name?.Value, AdditionalDeliveryInformation);
        }

        public string FirstLine
        {
            get { return Attributes[InternationalAddressAttributes.Line1] as string; }
            set { SetAttribute(InternationalAddressAttributes.Line1, value); }
        }

        public string SecondLine
        {
            get { return Attributes[InternationalAddressAttributes.Line2] as string; }
            set { SetAttribute(InternationalAddressAttributes.Line2, value); }
        }

        public string ThirdLine
        {
            get { return Attributes[InternationalAddressAttributes.Line3] as string; }
            set { SetAttribute(InternationalAddressAttributes.Line3, value); }
        }
    }
}
