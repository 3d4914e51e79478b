using System;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Core;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Represents a civil matter.
    /// Contains methods to load and save the data.
    /// Specialized in browsing.
    /// </summary>
    public class CivilMatterModel : MatterModel
    {
        /// <summary>
        /// Cached view of the matter's metadata as civil metadata. It is filled on first access and
        /// cleared in DetachData so that a newly attached record is read again.
        /// </summary>
        private CivilMatterBaseMetaData m_CivilMatterMetaData;

        /// <summary>
        /// Builds a new instance of the CivilMatterModel class
        /// based on a civil Matter object.
        /// </summary>
        /// <param name="matter">Source civil matter</param>
        public CivilMatterModel(Matter matter)
            : base(matter)
        {
        }

        /// <summary>
        /// Gets and sets the court number.
        /// </summary>
        public string CourtNumber
        {
            // Falls back to an empty string, not null, when the metadata is missing or is not
            // civil metadata, so bindings always receive text.
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.CourtNumber;
                return string.Empty;
            }
            set
            {
                // Does nothing when there is no civil metadata or the value is unchanged, so no
                // change notification is raised for a repeated value.
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.CourtNumber != value)
                {
                    CivilMatterMetaData.CourtNumber = value;
                    NotifyPropertyChanged("CourtNumber");
                    // The jurisdiction name and its read-only flag are notified along with the
                    // court number, so any view showing them reads them again.
                    NotifyPropertyChanged("JuridictionName");
                    NotifyPropertyChanged("IsJurisdictionNameReadOnly");
                }
            }
        }

        /// <summary>
        /// Gets and sets the jurisdiction name.
        /// </summary>
        public string JuridictionName
        {
            // While number validation is on and a judicial district model exists, the name comes
            // from that district and the stored value is ignored. Otherwise the stored value is
            // returned.
            get
            {
                if (CivilMatterMetaData != null)
                {
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly)
                    {
                        if (JuridicialDistrictModel != null)
                        {
                            return JuridicialDistrictModel.JurisdictionName;
                        }
                        else
                        {
                            // With validation on and no district model, this branch is
                            // unreachable, because IsJurisdictionNameReadOnly is false whenever
                            // the district model is null.
                            return string.Empty;
                        }
                    }
                    else
                    {
                        return CivilMatterMetaData.Juridiction;
                    }
                }
                return string.Empty;
            }
            // The change check compares against the stored value, but what gets stored may be the
            // district's name rather than the value passed in.
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.Juridiction != value)
                {
                    // When the name is locked to a district, any value typed in is replaced by the
                    // district's jurisdiction name.
                    if (!DisableNumberValidation && IsJurisdictionNameReadOnly && JuridicialDistrictModel != null)
                    {
                        CivilMatterMetaData.Juridiction = JuridicialDistrictModel.JurisdictionName;
                    }
                    else
                    {
                        CivilMatterMetaData.Juridiction = value;
                    }

                    // Raises the same three notifications as the CourtNumber setter, so either
                    // property keeps the other and the read-only flag in step.
                    NotifyPropertyChanged("CourtNumber");
                    NotifyPropertyChanged("JuridictionName");
                    NotifyPropertyChanged("IsJurisdictionNameReadOnly");
                }
            }
        }

        /// <summary>
        /// Indicates if the Jurisdiction Name is changeable.
        /// </summary>
        public bool IsJurisdictionNameReadOnly
        {
            // Read-only exactly when a judicial district model is present. This flag does not
            // consider DisableNumberValidation; the getter and setter of JuridictionName do.
            get
            {
                if (JuridicialDistrictModel == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Property which represents the signification date.
        /// The signification date is the date when a defendant 
        /// was advised of the existence
        /// of the lawsuit against him/her.
        /// </summary>
        public DateTime? SignificationDate
        {
            // Returns null when there is no civil metadata. The setter's lifted != treats null and
            // a value as different, so clearing a date still raises a notification.
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.SignificationDate;
                return null;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.SignificationDate != value)
                {
                    CivilMatterMetaData.SignificationDate = value;
                    NotifyPropertyChanged("SignificationDate");
                }
            }
        }

        /// <summary>
        /// Property which represents the prescription date.
        /// The prescription date is the date where a lawsuit can
        /// no longer be filed.
        /// </summary>
        public DateTime? PrescriptionDate
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.PrescriptionDate;
                return null;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.PrescriptionDate != value)
                {
                    CivilMatterMetaData.PrescriptionDate = value;
                    NotifyPropertyChanged("PrescriptionDate");
                }
            }
        }

        /// <summary>
        /// The event date is the date of the event which gave a
        /// rise to a lawsuit.
        /// </summary>
        public DateTime? EventDate
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.EventDate;
                return null;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.EventDate != value)
                {
                    CivilMatterMetaData.EventDate = value;
                    NotifyPropertyChanged("EventDate");
                }
            }
        }

        /// <summary>
        /// The event location is the geographic location where the
        /// event took place.
        /// </summary>
        public string EventLocation
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.EventLocation;
                return string.Empty;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.EventLocation != value)
                {
                    CivilMatterMetaData.EventLocation = value;
                    NotifyPropertyChanged("EventLocation");
                }
            }
        }

        /// <summary>
        /// The investigated property indicates if the enquiry about a
        /// defendant has been completed.
        /// </summary>
        public bool IsInvestigated
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.IsInvestigated;
                return false;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.IsInvestigated != value)
                {
                    CivilMatterMetaData.IsInvestigated = value;
                    NotifyPropertyChanged("IsInvestigated");
                }
            }
        }

        /// <summary>
        /// Property which represents the reception date.
        /// Can be considered as the date of the
        /// first contact with the client.
        /// </summary>
        public DateTime? ReceptionDate
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.ReceptionDate;
                return null;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.ReceptionDate != value)
                {
                    CivilMatterMetaData.ReceptionDate = value;
                    NotifyPropertyChanged("ReceptionDate");
                }
            }
        }

        /// <summary>
        /// A property representing the appeal date which is the
        /// the date of the decision of a judge to
        /// request that an appeals court review a trial court's
        /// verdict or sentence.
        /// </summary>
        public DateTime? AppealDate
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.AppealDate;
                return null;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.AppealDate != value)
                {
                    CivilMatterMetaData.AppealDate = value;
                    NotifyPropertyChanged("AppealDate");
                }
            }
        }

        /// <summary>
        /// A property representing the appeal amount which is the amount
        /// requested for an appeal.
        /// </summary>
        public decimal AppealAmount
        {
            // Without civil metadata, the amount reads as zero and writes are dropped.
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.AppealAmount;
                return decimal.Zero;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.AppealAmount != value)
                {
                    CivilMatterMetaData.AppealAmount = value;
                    NotifyPropertyChanged("AppealAmount");
                }
            }
        }

        /// <summary>
        /// Property representing the risk of loss which is a potential of loss
        /// for a given lawsuit.
        /// </summary>
        public decimal RiskOfLoss
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.RiskOfLoss;
                return decimal.Zero;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.RiskOfLoss != value)
                {
                    CivilMatterMetaData.RiskOfLoss = value;
                    NotifyPropertyChanged("RiskOfLoss");
                }
            }
        }

        /// <summary>
        /// Property representing the amount of a settlement for a
        /// given lawsuit.
        /// </summary>
        public decimal SettlementAmount
        {
            get
            {
                if (CivilMatterMetaData != null)
                    return CivilMatterMetaData.SettlementAmount;
                return decimal.Zero;
            }
            set
            {
                if (CivilMatterMetaData != null
                    && CivilMatterMetaData.SettlementAmount != value)
                {
                    CivilMatterMetaData.SettlementAmount = value;
                    NotifyPropertyChanged("SettlementAmount");
                }
            }
        }

        /// <summary>
        /// Lazily casts the base MetaData. It stays null when the metadata is not civil metadata,
        /// and every property above then uses its default.
        /// </summary>
        protected CivilMatterBaseMetaData CivilMatterMetaData
        {
            get
            {
                if (m_CivilMatterMetaData == null)
                {
                    m_CivilMatterMetaData = MetaData as CivilMatterBaseMetaData;
                }
                return m_CivilMatterMetaData;
            }
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        /// <summary>
        /// After the base has attached new data, every civil property is announced as changed so
        /// bindings refresh from the new record.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();

            NotifyPropertyChanged("CourtNumber");
            NotifyPropertyChanged("JuridictionName");
            NotifyPropertyChanged("IsJurisdictionNameReadOnly");
            NotifyPropertyChanged("EventLocation");
            NotifyPropertyChanged("SignificationDate");
            NotifyPropertyChanged("PrescriptionDate");
            NotifyPropertyChanged("EventDate");
            NotifyPropertyChanged("IsInvestigated");
            NotifyPropertyChanged("RiskOfLoss");
            NotifyPropertyChanged("ReceptionDate");
            NotifyPropertyChanged("AppealDate");
            NotifyPropertyChanged("AppealAmount");
            NotifyPropertyChanged("SettlementAmount");
        }

        /// <summary>
        /// Clears the cached cast so that the next access reads the metadata of the newly attached
        /// data.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();
            m_CivilMatterMetaData = null;
        }
    }
}
