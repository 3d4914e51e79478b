/*
 * Exposes the criminal-matter fields of a matter's metadata as properties on top of MatterModel:
 * court number, jurisdiction, signification, prescription and event dates, event location, the
 * investigation flag and risk of loss. Each property reads and writes through
 * CriminalMatterMetaData, a cast of the base MetaData that is cached until DetachData clears it.
 * When the metadata is not of the criminal type, getters return empty or default values and
 * setters do nothing. Setters write and call NotifyPropertyChanged only when the new value differs
 * from the stored one. The jurisdiction name comes from JuridicialDistrictModel whenever that
 * model exists and DisableNumberValidation is false.
 */
using System;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    public class CriminalMatterModel : MatterModel
    {
        /// <summary>
        /// Cached result of casting MetaData; it is null before the first access and whenever
        /// MetaData is not a CriminalMatterBaseMetaData.
        /// </summary>
        private CriminalMatterBaseMetaData m_CriminalMatterMetaData;

        public CriminalMatterModel(Matter matter) : base(matter)
        {
        }

        #region Metadata

        /// <summary>
        /// string.Empty is returned only when there is no criminal metadata; a null stored in the
        /// metadata is returned as is.
        /// </summary>
        public string CourtNumber
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.CourtNumber;
                }
                return string.Empty;
            }
            set
            {
                // Both guards gate the write: with no criminal metadata the assignment is silently
                // dropped, and an equal string (ordinal comparison, so case counts) writes and
                // notifies nothing.
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.CourtNumber != value)
                {
                    CriminalMatterMetaData.CourtNumber = value;
                    NotifyPropertyChanged("CourtNumber");
                }
            }
        }

        /// <summary>
        /// While DisableNumberValidation is false and a district model exists, the name shown is
        /// the district model's JurisdictionName, not the stored Juridiction.
        /// </summary>
        public string JuridictionName
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly)
                    {
                        if (JuridicialDistrictModel != null)
                        {
                            return JuridicialDistrictModel.JurisdictionName;
                        }
                        
                        return string.Empty;
                    }

                    return CriminalMatterMetaData.Juridiction;
                }
                return string.Empty;
            }
            set
            {
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.Juridiction != value)
                {
                    // In the same read-only case the stored value is overwritten with the
                    // district's name and the incoming value is ignored. The change check above
                    // compares against the incoming value, so any differing assignment still leads
                    // to this overwrite and the notifications below.
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly && JuridicialDistrictModel != null)
                    {
                        CriminalMatterMetaData.Juridiction = JuridicialDistrictModel.JurisdictionName;
                    }
                    else
                    {
                        CriminalMatterMetaData.Juridiction = value;
                    }
                    
                    NotifyPropertyChanged("CourtNumber");
                    NotifyPropertyChanged("JuridictionName");
                    NotifyPropertyChanged("IsJurisdictionNameReadOnly");
                }
            }
        }

        /// <summary>
        /// True exactly when a JuridicialDistrictModel is present; it does not look at
        /// DisableNumberValidation, so the getter and setter above test both.
        /// </summary>
        public bool IsJurisdictionNameReadOnly
        {
            get
            {
                if (JuridicialDistrictModel == null)
                {
                    return false;
                }
                
                return true;
            }
        }

        public DateTime? SignificationDate
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.SignificationDate;
                }
                return default(DateTime?);
            }
            set
            {
                // DateTime? comparison is lifted: null against null counts as equal and null
                // against any date as different, so clearing an already empty date writes and
                // notifies nothing.
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.SignificationDate != value)
                {
                    CriminalMatterMetaData.SignificationDate = value;
                    NotifyPropertyChanged("SignificationDate");
                }
            }
        }

        public DateTime? PrescriptionDate
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.PrescriptionDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.PrescriptionDate != value)
                {
                    CriminalMatterMetaData.PrescriptionDate = value;
                    NotifyPropertyChanged("PrescriptionDate");
                }
            }
        }

        public DateTime? EventDate
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.EventDate;
                }
                return default(DateTime?);
            }
            set
            {
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.EventDate != value)
                {
                    CriminalMatterMetaData.EventDate = value;
                    NotifyPropertyChanged("EventDate");
                }
            }
        }

        public string EventLocation
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.EventLocation;
                }
                return string.Empty;
            }
            set
            {
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.EventLocation != value)
                {
                    CriminalMatterMetaData.EventLocation = value;
                    NotifyPropertyChanged("EventLocation");
                }
            }
        }

        public bool IsInvestigated
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.IsInvestigated;
                }
                return false;
            }
            set
            {
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.IsInvestigated != value)
                {
                    CriminalMatterMetaData.IsInvestigated = value;
                    NotifyPropertyChanged("IsInvestigated");
                }
            }
        }

        public decimal RiskOfLoss
        {
            get
            {
                if (CriminalMatterMetaData != null)
                {
                    return CriminalMatterMetaData.RiskOfLoss;
                }
                return decimal.Zero;
            }
            set
            {
                // Decimal inequality compares numeric value, not scale: assigning 1.00m over a
                // stored 1.0m counts as no change, so 1.0m is kept and nothing is notified.
                if (CriminalMatterMetaData != null && CriminalMatterMetaData.RiskOfLoss != value)
                {
                    CriminalMatterMetaData.RiskOfLoss = value;
                    NotifyPropertyChanged("RiskOfLoss");
                }
            }
        }

        /// <summary>
        /// A null cast result is not remembered as a miss, so the cast is retried on every access
        /// until it succeeds; after that the cached object is returned until DetachData resets it.
        /// </summary>
        protected CriminalMatterBaseMetaData CriminalMatterMetaData
        {
            get
            {
                if (m_CriminalMatterMetaData == null)
                {
                    m_CriminalMatterMetaData = MetaData as CriminalMatterBaseMetaData;
                }
                return m_CriminalMatterMetaData;
            }
        }

        #endregion

        #region Override Method

        protected override void AttachData()
        {
            // The base attach runs before the notifications, so whatever it sets up is in place
            // when listeners re-read these properties.
            base.AttachData();

            // Jurisdiction name and its read-only flag are re-announced here, as in the
            // family model.
            NotifyPropertyChanged("CourtNumber");
            NotifyPropertyChanged("JuridictionName");
            NotifyPropertyChanged("IsJurisdictionNameReadOnly");
            NotifyPropertyChanged("EventLocation");
            NotifyPropertyChanged("SignificationDate");
            NotifyPropertyChanged("PrescriptionDate");
            NotifyPropertyChanged("EventDate");
            NotifyPropertyChanged("IsInvestigated");
            NotifyPropertyChanged("RiskOfLoss");
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Dropping the cached cast makes the next access cast the metadata of the newly
            // attached matter instead of returning the old object.
            m_CriminalMatterMetaData = null;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        #endregion Override Method
    }
}
