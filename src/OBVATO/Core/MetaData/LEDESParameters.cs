/*
 * Holds the LEDES settings of one billing target. These are the tracker to use, tracked client,
 * tracked and office ids, a flag for generating a file, and a mapping id. The rest are tax expense
 * codes, a set of medical fields, four stage end dates and an MLC number. Most properties call
 * NotifyPropertyChanged only when the value differs; the three ExpCode properties are
 * auto-properties that never notify. The string constants at the end are tracker names defined
 * alongside the class.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class LEDESParamsMetaData : BaseMetaData
    {
        private string m_Tracker;
        public string Tracker
        {
            get { return m_Tracker; }
            set
            {
                // Strings compare ordinally and case-sensitively, so "serengeti" and "Serengeti"
                // are different values here. The setter accepts any string, including one that
                // matches none of the tracker constants below.
                if (m_Tracker != value)
                {
                    m_Tracker = value;
                    NotifyPropertyChanged("Tracker");
                }
            }
        }

        private string m_TrackedClientID;
        /// <summary>
        /// TrackedClientID and TrackedID are separate strings; setting one never touches the other.
        /// </summary>
        public string TrackedClientID
        {
            get { return m_TrackedClientID; }
            set
            {
                if (m_TrackedClientID != value)
                {
                    m_TrackedClientID = value;
                    NotifyPropertyChanged("TrackedClientID");
                }
            }
        }

        private string m_TrackedID;
        public string TrackedID
        {
            get { return m_TrackedID; }
            set
            {
                if (m_TrackedID != value)
                {
                    m_TrackedID = value;
                    NotifyPropertyChanged("TrackedID");
                }
            }
        }

        /// <summary>
        /// Like any bool field, GenerateFile starts false until set.
        /// </summary>
        private bool m_GenerateFile;
        public bool GenerateFile
        {
            get { return m_GenerateFile; }
            set
            {
                if (m_GenerateFile != value)
                {
                    m_GenerateFile = value;
                    this.NotifyPropertyChanged("GenerateFile");
                }
            }
        }
        /// <summary>
        /// Null means no mapping id. Setting null over null notifies nothing, because the lifted !=
        /// treats two nulls as equal.
        /// </summary>
        private int? m_MappingId;
        public int? MappingId
        {
            get { return m_MappingId; }
            set
            {
                if (m_MappingId != value)
                {
                    m_MappingId = value;
                    NotifyPropertyChanged("MappingId");
                }
            }
        }

        /// <summary>
        /// The three expense codes are auto-properties, so changing them notifies no listener,
        /// unlike the properties around them.
        /// </summary>
        public string ExpCodeHST { get; set; }

        public string ExpCodePST { get; set; }

        public string ExpCodeGST { get; set; }

        /// <summary>
        /// The medical fields are free strings, each notifying only on a real change; nothing here
        /// checks their format.
        /// </summary>
        private string m_MedicalRefNumber;
        public string MedicalRefNumber
        {
            get { return m_MedicalRefNumber; }
            set
            {
                if (m_MedicalRefNumber != value)
                {
                    m_MedicalRefNumber = value;
                    NotifyPropertyChanged("MedicalRefNumber");
                }
            }
        }

        private string m_MedicalOfficer;
        public string MedicalOfficer
        {
            get { return m_MedicalOfficer; }
            set
            {
                if (m_MedicalOfficer != value)
                {
                    m_MedicalOfficer = value;
                    NotifyPropertyChanged("MedicalOfficer");
                }
            }
        }

        private string m_MedicalProvince;
        public string MedicalProvince
        {
            get { return m_MedicalProvince; }
            set
            {
                if (m_MedicalProvince != value)
                {
                    m_MedicalProvince = value;
                    NotifyPropertyChanged("MedicalProvince");
                }
            }
        }

        private string m_MedicalMedecin;
        public string MedicalMedecin
        {
            get { return m_MedicalMedecin; }
            set
            {
                if (m_MedicalMedecin != value)
                {
                    m_MedicalMedecin = value;
                    NotifyPropertyChanged("MedicalMedecin");
                }
            }
        }

        private string m_MedicalPatient;
        public string MedicalPatient
        {
            get { return m_MedicalPatient; }
            set
            {
                if (m_MedicalPatient != value)
                {
                    m_MedicalPatient = value;
                    NotifyPropertyChanged("MedicalPatient");
                }
            }
        }

        private string m_MedicalTypeMandat;
        public string MedicalTypeMandat
        {
            get { return m_MedicalTypeMandat; }
            set
            {
                if (m_MedicalTypeMandat != value)
                {
                    m_MedicalTypeMandat = value;
                    NotifyPropertyChanged("MedicalTypeMandat");
                }
            }
        }

        /// <summary>
        /// Each stage end date is nullable. The lifted != compares both date and time, so moving a
        /// date by one second counts as a change, while null to null does not. Nothing here orders
        /// the four dates.
        /// </summary>
        private DateTime? m_EndStage1;
        public DateTime? EndStage1
        {
            get { return m_EndStage1; }
            set
            {
                if (m_EndStage1 != value)
                {
                    m_EndStage1 = value;
                    NotifyPropertyChanged("EndStage1");
                }
            }
        }

        private DateTime? m_EndStage2;
        public DateTime? EndStage2
        {
            get { return m_EndStage2; }
            set
            {
                if (m_EndStage2 != value)
                {
                    m_EndStage2 = value;
                    NotifyPropertyChanged("EndStage2");
                }
            }
        }

        private DateTime? m_EndStage3;
        public DateTime? EndStage3
        {
            get { return m_EndStage3; }
            set
            {
                if (m_EndStage3 != value)
                {
                    m_EndStage3 = value;
                    NotifyPropertyChanged("EndStage3");
                }
            }
        }

        private DateTime? m_EndStage4;
        public DateTime? EndStage4
        {
            get { return m_EndStage4; }
            set
            {
                if (m_EndStage4 != value)
                {
                    m_EndStage4 = value;
                    NotifyPropertyChanged("EndStage4");
                }
            }
        }

        private string m_MLCNumber;
        public string MLCNumber
        {
            get { return m_MLCNumber; }
            set
            {
                if (m_MLCNumber != value)
                {
                    m_MLCNumber = value;
                    NotifyPropertyChanged("MLCNumber");
                }
            }
        }

        /// <summary>
        /// TrackedOfficeID is kept apart from the other tracked ids but follows the same
        /// compare-then-notify pattern.
        /// </summary>
        private string m_TrackedOfficeID;
        public string TrackedOfficeID
        {
            get { return m_TrackedOfficeID; }
            set
            {
                if (m_TrackedOfficeID != value)
                {
                    m_TrackedOfficeID = value;
                    NotifyPropertyChanged("TrackedOfficeID");
                }
            }
        }

        /// <summary>
        /// A Tracker matches a constant only by its exact value, and the values differ from the
        /// constant names: c_TrackerTyMetrixXml holds "TyMetricXml". Versioned variants such as
        /// "TyMetricXml 2.1" or "Serengeti BI v1" are separate values and don't match their base
        /// name.
        /// </summary>
        public const string c_TrackerSerengeti = "Serengeti";
        public const string c_TrackerSerengetiBIv1 = "Serengeti BI v1";
        public const string c_TrackerTyMetrixXml = "TyMetricXml";
        public const string c_TrackerTyMetrixTaxExpenseXml = "TyMetricXml-TaxExpense";
        public const string c_TrackerTyMetrixXml21 = "TyMetricXml 2.1";
        public const string c_TrackerTyMetrixWoltersKluwerXml21 = "TyMetricXml-WoltersKluwer 2.1";

        /// <summary>
        /// The 98-series names, such as "TyMetrix98B" or "CSC98B", form a second group.
        /// c_Allegiant98 lacks the c_Tracker prefix but holds a value of the same form.
        /// </summary>
        public const string c_TrackerTyMetrix98 = "TyMetrix98B";
        public const string c_TrackerTyMetrix98BIv2 = "TyMetrix98BI v2";
        public const string c_TrackerCollaborati98 = "Collaborati98B";
        public const string c_TrackerCSC98 = "CSC98B";
        public const string c_Allegiant98 = "Allegiant98B";
        public const string c_TrackerBottomLine98 = "BottomLine98B";
        public const string c_TrackerMedicalEISV7 = "Medical-EISV7";
    }

    /// <summary>
    /// The factory passes its base a lambda that builds a fresh LEDESParamsMetaData each time it is
    /// called.
    /// </summary>
    public class LEDESParamsMetaDataFactory : MetaDataFactoryRegister<LEDESParamsMetaData>
    {
        public LEDESParamsMetaDataFactory() : base(() => new LEDESParamsMetaData()) { }
    }
}
