/*
 * Exposes the family-matter metadata (court number, jurisdiction and several family dates) to
 * bound views, reading and writing through a lazily cast FamilyMatterBaseMetaData. Every setter
 * writes only when that metadata exists and the new value differs from the stored one, then raises
 * a change notification; getters fall back to an empty string or null. The jurisdiction name is
 * derived from the judicial district model when number validation is on and a district exists.
 * AttachData re-announces every property after the base attaches data, and DetachData drops the
 * cached cast so later reads use the newly attached metadata.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// View model for family matters; the jurisdiction name follows the judicial district the same
    /// way as in the criminal model.
    /// </summary>
    public class FamilyMatterModel : MatterModel
    {
        /// <summary>
        /// Null means either not yet cast or the cast failed; read it through FamilyMatterMetaData
        /// rather than directly.
        /// </summary>
        private FamilyMatterBaseMetaData m_FamilyMatterMetaData;

        /// <summary>
        /// No metadata work happens here; the cast is deferred until the first property read.
        /// </summary>
        public FamilyMatterModel(Matter matter) : base(matter)
        {
        }

        #region Metadata

        public string CourtNumber
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.CourtNumber;
                }
                return string.Empty;
            }
            set
            {
                // With no family metadata the assigned value is dropped and no notification fires.
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.CourtNumber != value)
                {
                    FamilyMatterMetaData.CourtNumber = value;
                    NotifyPropertyChanged("CourtNumber");
                    // A new court number may change the district, so the jurisdiction name and its
                    // read-only flag are announced too.
                    NotifyPropertyChanged("JuridictionName");
                    NotifyPropertyChanged("IsJurisdictionNameReadOnly");
                }
            }
        }

        public string JuridictionName
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    // With number validation on and a district model present, the name comes from
                    // the district rather than metadata.
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly)
                    {
                        if (JuridicialDistrictModel != null)
                        {
                            return JuridicialDistrictModel.JurisdictionName;
                        }
                        
                        // Unreachable in practice, since the read-only flag is true only when the
                        // district model exists.
                        return string.Empty;
                    }

                    // Reached when validation is disabled or no district model exists; the stored
                    // value is returned as is, with no empty-string fallback.
                    return FamilyMatterMetaData.Juridiction;
                }
                return string.Empty;
            }
            set
            {
                // Example: stored "A", district "B", validation on. Assigning "B" differs from the
                // stored "A", so "B" is stored. Assigning "A" matches the stored value, so nothing
                // changes and the view keeps showing "B" over a stored "A".
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.Juridiction != value)
                {
                    // In read-only mode the district's name is stored and the incoming value is
                    // ignored.
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly && JuridicialDistrictModel != null)
                    {
                        FamilyMatterMetaData.Juridiction = JuridicialDistrictModel.JurisdictionName;
                    }
                    else
                    {
                        FamilyMatterMetaData.Juridiction = value;
                    }
                    
                    // Raised whenever the guard passes, even when the read-only branch writes back
                    // a value already stored, e.g. stored and district both "B" with "C" assigned.
                    NotifyPropertyChanged("CourtNumber");
                    NotifyPropertyChanged("JuridictionName");
                    NotifyPropertyChanged("IsJurisdictionNameReadOnly");
                }
            }
        }

        /// <summary>
        /// Depends only on whether a district model exists; DisableNumberValidation is checked by
        /// the callers.
        /// </summary>
        public bool IsJurisdictionNameReadOnly
        {
            get
            {
                if (JuridicialDistrictModel == null)
                {
                    return false;
                }
                
                // Stays true while a district model exists, even when DisableNumberValidation
                // makes the getter and setter use the metadata value.
                return true;
            }
        }

        public DateTime? SignificationDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.SignificationDate;
                }
                // Null here stands both for missing metadata and for a stored empty date.
                return default(DateTime?);
            }
            set
            {
                // Lifted != on DateTime? treats two nulls as equal, so clearing an already empty
                // date raises no notification, while null against a date counts as a change.
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.SignificationDate != value)
                {
                    FamilyMatterMetaData.SignificationDate = value;
                    NotifyPropertyChanged("SignificationDate");
                }
            }
        }

        public DateTime? PrescriptionDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.PrescriptionDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.PrescriptionDate != value)
                {
                    FamilyMatterMetaData.PrescriptionDate = value;
                    NotifyPropertyChanged("PrescriptionDate");
                }
            }
        }

        /// <summary>
        /// No ordering is enforced between this, DivorceDate and AdoptionDate; each date is stored
        /// independently.
        /// </summary>
        public DateTime? WeddingDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.WeddingDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.WeddingDate != value)
                {
                    FamilyMatterMetaData.WeddingDate = value;
                    NotifyPropertyChanged("WeddingDate");
                }
            }
        }

        /// <summary>
        /// Assigning a divorce date does not touch WeddingDate or raise its notification.
        /// </summary>
        public DateTime? DivorceDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.DivorceDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.DivorceDate != value)
                {
                    FamilyMatterMetaData.DivorceDate = value;
                    NotifyPropertyChanged("DivorceDate");
                }
            }
        }

        public DateTime? AdoptionDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.AdoptionDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.AdoptionDate != value)
                {
                    FamilyMatterMetaData.AdoptionDate = value;
                    NotifyPropertyChanged("AdoptionDate");
                }
            }
        }

        /// <summary>
        /// Follows the same guard-write-notify pattern as the other dates, with its own
        /// notification name.
        /// </summary>
        public DateTime? JudgmentChildSupportDate
        {
            get
            {
                if (FamilyMatterMetaData != null)
                {
                    return FamilyMatterMetaData.JudgmentChildSupportDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (FamilyMatterMetaData != null && FamilyMatterMetaData.JudgmentChildSupportDate != value)
                {
                    FamilyMatterMetaData.JudgmentChildSupportDate = value;
                    NotifyPropertyChanged("JudgmentChildSupportDate");
                }
            }
        }

        /// <summary>
        /// Cached once the cast succeeds; a failed cast is retried on each access.
        /// </summary>
        protected FamilyMatterBaseMetaData FamilyMatterMetaData
        {
            get
            {
                if (m_FamilyMatterMetaData == null)
                {
                    // The as cast yields null rather than throwing when MetaData is another type
                    // or null, which the property getters rely on.
                    m_FamilyMatterMetaData = MetaData as FamilyMatterBaseMetaData;
                }
                return m_FamilyMatterMetaData;
            }
        }

        #endregion

        #region Override Method

        protected override void AttachData()
        {
            // Base attach first so metadata is in place before the views re-read.
            base.AttachData();

            // These three are announced together, as in the CourtNumber and JuridictionName
            // setters, so a view refreshes the court number, name and read-only flag as one group.
            NotifyPropertyChanged("CourtNumber");
            NotifyPropertyChanged("JuridictionName");
            NotifyPropertyChanged("IsJurisdictionNameReadOnly");
            NotifyPropertyChanged("SignificationDate");
            NotifyPropertyChanged("PrescriptionDate");
            // JudgmentChildSupportDate is announced here too, so a view bound to it is told
            // when new data is attached.
            NotifyPropertyChanged("JudgmentChildSupportDate");
            NotifyPropertyChanged("WeddingDate");
            NotifyPropertyChanged("DivorceDate");
            NotifyPropertyChanged("AdoptionDate");
        }

        protected override void DetachData()
        {
            // The base detach runs before the cache is cleared; until the next AttachData, any
            // read re-casts whatever MetaData returns at that moment.
            base.DetachData();

            // Clears the cache so the next attach casts the metadata of the new matter.
            m_FamilyMatterMetaData = null;
        }

        /// <summary>
        /// Only forwards to the base; no family-specific validation rules are added here.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        #endregion Override Method
    }
}
