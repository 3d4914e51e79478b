/*
 * Holds a signatory and a name-precision entry as bindable objects whose setters raise change
 * notifications by property name. For a signatory, SignatoryTypeName and IsPersonne each rewrite
 * the text in SignatoryType, so whichever was set last decides that text; neither setter updates
 * the other's field.
 */
using System.Collections.Generic;
using OBVATO.SYRANOR;
using System.Windows;
using OBVATO.Utilities.Sources;
using OBVATO.Utilities;
using OBVATO.Core;



namespace OBVATO.SYRANOR
{
    public class JCCRACSignatory : REQObject
    {

        private SYRANORSignatory m_SignatoryTypeName;
        private bool m_IsPersonne = false;

        /// <summary>
        /// Plain auto-property with no notification of its own; the two setters below raise it
        /// after writing it.
        /// </summary>
        public string SignatoryType { get; set; }

        public SYRANORSignatory SignatoryTypeName
        {
            get
            {
                return m_SignatoryTypeName;
            }
            set
            {
                
                m_SignatoryTypeName = value;

                // Every value other than Personne maps to the accented text, e.g. Representant
                // gives "Représentant".
                if (m_SignatoryTypeName == SYRANORSignatory.Personne)
                {
                    SignatoryType = "Personne";
                }
                else
                {
                    SignatoryType = "Représentant";
                }
                NotifyPropertyChanged("SignatoryTypeName");
                NotifyPropertyChanged("SignatoryType");
            }
        }


        public bool IsPersonne
        {
            get
            {
                return m_IsPersonne;
            }
            set
            {
                // Writes enum member names via ToString, so false gives the unaccented member name
                // rather than the literal used by SignatoryTypeName; m_SignatoryTypeName stays as
                // it was.
                if (value)
                    this.SignatoryType = SYRANORSignatory.Personne.ToString();
                else
                    this.SignatoryType = SYRANORSignatory.Representant.ToString();

                m_IsPersonne = value;
                
              
                NotifyPropertyChanged("SignatoryType");
                NotifyPropertyChanged("IsPersonne");
            }
        }
    }

    public class JCNamePrecision : REQObject
    {
        private string m_MotAPreciser;
        private List<string> m_Choix;
        private string m_PrecisionChoosed;

        public string MotAPreciser
        {
            get
            {
                return m_MotAPreciser;
            }
            set
            {
                if(m_MotAPreciser != value)
                {
                    m_MotAPreciser = value;
                    NotifyPropertyChanged("MotAPreciser");
                }
            }
        }

        public List<string> Choix
        {
            get
            {
                return m_Choix;
            }
            set
            {
                // Compares by reference, so adding to or removing from the same list in place
                // raises no notification; only assigning a different list does.
                if(m_Choix != value)
                {
                    m_Choix = value;
                    NotifyPropertyChanged("Choix");
                }
               
            }
        }

        public string PrecisionChoosed
        {
            get
            {
                return m_PrecisionChoosed;
            }
            set
            {
                if(m_PrecisionChoosed != value)
                {
                    m_PrecisionChoosed = value;
                    NotifyPropertyChanged("PrecisionChoosed");
                }
                
            }
        }
        /// <summary>
        /// Leaves all three fields null until they are set.
        /// </summary>
        public JCNamePrecision()
        {

        }
    }

   

}
