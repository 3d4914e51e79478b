/*
 * Holds a criminal matter's court number, jurisdiction, dates, place, investigation flag and loss
 * risk as properties that notify when their value changes. ToNote turns the filled values into
 * note text. CriminalMetadataFactory hands its base a delegate that builds new instances.
 */
using System;

namespace OBVATO.Core.MetaData
{
    /// <summary>
    /// Deriving from MatterTypeBaseMetaData obliges it to supply ToNote, found below.
    /// </summary>
    public class CriminalMatterBaseMetaData : MatterTypeBaseMetaData, ICourtNumberMetaData
    {
        private string m_CourtNumber;
        public string CourtNumber
        {
            get { return m_CourtNumber; }
            set
            {
                if (m_CourtNumber != value)
                {
                    m_CourtNumber = value;
                    NotifyPropertyChanged("CourtNumber");
                }
            }
        }

        private string m_Juridiction;
        public string Juridiction
        {
            // Null reads as an empty string, so ToNote and callers never see null. The setter
            // compares the raw field, so setting an empty string over null counts as a change and
            // notifies.
            get { return m_Juridiction ?? string.Empty; }
            set
            {
                if (m_Juridiction != value)
                {
                    m_Juridiction = value;
                    NotifyPropertyChanged("Juridiction");
                }
            }
        }

        private bool m_DisableNumberValidation;
        public bool DisableNumberValidation
        {
            get { return m_DisableNumberValidation; }
            set
            {
                if (m_DisableNumberValidation != value)
                {
                    m_DisableNumberValidation = value;
                    NotifyPropertyChanged("DisableNumberValidation");
                }
            }
        }

        private DateTime? m_SignificationDate;
        public DateTime? SignificationDate
        {
            get { return m_SignificationDate; }
            set
            {
                // Lifted comparison on DateTime?: the whole value, time of day included, must
                // match for no notice to be raised.
                if (m_SignificationDate != value)
                {
                    m_SignificationDate = value;
                    NotifyPropertyChanged("SignificationDate");
                }
            }
        }

        private DateTime? m_PrescriptionDate;
        public DateTime? PrescriptionDate
        {
            get { return m_PrescriptionDate; }
            set
            {
                if (m_PrescriptionDate != value)
                {
                    m_PrescriptionDate = value;
                    NotifyPropertyChanged("PrescriptionDate");
                }
            }
        }

        private DateTime? m_EventDate;
        public DateTime? EventDate
        {
            get { return m_EventDate; }
            set
            {
                if (m_EventDate != value)
                {
                    m_EventDate = value;
                    NotifyPropertyChanged("EventDate");
                }
            }
        }

        private string m_EventLocation;
        public string EventLocation
        {
            get { return m_EventLocation; }
            set
            {
                if (m_EventLocation != value)
                {
                    m_EventLocation = value;
                    NotifyPropertyChanged("EventLocation");
                }
            }
        }

        private bool m_IsInvestigated;
        public bool IsInvestigated
        {
            get { return m_IsInvestigated; }
            set
            {
                if (m_IsInvestigated != value)
                {
                    m_IsInvestigated = value;
                    NotifyPropertyChanged("IsInvestigated");
                }
            }
        }

        private decimal m_RiskOfLoss;
        public decimal RiskOfLoss
        {
            get { return m_RiskOfLoss; }
            set
            {
                if (m_RiskOfLoss != value)
                {
                    m_RiskOfLoss = value;
                    NotifyPropertyChanged("RiskOfLoss");
                }
            }
        }

        /// <summary>
        /// Appends one line per filled value in a fixed order, each led by a CoreStrings label and
        /// ended by Environment.NewLine. With nothing filled the result is an empty string.
        /// Example: CourtNumber "12-3" and RiskOfLoss 2.5 alone give the court label, ": 12-3" and
        /// a newline, then the risk label, ": 2.5" and a newline.
        /// </summary>
        public override string ToNote()
        {
            var strResult = string.Empty;
            if (!string.IsNullOrEmpty(CourtNumber))
                strResult += CoreStrings.TxtCourtNumber + ": " + CourtNumber + Environment.NewLine;
            if (!string.IsNullOrEmpty(Juridiction))
                strResult += CoreStrings.TxtJuridiction + ": " + Juridiction + Environment.NewLine;
            // Concatenation formats the date with DateTime's default ToString in the current
            // culture, so the line includes a time of day.
            if (SignificationDate != null)
                strResult += CoreStrings.TxtSignificationDate + ": " + SignificationDate + Environment.NewLine;
            if (PrescriptionDate != null)
                strResult += CoreStrings.TxtPrescriptionDate + ": " + PrescriptionDate + Environment.NewLine;
            if (EventDate != null)
                strResult += CoreStrings.TxtEventDate + ": " + EventDate + Environment.NewLine;
            if (!string.IsNullOrEmpty(EventLocation))
                strResult += CoreStrings.TxtEventLocation + ": " + EventLocation + Environment.NewLine;
            // A true flag writes only its label, with no value; false leaves no line.
            if (IsInvestigated)
                strResult += CoreStrings.TxtIsInvestigated + Environment.NewLine;
            // Zero is treated as unset, so a risk of exactly 0 never appears, while negative
            // values do.
            if (RiskOfLoss != 0)
                strResult += CoreStrings.TxtRiskOfLoss + ": " + RiskOfLoss + Environment.NewLine;
            return strResult;
        }
    }

    /// <summary>
    /// Hands its base a delegate that builds a new, empty instance on each call.
    /// </summary>
    public class CriminalMetadataFactory : MetaDataFactoryRegister<CriminalMatterBaseMetaData>
    {
        public CriminalMetadataFactory()
            : base(() => new CriminalMatterBaseMetaData())
        { }
    }
}
