using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;

namespace OBVATO.ValriRio.Fields
{
    /// <summary>
    /// Text forms of names, addresses, phones and e-mails as merge fields write them, the
    /// initials of a person, and the group of a field code.
    /// </summary>
    public static class JDFieldHelper
    {
        /// <summary>
        /// The group of a field code's group part ("WRK", "wrk"); None when unknown.
        /// </summary>
        public static JDFieldGroup GroupAsEnum(string group)
        {
            JDFieldGroup result;
            if (!string.IsNullOrWhiteSpace(group) && Enum.TryParse(group.Trim(), true, out result) && Enum.IsDefined(typeof(JDFieldGroup), result))
                return result;
            return JDFieldGroup.None;
        }

        /// <summary>
        /// "First Last", or "Last, First" when startWithLast; an empty part is left out.
        /// </summary>
        public static string FormatName(string lastName, string firstName, bool startWithLast = false)
        {
            lastName = (lastName ?? "").Trim();
            firstName = (firstName ?? "").Trim();
            if (firstName.Length == 0) return lastName;
            if (lastName.Length == 0) return firstName;
            return startWithLast ? lastName + ", " + firstName : firstName + " " + lastName;
        }

        /// <summary>
        /// The address on its lines (or on one line, comma separated). The country is written for
        /// a North American address unless country is its abbreviation (the home country, e.g.
        /// "CA"); an international address always holds its country.
        /// </summary>
        public static string FormatAddress(Address address, string country, bool singleLine)
        {
            if (address == null) return "";

            List<string> lines = (address.FormatAddress() ?? "")
                .Split(new[] { "\r\n", "\n", "\r" }, StringSplitOptions.None)
                .Select(x => x.Trim()).Where(x => x.Length > 0).ToList();

            if (address is NorthAmericanAddress && address.Country != null
                && !string.Equals(address.Country.Abbreviation, country, StringComparison.OrdinalIgnoreCase))
            {
                string name = address.Country.Name != null ? address.Country.Name.Value : null;
                if (!string.IsNullOrEmpty(name)) lines.Add(name);
            }

            return string.Join(singleLine ? ", " : Environment.NewLine, lines);
        }

        /// <summary>
        /// The number in the phone number format of the application settings.
        /// </summary>
        public static string FormatPhone(Phone phone, Context context)
        {
            if (phone == null || phone.Number == null) return "";
            string format = context != null && context.ApplicationSettings != null ? context.ApplicationSettings.PhoneNumberFormat : null;
            return phone.Number.ToString(format);
        }

        public static string FormatEmail(Email email)
        {
            return email != null && email.Address != null ? email.Address.Trim() : "";
        }

        /// <summary>
        /// The upper-case first letter of each part of the first and last names of a person
        /// ("Jean-Pierre Tremblay" gives "JPT"), or of each word of a company name.
        /// </summary>
        public static string GetInitial(Actor actor)
        {
            PhysicalActor person = actor as PhysicalActor;
            if (person != null)
                return Initials(person.FirstName) + Initials(person.LastName);
            MoralActor company = actor as MoralActor;
            if (company != null)
                return Initials(company.Name);
            return "";
        }

        private static string Initials(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return "";
            return new string(text.Split(new[] { ' ', '-', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => char.IsLetter(x[0])).Select(x => char.ToUpperInvariant(x[0])).ToArray());
        }
    }
}
