#pragma warning disable SYSLIB0014 // Type or member is obsolete
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Globalization;
using System.Windows.Data;

namespace OBVATO.Business.UI.ValriRio
{
    /// <summary>
    /// Convertit l'année assignée à une source en texte affichable, ou en texte par défaut lorsque l'information n'est pas connue
    /// </summary>
    public class RecentYearsConverter : IValueConverter    
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="RecentYearsConverter" /> class.
        /// </summary>
        public RecentYearsConverter() : base() { }
        #endregion

        #region Methods
        /// <summary>
        /// Convertit l'année assignée à une source en texte affichable, ou en texte par défaut lorsque l'information n'est pas connue.
        /// </summary>
        /// <param name="value">La valeur.</param>
        /// <param name="targetType">Le type de destination.</param>
        /// <param name="parameter">Un parmètre supplémentaire</param>
        /// <param name="culture">La culture</param>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Accepts both DateTime and DateTime?; a null or non-date value keeps dvalue empty and
            // falls through to the undefined label.
            DateTime? dvalue = null;
            if (value is DateTime)
            {
                // Évite le unboxing qui plante
                dvalue = (DateTime) value;
            }
            else if (value is DateTime?)
            {
                dvalue = value as DateTime?;
            }

            // Si l'objet est initialisé alors on fait nos opérations
            if (dvalue.HasValue)
            {
                // The cutoff moves with the clock: in 2025, last5 is 2020, so 2020 and earlier
                // show the "older" text with 2020 and 2021 onward shows the year itself.
                int year = dvalue.Value.Year;
                // Il s'agit en fait de l'année courante - 5
                int last5 = DateTime.Now.Year - 5;
                // Si on est inférieur ou égale à l'année actuelle moins 5 ans
                if (year <= last5)
                {
                    // The format string receives the cutoff year, not the source's own year.
                    return string.Format(JDUIStrings.TxtYearOlder, last5);
                }
                else
                {
                    return year.ToString();
                }
            }
            // Retourne la chaîne par défaut
            return JDUIStrings.TxtYearUndefined;
        }

        /// <summary>
        /// ConvertBack.
        /// </summary>
        /// <exception cref="System.NotSupportedException"></exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter: the displayed year text cannot be parsed back into a date.
            throw new NotSupportedException();
        }
        #endregion
    }
}
