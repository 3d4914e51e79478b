/*
 * Holds an address with a civic line, a city, a Division referred to by id and a postal code. It
 * is saved through DAAddress. The Division is read lazily from DivisionId and dropped whenever
 * that id changes, so FormatAddress shows the division of the id now stored. The constructors that
 * start a new address or convert another set the North America format; the id and attribute
 * constructors do not set it here.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Types;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A civic address with city, division (province or state) and postal code.
    /// </summary>
    public class NorthAmericanAddress : Address
    {
        /// <summary>
        /// Reads the Division through DivisionCreator only when it is first asked for, using the id
        /// held in DivisionId.
        /// </summary>
        private LazyBusinessObject<Division> m_Division;

        public NorthAmericanAddress(Context context = null) : base(context)
        {
            // Only a brand-new address gets its format here; a loaded one keeps whatever its
            // stored values give.
            Format = AddressFormat.NorthAmerica;
        }

        public NorthAmericanAddress(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public NorthAmericanAddress(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        /// <summary>
        /// The address in this format standing for an address of the other format.
        /// </summary>
        public NorthAmericanAddress(InternationalAddress old) : base(old, AddressFormat.NorthAmerica)
        {
        }

        /// <summary>
        /// Starts an address for the given actor, already in this format.
        /// </summary>
        public NorthAmericanAddress(Actor actor, Context context = null) : base(actor, AddressFormat.NorthAmerica, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Division = new LazyBusinessObject<Division>(Singleton<DivisionCreator>.Instance, this, NorthAmericaAddressAttributes.DivisionId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAAddress(Context.Storage);
        }

        /// <summary>
        /// "civic address", "city, division" then the postal code, and the additional delivery
        /// information.
        /// </summary>
        public override string FormatAddress()
        {
            // Example: city "Montreal" with a division abbreviated "QC" gives "Montreal, QC". With
            // no city the line is just "QC". With no division the city stands alone, and may be
            // null.
            string cityLine = City;
            if (Division != null)
                cityLine = string.IsNullOrEmpty(cityLine) ? Division.Abbreviation : cityLine + ", " + Division.Abbreviation;
            // The postal code goes in as text, or as null when there is none; JoinLines decides
            // how missing parts are handled.
            return JoinLines(CivicAddress, cityLine, PostalCode?.ToString(), AdditionalDeliveryInformation);
        }

        public string CivicAddress
        {
            get { return Attributes[NorthAmericaAddressAttributes.CivicAddress] as string; }
            set { SetAttribute(NorthAmericaAddressAttributes.CivicAddress, value); }
        }

        public string City
        {
            get { return Attributes[NorthAmericaAddressAttributes.City] as string; }
            set { SetAttribute(NorthAmericaAddressAttributes.City, value); }
        }

        public int DivisionId
        {
            // Convert.ToInt32 turns a null attribute into 0.
            get { return Convert.ToInt32(Attributes[NorthAmericaAddressAttributes.DivisionId]); }
            set
            {
                // Only when SetAttribute reports a change is the cached Division dropped and
                // listeners told that Division changed too, so the next read fetches the new one.
                if (SetAttribute(NorthAmericaAddressAttributes.DivisionId, value))
                {
                    m_Division.Reset();
                    NotifyPropertyChanged(nameof(Division));
                }
            }
        }

        public Division Division
        {
            get { return m_Division.Value; }
            set { SetObjectProperty(nameof(Division), m_Division, value); }
        }

        /// <summary>
        /// The postal code, in the form of the address's country.
        /// </summary>
        public JCPostalCode PostalCode
        {
            get
            {
                object value = Attributes[NorthAmericaAddressAttributes.PostalCode];
                // A plain string from storage is wrapped again on every read, with the country's
                // abbreviation, or null when there is no Country. A value that is already a
                // JCPostalCode is returned as it is, and any other value gives null.
                if (value is string)
                    return new JCPostalCode((string)value, Country?.Abbreviation);
                return value as JCPostalCode;
            }
            set { SetAttribute(NorthAmericaAddressAttributes.PostalCode, value); }
        }
    }
}
