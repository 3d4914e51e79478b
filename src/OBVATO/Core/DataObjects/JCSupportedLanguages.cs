using System.Collections.ObjectModel;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The languages offered for actors and matters.
    /// </summary>
    public class JCSupportedLanguages : ObservableCollection<JCLanguage>
    {
        /// <summary>
        /// Adds the languages the program supports, French first.
        /// </summary>
        public void AddDefaultLanguages()
        {
            foreach (string code in LocalizableString.SupportedLanguages)
            {
                if (!this.Contains(new JCLanguage(code)))
                    Add(new JCLanguage(code));
            }
        }
    }
}
