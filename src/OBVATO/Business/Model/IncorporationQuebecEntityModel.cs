/*
 * Wraps one REQNewEntity for a Quebec incorporation wizard, showing its name, address parts,
 * director, officer and shareholder roles, and signature fields as bindable properties. Most
 * setters write to the entity only when the value changes, then raise PropertyChanged under the
 * property's own name. The role-based properties return defaults and drop writes when the matching
 * Director, Officer or Shareholder is missing. Validation is registered by property name and
 * handed to the entity or its role objects. The actor's own addresses are loaded once on demand
 * through ActorCreator with the stored context, then cached.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;
using OBVATO.Core.ThirdParty.DataObjects;
using OBVATO.Core.DataObjects;
namespace OBVATO.Business.Model
{
    public class IncorporationQuebecEntityModel : ValidableObjectModel
    {
        /// <summary>
        /// The context is used only to load the actor's addresses; with a null context,
        /// AvailableActorAddresses stays empty.
        /// </summary>
        public IncorporationQuebecEntityModel(REQNewEntity entity, Context context)
        {
            Entity = entity;
            m_Context = context;
        }
        /// <summary>
        /// Id comes from the entity's GetHashCode rather than a stored key, so it is only as stable
        /// and distinct as that hash.
        /// </summary>
        public int Id { get { return Entity.GetHashCode(); } }
        public int ActorId { get { return Entity.ActorId; } }
        public bool IsMoralPerson { get { return Entity.IsMoralPerson; } }
        public string Name { get { return Entity.DisplayName; } }
        public List<OBVATO.Core.DataObjects.Address> AvailableActorAddresses
        {
            get 
            {
                // When ActorId is 0 or there is no context, a new empty list is returned and
                // nothing is cached, so the load is tried again on the next read.
                if (m_AvailableActorAddresses == null)
                {
                    if (ActorId == 0 || m_Context == null)
                        return new List<OBVATO.Core.DataObjects.Address>();
                    Actor actor = OBVATO.Utilities.Singleton<OBVATO.Core.DataObjects.ActorCreator>.Instance.Create(ActorId, m_Context);
                    // The actor's addresses are copied into a list once and kept for the life of
                    // this wrapper. Later changes to the actor's addresses do not appear here.
                    m_AvailableActorAddresses = actor.Addresses.ToList();
                }
                return m_AvailableActorAddresses;
            }
        }
        /// <summary>
        /// The street, city, province, country and postal code properties read and write
        /// Entity.Address in place and expect it to be set. The Address property further down
        /// replaces the whole object with one of AvailableAddresses.
        /// </summary>
        public string StreetNumber 
        {
            get { return Entity.Address.Number; }
            set
            {
                if (Entity.Address.Number != value)
                {
                    Entity.Address.Number = value;  
                    NotifyPropertyChanged("StreetNumber");
                }
            }
        }
        public string StreetName
        {
            get { return Entity.Address.Street; }
            set
            {
                if (Entity.Address.Street != value)
                {
                    Entity.Address.Street = value;
                    NotifyPropertyChanged("StreetName");
                }
            }
        }
        public string StreetType
        {
            get { return Entity.Address.StreetType; }
            set
            {
                if (Entity.Address.StreetType != value)
                {
                    Entity.Address.StreetType = value;
                    NotifyPropertyChanged("StreetType");
                }
            }
        }
        public string App
        {
            get { return Entity.Address.App; }
            set
            {
                if (Entity.Address.App != value)
                {
                    Entity.Address.App = value;
                    NotifyPropertyChanged("App");
                }
            }
        }
        public string City
        {
            get { return Entity.Address.City; }
            set
            {
                if (Entity.Address.City != value)
                {
                    Entity.Address.City = value;
                    NotifyPropertyChanged("City");
                }
            }
        }
        public string Province
        {
            get { return Entity.Address.Province; }
            set
            {
                if (Entity.Address.Province != value)
                {
                    Entity.Address.Province = value;
                    NotifyPropertyChanged("Province");
                }
            }
        }
        public string Country
        {
            get { return Entity.Address.Country; }
            set
            {
                if (Entity.Address.Country != value)
                {
                    Entity.Address.Country = value;
                    NotifyPropertyChanged("Country");
                }
            }
        }
        public string PostalCode
        {
            get { return Entity.Address.PostalCode; }
            set
            {
                if (Entity.Address.PostalCode != value)
                {
                    Entity.Address.PostalCode = value;
                    NotifyPropertyChanged("PostalCode");
                }
            }
        }
        /// <summary>
        /// The comparison is on int?, so assigning null when the value is already null changes
        /// nothing and raises no event.
        /// </summary>
        public int? ActorAddressRefId
        {
            get { return Entity.Address.AddressActorRefId; }
            set
            {
                if (Entity.Address.AddressActorRefId != value)
                {
                    Entity.Address.AddressActorRefId = value;
                    NotifyPropertyChanged("ActorAddressRefId");
                }
            }
        }
        /// <summary>
        /// The director's list wins over the officer's. When neither role has a list, a new empty
        /// list is returned, so items added to it never reach the entity.
        /// </summary>
        public List<string> JEFunctions
        {
            get
            {
                if (Entity.Director != null && Entity.Director.JEFunctions != null)
                    return Entity.Director.JEFunctions;
                else if (Entity.Officer != null && Entity.Officer.JEFunctions != null)
                    return Entity.Officer.JEFunctions;
                else return new List<string>();
            }
        }
        /// <summary>
        /// Returns only the keys of the director's AvailableFunctions. With no director, an empty
        /// list is returned.
        /// </summary>
        public IEnumerable<SYRANORAdministrateurFunction> DirectorFunctions
        {
            get
            {
                if (Entity.Director != null)
                    return Entity.Director.AvailableFunctions.Select(x => x.Key).ToList();
                else return new List<SYRANORAdministrateurFunction>();
            }
        }
        public IEnumerable<SYRANORDirigeantFunction> OfficerFunctions
        {
            get
            {
                if (Entity.Officer != null)
                    return Entity.Officer.AvailableFunctions.Select(x => x.Key).ToList();
                else return new List<SYRANORDirigeantFunction>();
            }
        }
        /// <summary>
        /// These two selections read Director and Officer directly, so the role must exist. The
        /// check compares list references, so assigning the same list instance is a no-op, and
        /// neither setter raises PropertyChanged.
        /// </summary>
        public IList<JCCRACFunctionName> DirectorSelectedFunctions
        {
            get { return Entity.Director.SelectedFunctions; }
            set
            {
                if (Entity.Director.SelectedFunctions != value)
                {
                    Entity.Director.SelectedFunctions = value;
                }
            }
        }
        public IList<JCCRACFunctionName> OfficerSelectedFunctions
        {
            get { return Entity.Officer.SelectedFunctions; }
            set
            {
                if (Entity.Officer.SelectedFunctions != value)
                {
                    Entity.Officer.SelectedFunctions = value;
                }
            }
        }
        /// <summary>
        /// The REQ exclusion flags read false and ignore writes when the role is missing. Their
        /// setters write even if the value is unchanged and raise no notification.
        /// </summary>
        public bool DirectorREQExcluded
        {
            get
            {
                if (Entity.Director != null)
                    return Entity.Director.REQExclude;
                else return false;
            }
            set
            {
                if (Entity.Director != null)
                    Entity.Director.REQExclude = value;
            }
        }
        public bool OfficerREQExcluded
        {
            get
            {
                if (Entity.Officer != null)
                    return Entity.Officer.REQExclude;
                else return false;
            }
            set
            {
                if (Entity.Officer != null)
                    Entity.Officer.REQExclude = value;
            }
        }
        public bool ShareholderREQExcluded
        {
            get
            {
                if (Entity.Shareholder != null)
                    return Entity.Shareholder.REQExclude;
                else return false;
            }
            set
            {
                if (Entity.Shareholder != null)
                    Entity.Shareholder.REQExclude = value;
            }
        }
        /// <summary>
        /// The stored flag is read only for an incorporator, otherwise the getter returns false.
        /// The setter always stores, so a value set for a non-incorporator reads back as false
        /// until IsIncorporator becomes true.
        /// </summary>
        public bool IncorporatorREQExcluded
        {
            get
            {
                if (Entity.IsIncorporator)
                    return Entity.IncorporatorREQExclude;
                else return false;
            }
            set
            {
                Entity.IncorporatorREQExclude = value;
            }
        }
        /// <summary>
        /// Stored as the officer's OtherDescription. It reads null with no officer, and writes
        /// without an officer are dropped along with the notification.
        /// </summary>
        public string FunctionPrecision
        {
            get
            {
                if (Entity.Officer != null)
                    return Entity.Officer.OtherDescription;
                else return null;
            }
            set
            {
                if (Entity.Officer != null && Entity.Officer.OtherDescription != value)
                {
                    Entity.Officer.OtherDescription = value;
                    NotifyPropertyChanged("FunctionPrecision");
                }
            }

        }
        public bool IsPowerOfAttorney
        {
            get { return Entity.IsPowerOfAttorney; }
            set
            {
                if (Entity.IsPowerOfAttorney != value)
                {
                    Entity.IsPowerOfAttorney = value;
                    NotifyPropertyChanged("IsPowerOfAttorney");
                }
            }
        }
        /// <summary>
        /// The signature names are read-only here but are still validated under these property
        /// names.
        /// </summary>
        public string DesignatedPersonFirstName
        {
            get { return Entity.FirstNameSignature; }
        }
        public string DesignatedPersonLastName
        {
            get { return Entity.LastNameSignature; }
        }
        /// <summary>
        /// Holds the act code. IncorporationAct below gives the entity's full name, and setting the
        /// code raises only IncorporationActCode, not IncorporationAct.
        /// </summary>
        public string IncorporationActCode
        {
            get { return Entity.IncorporationAct; }
            set
            {
                if (Entity.IncorporationAct != value)
                {
                    Entity.IncorporationAct = value;
                    NotifyPropertyChanged("IncorporationActCode");
                }
            }
        }
        public string IncorporationAct
        {
            get { return Entity.IncorporationActFullName; }
        }
        public string OtherIncorporationAct
        {
            get { return Entity.OtherIncorporationAct; }
            set
            {
                if (Entity.OtherIncorporationAct != value)
                {
                    Entity.OtherIncorporationAct = value;
                    NotifyPropertyChanged("OtherIncorporationAct");
                }
            }
        }
        /// <summary>
        /// Both shareholder properties read a default (false, 0) with no shareholder and ignore
        /// writes in that case.
        /// </summary>
        public bool ShareMajority
        {
            get
            {
                if (Entity.Shareholder != null)
                    return Entity.Shareholder.HasSharesMajority;
                else return false;
            }
            set
            {
                if (Entity.Shareholder != null && Entity.Shareholder.HasSharesMajority != value)
                {
                    Entity.Shareholder.HasSharesMajority = value;
                    NotifyPropertyChanged("ShareMajority");
                }
            }
        }

        public int Rank
        {
            get
            {
                if (Entity.Shareholder != null)
                    return Entity.Shareholder.Rank;
                else return 0;
            }
            set
            {
                if (Entity.Shareholder != null && Entity.Shareholder.Rank != value)
                {
                    Entity.Shareholder.Rank = value;
                    NotifyPropertyChanged("Rank");
                }
            }
        }

        /// <summary>
        /// These names are the keys the validation manager checks; several of them lead to more
        /// than one entity check.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("Name", ValidateName);
            ValidationManager.Register("Address", ValidateAddress);
            ValidationManager.Register("DesignatedPersonFirstName", ValidateDesignatedPersonFirstName);
            ValidationManager.Register("DesignatedPersonLastName", ValidateDesignatedPersonLastName);
            ValidationManager.Register("IncorporationAct", ValidateIncorporationAct);
            ValidationManager.Register("DirectorSelectedFunctions", ValidateDirectorFunctions);
            ValidationManager.Register("OfficerSelectedFunctions", ValidateOfficerFunctions);
            ValidationManager.Register("FunctionPrecision", ValidateFunctionPrecision);
        }
        /// <summary>
        /// All three checks add to the same result each time Name is validated.
        /// </summary>
        private void ValidateName(ValidationResult result)
        {
            Entity.ValidateCorporateName(result);
            Entity.ValidateFirstName(result);
            Entity.ValidateLastName(result);
        }
        private void ValidateAddress(ValidationResult result)
        {
            Entity.ValidateAddresse(result);
        }
        private void ValidateDesignatedPersonFirstName(ValidationResult result)
        {
            Entity.ValidateFirstNameSignature(result);
        }
        private void ValidateDesignatedPersonLastName(ValidationResult result)
        {
            Entity.ValidateLastNameSignature(result);
        }
        private void ValidateIncorporationAct(ValidationResult result)
        {
            Entity.ValidateIncorporationAct(result);
        }
        /// <summary>
        /// The role validators leave the result untouched when their role is missing.
        /// </summary>
        private void ValidateFunctionPrecision(ValidationResult result)
        {
            if (Entity.Officer != null)
                Entity.Officer.ValidateOtherDescription(result);
        }
        private void ValidateOfficerFunctions(ValidationResult result)
        {
            if (Entity.Officer != null)
                Entity.Officer.ValidateFunctions(result);
        }
        private void ValidateDirectorFunctions(ValidationResult result)
        {
            if (Entity.Director != null)
                Entity.Director.ValidateFunctions(result);
        }

        /// <summary>
        /// Address is shown as its string form. Setting it picks the first AvailableAddresses entry
        /// whose ToString equals the value. Text that matches no entry sets Entity.Address to null,
        /// and two addresses with the same text resolve to the first.
        /// </summary>
        public string Address
        { 
            get { return Entity.Address.ToString(); }
            set
            {
                // A missing address compares as null, so assigning null when there is no address
                // does nothing.
                if ((Entity.Address == null ? null : Entity.Address.ToString()) != value)
                {
                    Entity.Address = Entity.AvailableAddresses.FirstOrDefault(x => x.ToString() == value);
                    NotifyPropertyChanged("Address");
                }
            }
        }
        /// <summary>
        /// Lazy projection, evaluated again on each enumeration. It yields the same strings the
        /// Address setter matches against.
        /// </summary>
        public IEnumerable<string> AvailableAddresses
        {
            get { return Entity.AvailableAddresses.Select(x => x.ToString()); }
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        internal REQNewEntity Entity { get; private set; }

        /// <summary>
        /// Null until the first successful load in AvailableActorAddresses.
        /// </summary>
        private List<OBVATO.Core.DataObjects.Address> m_AvailableActorAddresses;
        private string m_Function;
        private Context m_Context;
    }
}
