/*
 * Holds a bureau's LEDES settings: tracker, office number, code mapping id, tax parameters, the
 * next medical number and an XML-encoding switch. Most setters call NotifyPropertyChanged only
 * when the value differs. TaxParams notifies on every assignment, and DisableXmlEncoding is an
 * auto-property that never notifies. Each TaxParams item pairs a division id and tax id with a tax
 * name and a default value kept as text.
 */
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Windows;

namespace OBVATO.Core.MetaData
{
    public class LEDESBureauMetaData :BaseMetaData
    {
        private string m_Tracker;
        public string Tracker
        {
            get { return m_Tracker; }
            set
            {
                if (m_Tracker != value)
                {
                    m_Tracker = value;
                    NotifyPropertyChanged("Tracker");
                }
            }
        }

        private string m_OfficeNumber;
        public string OfficeNumber
        {
            get { return m_OfficeNumber; }
            set
            {
                if (m_OfficeNumber != value)
                {
                    m_OfficeNumber = value;
                    NotifyPropertyChanged("OfficeNumber");
                }
            }
        }

        private int? m_CodeMappingId;
        public int? CodeMappingId
        {
            get { return m_CodeMappingId; }
            set
            {
                if (m_CodeMappingId != value)
                {
                    m_CodeMappingId = value;
                    NotifyPropertyChanged("CodeMappingId");
                }
            }
        }

        private List<TaxParams> m_TaxParams;
        public List<TaxParams> TaxParams
        {
            get { return m_TaxParams; }
            set
            {
                // With no equality check, assigning the same list again still notifies, while
                // changes made inside the list notify nothing.
                m_TaxParams = value;
                NotifyPropertyChanged("TaxParams");
            }
        }

        /// <summary>
        /// Kept as a string, so any numbering format or leading zeros stay as entered; nothing here
        /// increments it.
        /// </summary>
        private string m_MedicalNextNumber;
        public string MedicalNextNumber
        {
            get { return m_MedicalNextNumber; }
            set
            {
                if (m_MedicalNextNumber != value)
                {
                    m_MedicalNextNumber = value;
                    NotifyPropertyChanged("MedicalNextNumber");
                }
            }
        }
        //Bien qu'il existe une option XML encoding, les 98A TyMetrix sont des fichiers non-unicode!!
        public bool DisableXmlEncoding { get; set; }
    }

    public class TaxParams
    {
        public int DivisionId { get; set; }
        public int TaxeId { get; set; }
        public string TaxName { get; set; }
        /// <summary>
        /// DefaultValue is a string rather than a number type, so any parsing is left to its
        /// readers.
        /// </summary>
        public string DefaultValue { get; set; }
    }

    public class LEDESBureauMetaDataFactory : MetaDataFactoryRegister<LEDESBureauMetaData>
    {
        public LEDESBureauMetaDataFactory() : base(() => new LEDESBureauMetaData()) { }
    }
}
