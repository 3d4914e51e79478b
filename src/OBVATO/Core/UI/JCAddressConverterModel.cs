/*
 * Lets a user fill a North American address from free text by selecting part of a text box and
 * picking, from a context menu, which field of DataToConvertTo the selection goes into. Each
 * command receives the TextBox as its parameter. The enable checks need a non-blank selection, and
 * the province command also needs a country already set, since provinces are looked up among that
 * country's divisions. Country and province text is matched against known names or abbreviations,
 * ignoring case and diacritics. Text that does not match shows a warning and leaves the target
 * field unchanged.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Validations.InputValidations;
using OBVATO.Labels;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Core.Types;

namespace OBVATO.Core.UI
{
    public class JCAddressConverterModel : JCBusinessObjectConverterModel<InternationalAddress, NorthAmericanAddress>
    {
        public JCAddressConverterModel(Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Menu order is civic address, city, province, postal code, country; only province has
            // a stricter enable check.
            ContextMenuCommands.Add(new NamedRelayCommand( UIStrings.AddressCivicAddress, (x) => { ConvertCivicAddress(x); }, (x) => { return CanConvert(x); }));
            ContextMenuCommands.Add(new NamedRelayCommand( UIStrings.AddressCity, (x) => { ConvertCity(x); }, (x) => { return CanConvert(x); }));
            ContextMenuCommands.Add(new NamedRelayCommand( UIStrings.AddressProvince, (x) => { ConvertProvince(x); }, (x) => { return CanConvertProvince(x); }));
            ContextMenuCommands.Add(new NamedRelayCommand( UIStrings.AddressPostalCode, (x) => { ConvertPostalCode(x); }, (x) => { return CanConvert(x); }));
            ContextMenuCommands.Add(new NamedRelayCommand( UIStrings.AddressCountry, (x) => { ConvertCountry(x); }, (x) => { return CanConvert(x); }));
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCAddressConvertControl() { DataContext = this };
        }

        /// <summary>
        /// Returns false when the parameter is not a TextBox or the selection is only whitespace.
        /// For example, "  " trims to empty and disables the command.
        /// </summary>
        private bool CanConvert(object parameter)
        {
            TextBox Txt = parameter as TextBox;

            if (Txt != null && !string.IsNullOrEmpty(Txt.SelectedText.Trim()))
            {
                return true;
            }

            return false;
        }

        private void ConvertCivicAddress(object parameter)
        {
            TextBox Txt = parameter as TextBox;

            if (Txt != null)
            {
                // Stores the trimmed selection, replacing any civic address already set.
                DataToConvertTo.CivicAddress = Txt.SelectedText.Trim();
            }
        }

        private void ConvertCity(object parameter)
        {
            TextBox Txt = parameter as TextBox;

            if (Txt != null)
            {
                DataToConvertTo.City = Txt.SelectedText.Trim();
            }
        }

        /// <summary>
        /// Builds a JCPostalCode from the selection and the target country's abbreviation. The
        /// abbreviation stays empty when no country is set yet.
        /// </summary>
        private void ConvertPostalCode(object parameter)
        {
            TextBox Txt = parameter as TextBox;

            if (Txt != null)
            {
                String abbreviation = string.Empty;

                //can be ok to be null since the validation will hadle it
                if (this.DataToConvertTo.Country != null)
                {
                    abbreviation = this.DataToConvertTo.Country.Abbreviation;
                }

                // The selection is upper-cased and then trimmed, so " h2x 1y4 " becomes "H2X 1Y4"
                // before it is paired with the abbreviation.
                JCPostalCode postalCode = new JCPostalCode(Txt.SelectedText.ToUpper().Trim(), abbreviation);
                this.DataToConvertTo.PostalCode = postalCode;
            }
        }

        private void ConvertProvince(object parameter)
        {
            TextBox txt = parameter as TextBox;

            if (txt != null)
            {
                // Stays null when no country is set or nothing matches, and both cases lead to the
                // same warning.
                Division division = null;

                if (this.DataToConvertTo.Country != null)
                {
                    // Both sides are lower-cased with diacritics removed, and the selection is
                    // trimmed. A selection "Québec" therefore equals a name stored as "quebec",
                    // and the first division whose name or abbreviation matches wins.
                    division = this.DataToConvertTo.Country.Divisions.FirstOrDefault(x => x.Name.Value.ToLower().RemoveDiatrics() == txt.SelectedText.ToLower().RemoveDiatrics().Trim() || x.Abbreviation.ToLower().RemoveDiatrics() == txt.SelectedText.ToLower().RemoveDiatrics().Trim());
                }

                if (division == null)
                {
                    JCMsgBox.ShowWarning("Could not convert the selection", "");
                }
                else
                {
                    this.DataToConvertTo.Division = division;
                }
            }
        }

        /// <summary>
        /// Adds the country requirement to CanConvert because ConvertProvince can only search the
        /// divisions of a set country.
        /// </summary>
        private bool CanConvertProvince(object parameter)
        {
            if(CanConvert(parameter) && this.DataToConvertTo.Country != null)
            {
                return true;
            }

            return false;
        }

        private void ConvertCountry(object parameter)
        {
            TextBox txt = parameter as TextBox;

            if (txt != null)
            {
                // Same normalised comparison as for provinces, run against every country in
                // CountryCollection for this context.
                Country country = CountryCollection.Get(this.Context).FirstOrDefault(x => x.Name.Value.ToLower().RemoveDiatrics() == txt.SelectedText.ToLower().RemoveDiatrics().Trim() || x.Abbreviation.ToLower().RemoveDiatrics() == txt.SelectedText.ToLower().RemoveDiatrics().Trim());

                // A failed match warns. A match whose abbreviation is neither "CA" nor "US" gets a
                // separate warning, and only those two countries are assigned.
                if (country == null)
                {
                    JCMsgBox.ShowWarning("Could not convert the selection", "");
                }
                else if (country.Abbreviation != "CA" && country.Abbreviation != "US")
                {
                    JCMsgBox.ShowWarning("Country must be a north american country", "");
                }
                else
                {
                    this.DataToConvertTo.Country = country;
                }
            }
        }
    }
}
