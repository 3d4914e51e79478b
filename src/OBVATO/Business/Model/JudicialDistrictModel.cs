/*
 * Wraps a JudicialDistrict together with the Jurisdiction it is viewed under. It resolves one
 * courthouse for the district, builds a court/chamber label and fetches courthouse schedules on
 * demand. The constructor reads Courthouse once, so the courthouse query runs at construction.
 * District and Courthouse are cached in fields that DetachData clears. The schedule list and its
 * last-update time are cached separately and survive DetachData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class JudicialDistrictModel : BusinessObjectModel
    {
        #region Constructors

        public JudicialDistrictModel(JudicialDistrict district, Jurisdiction jurisdiction) : base(district)
        {
            m_Jurisdiction = jurisdiction;
            CourthouseCollectionItemModel courthouseItemModel = Courthouse;
        }

        #endregion

        #region Properties

        #region Public Properties

        public DateTime? LastTimeUpdated
        {
            get { return m_LastTimeUpdated; }
        }

        /// <summary>
        /// Loads this district's courthouses, filtered on the jurisdiction Id or a null
        /// jurisdiction, then picks one in memory. A null result is not cached, so the query runs
        /// again on every read until a courthouse is found.
        /// </summary>
        public CourthouseCollectionItemModel Courthouse
        {
            get
            {
                if (m_Courthouse == null)
                {
                    CourthouseCollection courthouses = new CourthouseCollection(this.Context);
                    Criteria mainFilter = new Criteria();
                    Criteria innerFilter = new Criteria();

                    innerFilter.Add(new Criterion(MatterEntity.Courthouse, CourthouseAttributes.JurisdictionId, m_Jurisdiction.Id, Criterion.Operators.EqualTo), Criteria.LogicalOperartors.Or);
                    innerFilter.Add(new Criterion(MatterEntity.Courthouse, CourthouseAttributes.JurisdictionId, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);
                    mainFilter.Add(new Criterion(MatterEntity.Courthouse, CourthouseAttributes.DistrictId, District.Id, Criterion.Operators.EqualTo));
                    mainFilter.Add(innerFilter);
                    
                    courthouses.Load(mainFilter, 0, 0);
                    if (courthouses.Count > 0)
                    {
                        // An exact jurisdiction match wins over a courthouse with no jurisdiction.
                        // For example, with rows for JurisdictionId 5 and null, jurisdiction 5
                        // gets the first row and jurisdiction 7 gets the null row.
                        Courthouse courthouse = courthouses.FirstOrDefault(x => x.JurisdictionId == m_Jurisdiction.Id);
                        if (courthouse == null)
                        {
                            courthouse = courthouses.FirstOrDefault(x => !x.JurisdictionId.HasValue);
                        }
                        
                        if(courthouse != null)
                        {
                            m_Courthouse = new CourthouseCollectionItemModel(courthouse);
                        }
                    }
                }

                return m_Courthouse;
            }
        }

        /// <summary>
        /// Gives "CourtName (Chamber)" when both have text, and CourtName alone when only it has
        /// text. Otherwise it is empty, including when there is a chamber but no court name.
        /// </summary>
        public string JurisdictionName
        {
            get
            {
                if (m_Jurisdiction == null) return string.Empty;

                if (m_Jurisdiction.CourtName != null && !string.IsNullOrEmpty(m_Jurisdiction.CourtName.Value) &&
                    m_Jurisdiction.Chamber != null && !string.IsNullOrEmpty(m_Jurisdiction.Chamber.Value))
                     return m_Jurisdiction.CourtName.Value + " ("+ m_Jurisdiction.Chamber.Value+")";
                
                if (m_Jurisdiction.CourtName != null && !string.IsNullOrEmpty(m_Jurisdiction.CourtName.Value))
                    return m_Jurisdiction.CourtName.Value;

                return string.Empty;
            }
        }

        /// <summary>
        /// The license check runs on every read; nothing is cached.
        /// </summary>
        public bool CanShowCourtHouseSchedule
        {
            get
            {
                return OBVATO.Licensing.LicensingRights.IsAllowed("FPCE", false, this.Context).Successful;
            }
        }

        /// <summary>
        /// Fetched once, with a null result replaced by an empty list so later reads neither
        /// refetch nor fail on Count. The helper also fills m_LastTimeUpdated through out, so
        /// LastTimeUpdated stays null until this property has been read.
        /// </summary>
        public List<OBVATO.Core.CourthouseSchedulesWebAccess.Schedule> CourtHouseSchedules
        {
            get
            {
                if (m_CourtHouseSchedules == null)
                {
                    m_CourtHouseSchedules = OBVATO.Business.Model.Helper.JudicialDistrictHelper.GetCourthousSchedule(District.Code, this.Context,out m_LastTimeUpdated) ?? new List<OBVATO.Core.CourthouseSchedulesWebAccess.Schedule>();
                }

                return m_CourtHouseSchedules;
            }
        }

        /// <summary>
        /// Reading CourtHouseSchedules here triggers the fetch if it has not happened yet. Returns
        /// null when there are no schedules.
        /// </summary>
        public OBVATO.Core.CourthouseSchedulesWebAccess.District CourtHouseScheduleDistrict
        {
            get
            {
                if (CourtHouseSchedules.Count > 0) return CourtHouseSchedules.First().District;

                return null;
            }
        }

        #endregion

        #region Protected Properties

        /// <summary>
        /// Cached cast of Data. Courthouse and CourtHouseSchedules dereference it, so Data must be
        /// a JudicialDistrict before they are read.
        /// </summary>
        protected JudicialDistrict District
        {
            get
            {
                if (m_District == null)
                {
                    m_District = Data as JudicialDistrict;
                }

                return m_District;
            }
        }

        #endregion

        #endregion

        #region Protected Methods

        /// <summary>
        /// Notifies bindings after new data is attached so the courthouse and the jurisdiction
        /// label are read again.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            NotifyPropertyChanged("CourtHouse");
            NotifyPropertyChanged("JurisdictionName");
        }

        /// <summary>
        /// Clears the cached district and courthouse so they are rebuilt from the next attached
        /// data; the jurisdiction and schedules are kept.
        /// </summary>
        protected override void DetachData()
        {
            base.DetachData();
            m_District = null;
            m_Courthouse = null;
        }

        #endregion

        #region Fields

        DateTime? m_LastTimeUpdated;
        List<OBVATO.Core.CourthouseSchedulesWebAccess.Schedule> m_CourtHouseSchedules;
        JudicialDistrict m_District;
        Jurisdiction m_Jurisdiction;
        CourthouseCollectionItemModel m_Courthouse;
        #endregion
        
    }
}
