/*
 * Converts address data contracts to Address business objects and back, choosing the North
 * American or international subtype on each side from the runtime type of the source. CreateObject
 * builds an empty target and LoadObject fetches a stored address by id. The DoConvert overrides
 * copy the shared fields and then dispatch to a private subtype overload. On import the country is
 * resolved before the subtype fields, because the North American overload reads the country's
 * abbreviation and divisions. Problems are reported as notifications on the owning actor.
 */
using OBVATO.Core.DataObjects;
using OBVATO.DataContracts;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using System;
using System.Linq;

namespace OBVATO.ImportExport
{
    public class AddressConverter : ObjectConverter<DCAddress, Address>
    {
        #region Constructors

        public AddressConverter(ConverterContext context) : base(context) { }

        #endregion

        #region ObjectConverter Members

        /// <summary>
        /// Any contract that is not a DCNorthAmericanAddress, including a plain DCAddress, yields
        /// an InternationalAddress. The parent is passed as an Actor, or as null when it is not
        /// one.
        /// </summary>
        protected override Address CreateObject(DCAddress dcAddress, BusinessObject parent)
        {
            Address address = null;

            if (dcAddress is DCNorthAmericanAddress)
            {
                address = new NorthAmericanAddress(parent as Actor, Context);
            }
            else
            {
                address = new InternationalAddress(parent as Actor, Context);
            }

            return address;
        }

        /// <summary>
        /// This mirrors the import choice: every non-North-American address is exported as
        /// DCInternationalAddress. Only an empty contract is built here, and DoConvert fills its
        /// fields.
        /// </summary>
        protected override DCAddress CreateObject(Address address)
        {
            DCAddress dcAddress = null;

            if (address is NorthAmericanAddress)
            {
                dcAddress = new DCNorthAmericanAddress();
            }
            else
            {
                dcAddress = new DCInternationalAddress();
            }

            return dcAddress;
        }

        /// <summary>
        /// Fetches a stored address by id through the AddressCreator singleton, using this
        /// converter's context.
        /// </summary>
        protected override Address LoadObject(int id)
        {
            return Singleton<AddressCreator>.Instance.Create(id, Context);
        }

