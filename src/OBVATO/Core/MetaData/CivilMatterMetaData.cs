/*
 * Holds the metadata fields of a civil matter, and each property raises NotifyPropertyChanged only
 * when the new value differs from the stored one. ToNote turns the fields that are set into
 * labeled lines of text. CivilMetadataFactory hands its base class a delegate that builds a fresh,
 * empty instance.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class CivilMatterBaseMetaData : MatterTypeBaseMetaData, ICourtNumberMetaData
    {
        /// <summary>
        /// Starts null, and ToNote skips it while it is null or empty.
        /// </summary>
        private string m_CourtNumber;
        private string m_Juridiction;
        /// <summary>
        /// Stored and notified like the other fields, but ToNote never writes it.
        /// </summary>
        private bool m_DisableNumberValidation = false;
        /// <summary>
        /// Every nullable date here starts null, and ToNote writes a date line only once a value is
        /// set.
        /// </summary>
        private DateTime? m_SignificationDate = null;  // signification
        private DateTime? m_PrescriptionDate = null; // prescription
        private DateTime? m_EventDate = null; // date de l'événement
        private string m_EventLocation = null; // lieu de l'événement
        private bool m_IsInvestigated = false; // Est-ce qu'il y a eu une enquête?
        private DateTime? m_ReceptionDate = null; // date de reception
        private DateTime? m_AppealDate = null; // fin d'appel
        /// <summary>
        /// The decimals start at 0m, and ToNote omits any amount equal to zero, so a zero that was
        /// set explicitly looks the same as one never set.
        /// </summary>
        private decimal m_AppealAmount = 0m; // appel montant
        private decimal m_RiskOfLoss = 0m;  // risque de perte
        private decimal m_SettlementAmount = 0m;  // montant payé

        #region "Properties"

            public string CourtNumber
            {
                get
                {
                    return m_CourtNumber;
                }
                set
                {
                    // String != compares content ordinally, so a case-only change such as "abc" to
                    // "ABC" still stores the value and notifies.
                    if (m_CourtNumber != value)
                    {
                        m_CourtNumber = value;
                        // The notification names the property by a string literal, so a rename
                        // must update the literal too, or listeners watching the new name get
                        // nothing.
                        NotifyPropertyChanged("CourtNumber");
                    }
                }
            }

            public string Juridiction
            {
                get
                {
                    // An unset field reads as string.Empty, so readers never get null.
                    if (m_Juridiction != null)
                        return m_Juridiction;

                    return string.Empty;
                }
                set
                {
                    // The setter compares the raw field, not the getter: assigning "" while the
                    // field is null stores "" and raises a notification.
                    if (m_Juridiction != value)
                    {
                        m_Juridiction = value;
                        NotifyPropertyChanged("Juridiction");
                    }
                }
            }

            public bool DisableNumberValidation
            {
                get
                {
                    return m_DisableNumberValidation;
                }
                set
                {
                    // This class only stores the flag; nothing in it reads the value.
                    if (m_DisableNumberValidation != value)
                    {
                        m_DisableNumberValidation = value;
                        NotifyPropertyChanged("DisableNumberValidation");
                    }
                }
            }
            
            public DateTime? SignificationDate
            {
                get
                {
                    return this.m_SignificationDate;
                }
                set
                {
                    var localDate = this.m_SignificationDate;
                    var value2 = value;
                    // True when exactly one side has a value, or when both have values that
                    // differ; null to null, or a value to an equal value, does nothing.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_SignificationDate = value;
                        NotifyPropertyChanged("SignificationDate");
                    }
                }
            }

            public DateTime? PrescriptionDate
            {
                get
                {
                    return this.m_PrescriptionDate;
                }
                set
                {
                    var localDate = this.m_PrescriptionDate;
                    var value2 = value;
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_PrescriptionDate = value;
                        NotifyPropertyChanged("PrescriptionDate");
                    }
                }
            }

            public DateTime? EventDate
            {
                get
                {
                    return this.m_EventDate;
                }
                set
                {
                    var localDate = this.m_EventDate;
                    var value2 = value;
                    // This gives the same result as the lifted comparison m_EventDate != value.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_EventDate = value;
                        NotifyPropertyChanged("EventDate");
                    }
                }
            }

            public string EventLocation
            {
                get
                {
                    return m_EventLocation;
                }
                set
                {
                    if (m_EventLocation != value)
                    {
                        m_EventLocation = value;
                        NotifyPropertyChanged("EventLocation");
                    }
                }
            }
            
            public bool IsInvestigated
            {
                get
                {
                    return m_IsInvestigated;
                }
                set
                {
                    if (m_IsInvestigated != value)
                    {
                        m_IsInvestigated = value;
                        NotifyPropertyChanged("IsInvestigated");
                    }
                }
            }
             
            public DateTime? ReceptionDate
            {
                get
                {
                    return this.m_ReceptionDate;
                }
                set
                {
                    var localDate = this.m_ReceptionDate;
                    var value2 = value;
                    // DateTime equality compares ticks only, so assigning a value that differs
                    // from the stored one only in DateTimeKind counts as no change and is not
                    // stored.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_ReceptionDate = value;
                        NotifyPropertyChanged("ReceptionDate");
                    }
                }
            }
            
            public DateTime? AppealDate
            {
                get
                {
                    return this.m_AppealDate;
                }
                set
                {
                    var localDate = this.m_AppealDate;
                    var value2 = value;
                    // The time of day counts here: the same calendar day at another hour is a
                    // change.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_AppealDate = value;
                        NotifyPropertyChanged("AppealDate");
                    }
                }
            }
            
            public decimal AppealAmount
            {
                get
                {
                    return m_AppealAmount;
                }
                set
                {
                    // Decimal equality ignores scale: setting 1.00m over a stored 1.0m is no
                    // change, so 1.0m is kept and its scale appears in ToNote output.
                    if (m_AppealAmount != value)
                    {
                        m_AppealAmount = value;
                        NotifyPropertyChanged("AppealAmount");
                    }
                }
            }
            
            public decimal RiskOfLoss
            {
                get
                {
                    return m_RiskOfLoss;
                }
                set
                {
                    if (m_RiskOfLoss != value)
                    {
                        // No range check is made; a negative value is stored, and ToNote prints it
                        // because it is non-zero.
                        m_RiskOfLoss = value;
                        NotifyPropertyChanged("RiskOfLoss");
                    }
                }
            }

            public decimal SettlementAmount
            {
                get
                {
                    return m_SettlementAmount;
                }
                set
                {
                    if (m_SettlementAmount != value)
                    {
                        m_SettlementAmount = value;
                        NotifyPropertyChanged("SettlementAmount");
                    }
                }
            }

        #endregion


        public override string ToNote()
        {
            string text = string.Empty;

            // Lines are appended in this fixed order, and each ends with Environment.NewLine,
            // including the last; when nothing is set, the result is an empty string.
            if (!string.IsNullOrEmpty(CourtNumber))
                text += CoreStrings.TxtCourtNumber + ": " + CourtNumber + Environment.NewLine;

            if (!string.IsNullOrEmpty(Juridiction))
                text += CoreStrings.TxtJuridiction + ": " + Juridiction + Environment.NewLine;
            
            // The nullable date is concatenated, so its text comes from DateTime.ToString under
            // the current culture, time of day included.
            if (SignificationDate != null)
                text += CoreStrings.TxtSignificationDate + ": " + SignificationDate + Environment.NewLine;

            if (PrescriptionDate != null)
                text += CoreStrings.TxtPrescriptionDate + ": " + PrescriptionDate + Environment.NewLine;

            if (EventDate != null)
                text += CoreStrings.TxtEventDate + ": " + EventDate + Environment.NewLine;

            if (!string.IsNullOrEmpty(EventLocation))
                text += CoreStrings.TxtEventLocation + ": " + EventLocation + Environment.NewLine;
            
            // Only the label is written, without ": ", and nothing at all is written when the flag
            // is false.
            if (IsInvestigated)
                text += CoreStrings.TxtIsInvestigated + Environment.NewLine;

            if (ReceptionDate != null)
                text += CoreStrings.TxtReceptionDate + ": " + ReceptionDate + Environment.NewLine;

            if (AppealDate != null)
                text += CoreStrings.TxtAppealDate + ": " + AppealDate + Environment.NewLine;

            // Amounts also use current-culture decimal text; with RiskOfLoss at 1500.50m, that
            // line is the TxtRiskOfLoss text, ": ", and then 1500.50 with the local decimal
            // separator.
            if (AppealAmount != 0)
                text += CoreStrings.TxtAppealAmount + ": " + AppealAmount + Environment.NewLine;

            if (RiskOfLoss != 0)
                text += CoreStrings.TxtRiskOfLoss + ": " + RiskOfLoss + Environment.NewLine;

            if (SettlementAmount != 0)
                text += CoreStrings.TxtSettlementAmount + ": " + SettlementAmount + Environment.NewLine;

            return text;
        }
    }

    public class CivilMetadataFactory : MetaDataFactoryRegister<CivilMatterBaseMetaData>
    {
        public CivilMetadataFactory()
            : base(delegate
            {
                // The delegate returns a new instance on each invocation, so no two callers share
                // one.
                return new CivilMatterBaseMetaData();
            })
        {

        }
    }
}
