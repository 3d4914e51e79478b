/*
 * Manages the words of a proposed name that need a precision. ConvertToNamePrecisionCollection
 * builds one display row per word in WordNeedingPrecision, each offering every non-empty
 * PrecisionChoices text. After PrecisionChoosed is filled on those rows, SaveNameDetails maps each
 * choice back onto the matching word's SelectedPrecision. getPrecisionHeaders separately builds a
 * French warning listing the words typed "INT".
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;

namespace OBVATO.SYRANOR
{
    public class JCCRACNameDetails : REQObject
    {
        #region Members

        private List<JCCRACMotPrecision> m_PrecisionChoices;
        private List<JCCRACMotAnalyse> m_WordNeedingPrecision;
        private ObservableCollection<JCNamePrecision> m_NamePrecisionCollection;


        #endregion

        #region Properties

        public bool NeedsPrecision { get; set; }

        public List<JCCRACMotPrecision> PrecisionChoices
        {
            get { return m_PrecisionChoices; }
            set
            {
                if (m_PrecisionChoices != value)
                {
                    m_PrecisionChoices = value;
                    NotifyPropertyChanged("PrecisionChoices");
                }
            }
        }

        public List<JCCRACMotAnalyse> WordNeedingPrecision
        {
            get { return m_WordNeedingPrecision; }
            set
            {
                if (m_WordNeedingPrecision != value)
                {
                    m_WordNeedingPrecision = value;
                    NotifyPropertyChanged("WordNeedingPrecision");
                }
            }
        }

        public ObservableCollection<JCNamePrecision> NamePrecisionCollection
        {
            get { return m_NamePrecisionCollection; }
            set
            {
                if (m_NamePrecisionCollection != value)
                {
                    m_NamePrecisionCollection = value;
                    NotifyPropertyChanged("NamePrecisionCollection");
                }
            }
        }

        #endregion

        #region Methods

        public void SaveNameDetails()
        {
            // Words with no row, or whose chosen text matches no precision, keep their previous
            // SelectedPrecision.
            if (WordNeedingPrecision != null && NamePrecisionCollection != null)
            {
                foreach (var temp in WordNeedingPrecision)
                {
                    // Rows are matched by word text, so two words with the same text both take the
                    // first row's choice.
                    var choice = NamePrecisionCollection.FirstOrDefault(x => x.MotAPreciser == temp.Mot);

                    if (choice != null)
                    {
                        // Matching is by display text, so with duplicate texts the first precision
                        // wins. PrecisionChoices must be set whenever a row matches.
                        var pr = PrecisionChoices.FirstOrDefault(x => x.PrecisionText == choice.PrecisionChoosed);

                        if (pr != null)
                            temp.SelectedPrecision = pr;
                    }
                }
            }
        }

        /// <summary>
        /// Replaces NamePrecisionCollection with a new collection on each call, so earlier choices
        /// are dropped; with WordNeedingPrecision null the result is empty.
        /// </summary>
        public void ConvertToNamePrecisionCollection()
        {
            var result = new ObservableCollection<JCNamePrecision>();

            if (WordNeedingPrecision != null)
            {
                foreach (var work in WordNeedingPrecision)
                {
                    // Each row gets its own list instance, although every row holds the same
                    // texts.
                    var listchoice = new List<string>();

                    // PrecisionChoices must be non-null whenever there is at least one word; empty
                    // or null texts are left out.
                    foreach (var pr in PrecisionChoices)
                    {
                        if (!string.IsNullOrEmpty(pr.PrecisionText))
                            listchoice.Add(pr.PrecisionText);
                    }

                    result.Add(new JCNamePrecision { MotAPreciser = work.Mot, Choix = listchoice });
                }
            }

            NamePrecisionCollection = result;
        }

        /// <summary>
        /// Prend les différentes informations du/des mots nécessitant une précision
        /// </summary>
        /// <returns></returns>
        public string getPrecisionHeaders()
        {
            string headerText = "";
            List<JCCRACMotAnalyse> motsDemandantInterdit;
            if (WordNeedingPrecision != null)
            {
                // Juste les codes rouge (INTerdit)
                motsDemandantInterdit = WordNeedingPrecision.Where(p => p.Type == "INT").ToList();
                if (motsDemandantInterdit.Count > 0)
                {
                    headerText += "Le ou les mots ci-dessous sont interdits. Veuillez justifier leur utilisation à la section 'Origine du Nom'";
                    // Example: word "A" typed INT and word "B" of another type give the sentence
                    // followed by "\nA"; with no INT word the result is empty.
                    foreach (var temp in motsDemandantInterdit)
                    {
                        headerText += "\n" + temp.Mot;
                    }
                }
            }
            return headerText;
        }


        #endregion
    }
}