        /// <summary>
        /// Returns false when the base conversion fails or when the filled address fails IsValid.
        /// The base result is only recorded before copying, so the fields are copied in both cases.
        /// </summary>
        protected override bool DoConvert(DCAddress dcAddress, Address address, BusinessObject parent)
        {
            bool success = base.DoConvert(dcAddress, address, parent);

            using (LoggerHelper.CreateMethodLogger(Log, "DoConvert(DCAddress dcAddress, Address address)"))
            {
                address.Rank = dcAddress.Rank;
                // GetCountry returns null for an unknown or missing code; the fallback below
                // handles that case.
                address.Country = GetCountry(dcAddress.Country);

                // Dates are overwritten only when the contract carries one, so an existing address
                // keeps its stored start or end when the import omits it.
                if (dcAddress.Start.HasValue)
                {
                    address.Start = dcAddress.Start;
                }

                if (dcAddress.End.HasValue)
                {
                    address.End = dcAddress.End;
                }

                // This must run before the subtype dispatch, because the North American overload
                // builds the postal code from Country.Abbreviation and searches Country.Divisions.
                // An unknown code such as "XX" ends up as the "CA" country, with a warning on the
                // actor.
                if (address.Country == null)
                {
                    address.Country = GetCountry("CA");
                    ConvertHelpers.AddNotification(address.Actor, NotificationLevel.Warning,
                        ImportExportStrings.CountryNotDefinedWarning);
                }

                address.Type = ConvertHelpers.ConvertLocalizableString(dcAddress.TypeSystemId,
                    address.ListTypeName, Context);

                if (dcAddress is DCNorthAmericanAddress)
                {
                    DoConvert((dcAddress as DCNorthAmericanAddress), (address as NorthAmericanAddress));
                }
                else
                {
                    DoConvert((dcAddress as DCInternationalAddress), (address as InternationalAddress));
                }

                // Validation runs after all fields are set. A failure adds an error notification
                // that includes the formatted address, and the method returns false.
                if (!address.IsValid())
                {
                    ConvertHelpers.AddNotification(address.Actor, NotificationLevel.Error,
                        ImportExportStrings.AddressNotValid, PrintInvalidAddress(address));
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// This direction expects address.Country to be set, because its abbreviation is read
        /// without a null check. Dates and the type are copied only when present; otherwise the
        /// contract's defaults stay.
        /// </summary>
        protected override void DoConvert(Address address, DCAddress dcAddress)
        {
            base.DoConvert(address, dcAddress);
            dcAddress.Rank = address.Rank;
            dcAddress.Country = address.Country.Abbreviation;

            if (address.Start.HasValue)
            {
                dcAddress.Start = address.Start;
            }

            if (address.End.HasValue)
            {
                dcAddress.End = address.End;
            }

            if (address.Type != null)
            {
                dcAddress.TypeSystemId = address.Type.SystemId;
            }

            if (address is NorthAmericanAddress)
            {
                DoConvert((address as NorthAmericanAddress), (dcAddress as DCNorthAmericanAddress));
            }
            else
            {
                DoConvert((address as InternationalAddress), (dcAddress as DCInternationalAddress));
            }
        }

        #endregion

        /// <summary>
        /// The division is matched by exact, case-sensitive abbreviation among the resolved
        /// country's divisions. When nothing matches, Division is left null.
        /// </summary>
        private void DoConvert(DCNorthAmericanAddress dcAddress, NorthAmericanAddress address)
        {
            address.City = dcAddress.City;
            address.CivicAddress = dcAddress.CivicAddress;
            address.PostalCode = new Core.Types.JCPostalCode(dcAddress.PostalCode, address.Country.Abbreviation);
            address.Division = address.Country.Divisions.FirstOrDefault(x => x.Abbreviation == dcAddress.DivisionCode);
        }

        private void DoConvert(DCInternationalAddress dcAddress, InternationalAddress address)
        {
            address.FirstLine = dcAddress.FirstLine;
            address.SecondLine = dcAddress.SecondLine;
            address.ThirdLine = dcAddress.ThirdLine;
        }
        
        /// <summary>
        /// DivisionCode stays unset when the address has no division, which matches the null the
        /// import produces for an unknown code.
        /// </summary>
        private void DoConvert(NorthAmericanAddress address, DCNorthAmericanAddress dcAddress)
        {
            dcAddress.CivicAddress = address.CivicAddress;
            dcAddress.City = address.City;
            dcAddress.PostalCode = (address.PostalCode).ToString();
            
            if (address.Division != null) dcAddress.DivisionCode = address.Division.Abbreviation;
        }

        private void DoConvert(InternationalAddress address, DCInternationalAddress dcAddress)
        {
            dcAddress.FirstLine = address.FirstLine;
            dcAddress.SecondLine = address.SecondLine;
            dcAddress.ThirdLine = address.ThirdLine;
        }

        /// <summary>
        /// Matches the country abbreviation without regard to case over the context's country
        /// collection, and returns null when nothing matches.
        /// </summary>
        private Country GetCountry(string countryCode)
        {
            return CountryCollection.Get(Context).
                FirstOrDefault(x => x.Abbreviation.Equals(countryCode, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Builds the comma-separated text used in the invalid-address notification. A missing
        /// division or country prints as an empty field.
        /// </summary>
        private string PrintInvalidAddress(Address address)
        {
            string addressString = string.Empty;

            if (address is NorthAmericanAddress)
            {
                var na = address as NorthAmericanAddress;
                addressString = string.Format("{0}, {1}, {2}, {3}, {4}", na.CivicAddress, na.City,
                    na.Division != null ? na.Division.Abbreviation : "",
                    na.PostalCode, na.Country != null ? na.Country.Name.Value : "");
            }
            else
            {
                var x = address as InternationalAddress;
                addressString = string.Format("{0}, {1}, {2}, {3}", x.FirstLine, x.SecondLine, x.ThirdLine,
                    x.Country != null ? x.Country.Name.Value : "");
            }

            return addressString;
        }

        #region Private Variables

        /// <summary>
        /// The logger is created on first use and reused afterwards.
        /// </summary>
        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ImportExport.AddressConverter");

                return m_logger;
            }
        }

        private Logger m_logger;

        #endregion
    }
}
