/*
 * Exposes the court numbers, appeal date, appeal amount and settlement amount of a TAQ matter's
 * metadata as change-notifying properties over MatterModel. Every property reads and writes
 * through TAQMatterMetaData, a cast of MetaData that is cached once it succeeds and cleared by
 * DetachData. When the metadata is not a TAQMatterBaseMetaData, strings read as empty, the date as
 * null and the amounts as zero, and the setters do nothing. AttachData re-announces all six
 * properties so that listeners re-read them for the newly attached matter.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;

namespace OBVATO.Business.Model
{
    public class TAQMatterModel : MatterModel
    {
        /// <summary>
        /// Null before the first access and whenever MetaData is of another type.
        /// </summary>
        private TAQMatterBaseMetaData m_TAQMatterMetaData;

        public TAQMatterModel(Matter matter) : base(matter)
        {
        }

        #region Metadata
        /// <summary>
        /// string.Empty is returned only when the metadata is missing; a null court number stored
        /// in the metadata passes through unchanged.
        /// </summary>
        public string CourtNoOne
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.CourtNoOne;
                }
                return string.Empty;
            }
            set
            {
                if (TAQMatterMetaData != null && TAQMatterMetaData.CourtNoOne != value)
                {
                    TAQMatterMetaData.CourtNoOne = value;
                    NotifyPropertyChanged("CourtNoOne");
                }
            }
        }

        public string CourtNoTwo
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.CourtNoTwo;
                }
                return string.Empty;
            }
            set
            {
                if (TAQMatterMetaData != null && TAQMatterMetaData.CourtNoTwo != value)
                {
                    TAQMatterMetaData.CourtNoTwo = value;
                    NotifyPropertyChanged("CourtNoTwo");
                }
            }
        }

        public string CourtNoThree
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.CourtNoThree;
                }
                return string.Empty;
            }
            set
            {
                if (TAQMatterMetaData != null && TAQMatterMetaData.CourtNoThree != value)
                {
                    TAQMatterMetaData.CourtNoThree = value;
                    NotifyPropertyChanged("CourtNoThree");
                }
            }
        }

        public DateTime? AppealDate
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.AppealDate;
                }
                return default(DateTime?);
            }
            set
            {
                // Lifted comparison: assigning null over null is no change, while null over a
                // date, or a date over null, is a change that writes and notifies.
                if (TAQMatterMetaData != null && TAQMatterMetaData.AppealDate != value)
                {
                    TAQMatterMetaData.AppealDate = value;
                    NotifyPropertyChanged("AppealDate");
                }
            }
        }

        public decimal AppealAmount
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.AppealAmount;
                }
                return decimal.Zero;
            }
            set
            {
                // Decimal != compares values regardless of scale, so writing 250.00m over a stored
                // 250.0m is skipped and the stored value keeps the form 250.0m.
                if (TAQMatterMetaData != null && TAQMatterMetaData.AppealAmount != value)
                {
                    TAQMatterMetaData.AppealAmount = value;
                    NotifyPropertyChanged("AppealAmount");
                }
            }
        }

        public decimal SettlementAmount
        {
            get
            {
                if (TAQMatterMetaData != null)
                {
                    return TAQMatterMetaData.SettlementAmount;
                }
                return decimal.Zero;
            }
            set
            {
                if (TAQMatterMetaData != null && TAQMatterMetaData.SettlementAmount != value)
                {
                    TAQMatterMetaData.SettlementAmount = value;
                    NotifyPropertyChanged("SettlementAmount");
                }
            }
        }

        /// <summary>
        /// The cast is retried on each access while it yields null, and cached once it returns
        /// metadata.
        /// </summary>
        protected TAQMatterBaseMetaData TAQMatterMetaData
        {
            get
            {
                if (m_TAQMatterMetaData == null)
                {
                    m_TAQMatterMetaData = MetaData as TAQMatterBaseMetaData;
                }
                return m_TAQMatterMetaData;
            }
        }

        #endregion

        #region Override Method

        protected override void AttachData()
        {
            // The base attach runs before these calls, so whatever it sets up is in place when
            // listeners re-read the properties.
            base.AttachData();

            NotifyPropertyChanged("CourtNoOne");
            NotifyPropertyChanged("CourtNoTwo");
            NotifyPropertyChanged("CourtNoThree");
            NotifyPropertyChanged("AppealDate");
            NotifyPropertyChanged("AppealAmount");
            NotifyPropertyChanged("SettlementAmount");
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Without this reset, the cached cast would keep pointing at the previous matter's
            // metadata after a new matter is attached.
            m_TAQMatterMetaData = null;
        }
        #endregion Override Method
    }
}
