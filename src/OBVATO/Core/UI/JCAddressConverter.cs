/*
 * Formats an address object as a multi-line display string with CRLF line breaks. A
 * NorthAmericanAddress gives a civic address line, then a line with city, division abbreviation
 * and postal code, then the country name. Any other value is handled as an InternationalAddress,
 * whose lines are emitted as far as they are filled, followed by the country name.
 */
using System;
using System.Text;
using System.Globalization;
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Converts an Address object to a string
    /// </summary>
    public class JCAddressConverter : JCBaseConverter
    {
        /// <inheritdoc />
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            StringBuilder addressFormatter = new StringBuilder();
            if (value is NorthAmericanAddress)
            {
                NorthAmericanAddress na = value as NorthAmericanAddress;
                // For example, civic address "12 Main St", city "Ottawa", division "ON", postal
                // code "K1A 0A1" and country "Canada" give "12 Main St", "Ottawa ON K1A 0A1" and
                // "Canada" on three lines.
                addressFormatter.AppendFormat("{0}\r\n{1} {2} {3}\r\n{4}",
                    na.CivicAddress,
                    na.City,
                    na.Division.Abbreviation,
                    na.PostalCode,
                    na.Country.Name.Value);
            }
            else
            {
                InternationalAddress ia = value as InternationalAddress;
                // The checks start from the last line. An empty ThirdLine with a filled SecondLine
                // gives three lines, and both empty gives two. A filled ThirdLine prints
                // SecondLine whatever it holds, so an empty SecondLine leaves a blank line.
                if (string.IsNullOrEmpty(ia.ThirdLine))
                {
                    if (string.IsNullOrEmpty(ia.SecondLine))
                    {
                        addressFormatter.AppendFormat("{0}\r\n{1}",
                            ia.FirstLine,
                            ia.Country.Name.Value);
                    }
                    else
                    {
                        addressFormatter.AppendFormat("{0}\r\n{1}\r\n{2}",
                            ia.FirstLine,
                            ia.SecondLine,
                            ia.Country.Name.Value);
                    }
                }
                else
                {
                    addressFormatter.AppendFormat("{0}\r\n{1}\r\n{2}\r\n{3}",
                        ia.FirstLine,
                        ia.SecondLine,
                        ia.ThirdLine,
                        ia.Country.Name.Value);
                }
            }

            return addressFormatter.ToString();
        }

        /// <inheritdoc />
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
