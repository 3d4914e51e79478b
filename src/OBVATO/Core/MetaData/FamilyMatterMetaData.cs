/*
 * Holds family-matter metadata: a court number, a jurisdiction and a set of nullable dates, and
 * each property notifies listeners only when its value really changes. ToNote lists the fields
 * that are set as labeled lines, and FamilyMetadataFactory gives its base class a delegate that
 * creates an empty instance.
 */
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class FamilyMatterBaseMetaData : MatterTypeBaseMetaData, ICourtNumberMetaData
    {
        /// <summary>
        /// Null until set; ToNote skips it while it is null or empty.
        /// </summary>
        private string m_CourtNumber;
        /// <summary>
        /// Left null by default; the getter turns null into string.Empty.
        /// </summary>
        private string m_Juridiction;
        /// <summary>
        /// Stored and notified, but not part of the ToNote output.
        /// </summary>
        private bool m_DisableNumberValidation = false;
        private DateTime? m_SignificationDate = null;  // signification
        private DateTime? m_PrescriptionDate = null; // prescription
        /// <summary>
        /// All six dates start null and appear in ToNote only after they are given a value.
        /// </summary>
        private DateTime? m_WeddingDate = null; //date de mariage
        private DateTime? m_DivorceDate = null;    //date de divorce
        private DateTime? m_AdoptionDate = null;    //date d'adoption
        private DateTime? m_JudgmentChildSupportDate = null; // date de jugement concernant la pension alimentaire

        #region "Properties"

            public string CourtNumber
            {
                get
                {
                    return m_CourtNumber;
                }
                set
                {
                    // The comparison is by ordinal content: reassigning an equal string raises
                    // nothing, but a case-only change does.
                    if (m_CourtNumber != value)
                    {
                        m_CourtNumber = value;
                        NotifyPropertyChanged("CourtNumber");
                    }
                }
            }

            public string Juridiction
            {
                get
                {
                    // Reading never yields null, so callers can concatenate or compare the value
                    // without a null check.
                    if (m_Juridiction != null)
                        return m_Juridiction;

                    return string.Empty;
                }
                set
                {
                    // Compares against the raw field, not the getter, so assigning "" over a null
                    // field is a change and notifies.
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
                    // Notifies when one side is null and the other is not, or when both hold
                    // different values; null to null stays silent.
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

            public DateTime? WeddingDate
            {
                get
                {
                    return this.m_WeddingDate;
                }
                set
                {
                    var localDate = this.m_WeddingDate;
                    var value2 = value;
                    // This is equivalent to the lifted comparison m_WeddingDate != value.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_WeddingDate = value;
                        NotifyPropertyChanged("WeddingDate");
                    }
                }
            }

            public DateTime? DivorceDate
            {
                get
                {
                    return this.m_DivorceDate;
                }
                set
                {
                    var localDate = this.m_DivorceDate;
                    var value2 = value;
                    // Equality compares ticks only, so a value that differs from the stored one
                    // only in DateTimeKind is treated as unchanged and is not stored.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_DivorceDate = value;
                        NotifyPropertyChanged("DivorceDate");
                    }
                }
            }

            public DateTime? AdoptionDate
            {
                get
                {
                    return this.m_AdoptionDate;
                }
                set
                {
                    var localDate = this.m_AdoptionDate;
                    var value2 = value;
                    // The time of day counts: the same calendar day at another hour is a change.
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_AdoptionDate = value;
                        NotifyPropertyChanged("AdoptionDate");
                    }
                }
            }

            public DateTime? JudgmentChildSupportDate
            {
                get
                {
                    return this.m_JudgmentChildSupportDate;
                }
                set
                {
                    var localDate = this.m_JudgmentChildSupportDate;
                    var value2 = value;
                    if (localDate.HasValue != value2.HasValue || (localDate.HasValue ? (localDate.GetValueOrDefault() != value2.GetValueOrDefault()) : false))
                    {
                        m_JudgmentChildSupportDate = value;
                        // This string must match the property name; after a rename, listeners of
                        // the new name would receive nothing.
                        NotifyPropertyChanged("JudgmentChildSupportDate");
                    }
                }
            }
       

        #endregion

        public override string ToNote()
        {
            string text = string.Empty;

            // Lines are appended in this fixed order, each ending with Environment.NewLine; with
            // nothing set, the result is an empty string, not null.
            if (!string.IsNullOrEmpty(CourtNumber))
                text += CoreStrings.TxtCourtNumber + ": " + CourtNumber + Environment.NewLine;

            if (!string.IsNullOrEmpty(Juridiction))
                text += CoreStrings.TxtJuridiction + ": " + Juridiction + Environment.NewLine;
            
            if (SignificationDate != null)
                text += CoreStrings.TxtSignificationDate + ": " + SignificationDate + Environment.NewLine;

            if (PrescriptionDate != null)
                text += CoreStrings.TxtPrescriptionDate + ": " + PrescriptionDate + Environment.NewLine;

            // Dates become text through DateTime.ToString under the current culture, so each line
            // carries both the date and the time.
            if (WeddingDate != null)
                text += CoreStrings.TxtWeddingDate + ": " + WeddingDate + Environment.NewLine;

            if (DivorceDate != null)
                text += CoreStrings.TxtDivorceDate + ": " + DivorceDate + Environment.NewLine;

            if (AdoptionDate != null)
                text += CoreStrings.TxtAdoptionDate + ": " + AdoptionDate + Environment.NewLine;

            // With only CourtNumber "X" and WeddingDate set, the note has two lines: the
            // TxtCourtNumber text followed by ": X", then the TxtWeddingDate text with the date.
            if (JudgmentChildSupportDate != null)
                text += CoreStrings.TxtJudgmentChildSupportDate + ": " + JudgmentChildSupportDate + Environment.NewLine;

            return text;
        }
    }

    public class FamilyMetadataFactory : MetaDataFactoryRegister<FamilyMatterBaseMetaData>
    {
        public FamilyMetadataFactory()
            : base(delegate
            {
                // Returns a new instance on every invocation, with all fields at their defaults.
                return new FamilyMatterBaseMetaData();
            })
        {

        }
    }
}
