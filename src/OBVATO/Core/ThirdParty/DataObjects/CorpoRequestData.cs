/*
 * Wraps a corporate request record as ThirdPartyData whose fields live in a
 * JCCorpoRequestBaseMetaData held in ObjectData. Most setters write the field and raise
 * NotifyPropertyChanged only when the value differs. The jurisdiction abbreviation is stored
 * lowercase and read uppercase. Juridiction and IsFromRENBEDORService derive display text and a
 * flag from that abbreviation and RequestType, using a Canada Country loaded in the constructors.
 * Derived search classes keep their own fields in the Data slot of the same metadata object.
 */
using OBVATO.Classes;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Events;
using OBVATO.Core.DataObjects.ValidationRules;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.Core.ThirdParty.DataObjects
{
    public class CorpoRequestData : ThirdPartyData
    {
        #region Constants
        public const string c_OntarioAbbrev = "ON";
        public const string c_QuebecAbbrev = "QC";
        public const string c_CanadaAbbrev = "CA";
        #endregion

        /// <summary>
        /// Country loaded by the "CA" abbreviation; Juridiction looks up the Ontario or Quebec
        /// division name in its Divisions.
        /// </summary>
        private Country m_Canada;
        #region Contructors
        /// <summary>
        /// Chains to the id constructor with id 0, so the Canada country is still loaded.
        /// </summary>
        public CorpoRequestData(Context context = null) :
            this(0, context)
        {
        }

        public CorpoRequestData(int internalId, Context context = null) :
            base(internalId, context)
        {
            m_Canada = new Country(context);
            m_Canada.Load(c_CanadaAbbrev);
        }

        public CorpoRequestData(JCAttributeCollection attributes, Context context = null) :
            base(attributes, context)
        {
            m_Canada = new Country(context);
            m_Canada.Load(c_CanadaAbbrev);
        }
        #endregion

        public int EmployeeId
        {
            get { return MetaData.EmployeeId; }
            set
            {
                if (MetaData.EmployeeId != value)
                {
                    MetaData.EmployeeId = value;
                    NotifyPropertyChanged("EmployeeId");
                }
            }
        }

        public string EmployeeName
        {
            get
            {
                // A new actor is created on each read; a null result or an actor that is not a
                // PhysicalActor gives an empty name.
                var Employee = ActorCreator.Instance.Create(EmployeeId, Context) as PhysicalActor;
                if (Employee != null)
                {
                    return Employee.DisplayName;
                }

                return String.Empty;
            }
        }

        #region Juridiction

        public string Juridiction
        {
            get
            {
                // No jurisdiction: an entreprise search covers all jurisdictions, and any other
                // request type is shown as federal.
                if (string.IsNullOrEmpty(JuridictionAbbrev))
                {
                    if (RequestType == JCRequestType.EntrepriseSearch)
                    {
                        return Resources.ThirdPartyStrings.TxtAllJuridiction;
                    }
                    else
                    {
                        return Resources.ThirdPartyStrings.TxtFederal;
                    }
                }
                else if (m_Canada != null && JuridictionAbbrev == c_OntarioAbbrev)
                {
                    // First throws InvalidOperationException if the loaded Canada country has no
                    // division with abbreviation "ON".
                    return m_Canada.Divisions.First(x => x.Abbreviation == c_OntarioAbbrev).Name.Value;
                }
                else if (m_Canada != null)
                {
                    // Every other nonempty abbreviation resolves to the Quebec division's name;
                    // First throws if no "QC" division exists.
                    return m_Canada.Divisions.First(x => x.Abbreviation == c_QuebecAbbrev).Name.Value;
                }

                // Reached only when m_Canada is null and an abbreviation is set.
                return string.Empty;
            }
        }

        public string JuridictionAbbrev
        {
            get
            {
                // A null or empty stored value reads as an empty string, so callers never receive
                // null.
                if(string.IsNullOrEmpty(MetaData.JuridictionAbbrev))
                {
                    return string.Empty;
                }

                // Upper-casing lets the stored lowercase value match c_OntarioAbbrev: stored "on"
                // reads as "ON".
                return MetaData.JuridictionAbbrev.ToUpper();
            }
            set
            {
                // The raw value is compared with the lowercase stored one, so assigning "ON" over
                // a stored "on" still writes and raises the notifications; a null value throws in
                // ToLower.
                if (MetaData.JuridictionAbbrev != value)
                {
                    MetaData.JuridictionAbbrev = value.ToLower();
                    NotifyPropertyChanged("JuridictionAbbrev");
                    // Juridiction and IsFromRENBEDORService are computed from this value, so they are
                    // notified too.
                    NotifyPropertyChanged("Juridiction");
                    NotifyPropertyChanged("IsFromRENBEDORService");
                }
            }
        }

        /// <summary>
        /// A null division clears the jurisdiction with an empty string instead of passing null,
        /// which the setter's ToLower call would reject.
        /// </summary>
        public void SetJuridictionFromDivision(Division division)
        {
            if(division == null)
            {
                JuridictionAbbrev = string.Empty;
                return;
            }

            JuridictionAbbrev = division.Abbreviation;
        }

        public bool IsFromRENBEDORService
        {
            get
            {
                // True for an entreprise search with no jurisdiction, or for an Ontario
                // jurisdiction with any request type.
                if(string.IsNullOrEmpty(JuridictionAbbrev) && RequestType == JCRequestType.EntrepriseSearch)
                {
                    return true;
                }
                else if (m_Canada != null && JuridictionAbbrev == c_OntarioAbbrev)
                {
                    return true;
                }

                return false;
            }
        }
        #endregion

        public DateTime? Ordered
        {
            get { return MetaData.Ordered; }
            set
            {
                if (MetaData.Ordered != value)
                {
                    MetaData.Ordered = value;
                    NotifyPropertyChanged("Ordered");
                }
            }
        }

        public string ServiceRefNumber
        {
            get { return MetaData.ServiceRefNumber; }
            set
            {
                if (MetaData.ServiceRefNumber != value)
                {
                    MetaData.ServiceRefNumber = value;
                    NotifyPropertyChanged("ServiceRefNumber");
                }
            }
        }

        public JCRequestStatus RequestStatus
        {
            // The stored int is turned into a string and parsed back; Enum.Parse accepts the
            // numeric string, so a stored 2 becomes the member with value 2, even when no member
            // is named for it.
            get { return (JCRequestStatus)Enum.Parse(typeof(JCRequestStatus), MetaData.RequestStatus.ToString()); }
            set
            {
                // Unlike the other setters, this writes and notifies even when the value is
                // unchanged.
                MetaData.RequestStatus = (int)value;
                NotifyPropertyChanged("RequestStatus");
            }
        }

        public JCRequestType RequestType
        {
            get { return (JCRequestType)Enum.Parse(typeof(JCRequestType), MetaData.RequestType.ToString()); }
            set
            {
                MetaData.RequestType = (int)value;
                NotifyPropertyChanged("RequestType");
            }
        }

        public JCCorpoRequestBaseMetaData MetaData
        {
            get
            {
                // When ObjectData is null or holds another type, it is replaced with empty
                // metadata, and any earlier content of ObjectData is dropped.
                if (!(this.ObjectData is JCCorpoRequestBaseMetaData))
                {
                    this.ObjectData = new JCCorpoRequestBaseMetaData();
                }
                return this.ObjectData as JCCorpoRequestBaseMetaData;
            }
        }
    }
}
