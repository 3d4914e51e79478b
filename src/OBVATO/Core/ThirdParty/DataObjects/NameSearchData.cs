/*
 * Extends the corporate request with name search and name reservation fields: the searched name,
 * an incorporation reference, a matter id and a specific search type. These fields live in a
 * JCNameSearchBaseMetaData object stored in the Data slot of the base metadata and are reached
 * through the lazy NameSearchMetaData accessor. NUANSReportNumber and NUANSReportDate keep no
 * storage of their own. They read and write the base ServiceRefNumber and Ordered fields, so the
 * two names of each pair always show the same value. Setters raise NotifyPropertyChanged only on
 * real changes, except SpecificType, which always writes and notifies.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Events;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using OBVATO.Core.ThirdParty.Resources;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class NameSearchData : CorpoRequestData
    {
        #region Properties
        /// <summary>
        /// Keys mix fixed labels with ThirdPartyStrings resource values read when each instance is
        /// built; if two keys are equal, the collection initializer's Add throws ArgumentException
        /// and construction fails.
        /// </summary>
        public Dictionary <string, JCNameSearchTypeName> TypeNames = new Dictionary<string, JCNameSearchTypeName>
        {
            { "ONBIS Reports", JCNameSearchTypeName.ESCOBNISReport },
            { "Presearch", JCNameSearchTypeName.RENBEDORStaffAssisted },
            { "Corporate File", JCNameSearchTypeName.RENBEDORCorporateFile },
            { "NUANSReport", JCNameSearchTypeName.ESCNUANSReport },
            { "Nationwide", JCNameSearchTypeName.RENBEDORNationwideNameValidation },
            { ThirdPartyStrings.SYRANORSimpleSearch, JCNameSearchTypeName.SYRANORSimpleSearch },
            { ThirdPartyStrings.SYRANORSimpleSearchPriority, JCNameSearchTypeName.SYRANORSimpleSearchPriority },
            { ThirdPartyStrings.SYRANORCompleteSearch, JCNameSearchTypeName.SYRANORCompleteSearch },
            { ThirdPartyStrings.SYRANORCompleteSearchPriority, JCNameSearchTypeName.SYRANORCompleteSearchPriority },
            { ThirdPartyStrings.SYRANORSimpleSearchReservation, JCNameSearchTypeName.SYRANORSimpleSearchReservation },
            { ThirdPartyStrings.SYRANORSimpleSearchReservationPriority, JCNameSearchTypeName.SYRANORSimpleSearchReservationPriority },
            { ThirdPartyStrings.SYRANORCompleteSearchReservation, JCNameSearchTypeName.SYRANORCompleteSearchReservation },
            { ThirdPartyStrings.SYRANORSimpleSearchNUANS, JCNameSearchTypeName.SYRANORSimpleSearchNUANS },
            { ThirdPartyStrings.SYRANORSimpleSearchNUANSPriority, JCNameSearchTypeName.SYRANORSimpleSearchNUANSPriority },
            { ThirdPartyStrings.SYRANORCompleteSearchNUANS, JCNameSearchTypeName.SYRANORCompleteSearchNUANS },
            { ThirdPartyStrings.SYRANORCompleteSearchNUANSPriority, JCNameSearchTypeName.SYRANORCompleteSearchNUANSPriority },
        };
        #endregion

        #region Constructors
        /// <summary>
        /// Chains to the id constructor with id 0, which runs the base constructor that loads
        /// Canada.
        /// </summary>
        public NameSearchData(Context context = null) :
            this(0, context)
        {
        }

        public NameSearchData(int internalId, Context context = null) :
            base(internalId, context)
        {
        }

        public NameSearchData(JCAttributeCollection attributes, Context context = null) :
            base(attributes, context)
        {
        }
        #endregion

        #region Name Reservation
        public string SearchedName
        {
            get { return NameSearchMetaData.SearchedName; }
            set
            {
                if (NameSearchMetaData.SearchedName != value)
                {
                    NameSearchMetaData.SearchedName = value;
                    NotifyPropertyChanged("SearchedName");
                }
            }
        }

        /// <summary>
        /// Stored beside the searched name in the name search record, not in the base request
        /// metadata.
        /// </summary>
        public string IncorporationRefNumber
        {
            get { return NameSearchMetaData.IncorporationRefNumber; }
            set
            {
                if (NameSearchMetaData.IncorporationRefNumber != value)
                {
                    NameSearchMetaData.IncorporationRefNumber = value;
                    NotifyPropertyChanged("IncorporationRefNumber");
                }
            }
        }

        /// <summary>
        /// A change to the matter id notifies only "MatterId".
        /// </summary>
        public int MatterId
        {
            get { return NameSearchMetaData.MatterId; }
            set
            {
                if (NameSearchMetaData.MatterId != value)
                {
                    NameSearchMetaData.MatterId = value;
                    NotifyPropertyChanged("MatterId");
                }
            }
        }
        #endregion

        public JCNameSearchTypeName SpecificType
        {
            // The stored int is formatted and parsed back, so it maps to the enum member of the
            // same numeric value.
            get { return (JCNameSearchTypeName)Enum.Parse(typeof(JCNameSearchTypeName), NameSearchMetaData.SpecificType.ToString()); }
            set
            {
                NameSearchMetaData.SpecificType = (int)value;
                NotifyPropertyChanged("SpecificType");
            }
        }

        /// <summary>
        /// An alias for the base ServiceRefNumber: a write here changes ServiceRefNumber but
        /// notifies only "NUANSReportNumber".
        /// </summary>
        public string NUANSReportNumber
        {
            get { return MetaData.ServiceRefNumber; }
            set
            {
                if (MetaData.ServiceRefNumber != value)
                {
                    MetaData.ServiceRefNumber = value;
                    NotifyPropertyChanged("NUANSReportNumber");
                }
            }
        }

        /// <summary>
        /// An alias for the base Ordered date: a write here notifies "NUANSReportDate" but not
        /// "Ordered".
        /// </summary>
        public DateTime? NUANSReportDate
        {
            get { return MetaData.Ordered; }
            set
            {
                if (MetaData.Ordered != value)
                {
                    MetaData.Ordered = value;
                    NotifyPropertyChanged("NUANSReportDate");
                }
            }
        }

        /// <summary>
        /// Replaces any other Data content with an empty name search record; ObjectData must
        /// already be request metadata, or the null cast makes the Data access throw.
        /// </summary>
        private JCNameSearchBaseMetaData NameSearchMetaData
        {
            get
            {
                if (!((this.ObjectData as JCCorpoRequestBaseMetaData).Data is JCNameSearchBaseMetaData))
                {
                    (this.ObjectData as JCCorpoRequestBaseMetaData).Data = new JCNameSearchBaseMetaData();
                }
                return (this.ObjectData as JCCorpoRequestBaseMetaData).Data as JCNameSearchBaseMetaData;
            }
        }
    }
}
