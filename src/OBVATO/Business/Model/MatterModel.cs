using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Types;
using OBVATO.Licensing;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Model of a matter (a file): its number, description and type data, its reference persons
    /// (client or supplier, responsibles...), its other parties, notes and classifications, and the
    /// rules a matter must meet before it is saved. The models of the matter types derive from it;
    /// Create gives the one that fits a matter.
    /// </summary>
    public class MatterModel : BusinessObjectModel, IDisposable
    {
        /// <summary>
        /// Matter type system ids that callers compare with (MatterTypeSystemIds).
        /// </summary>
        public enum MatterTypeAttributes
        {
            Supplier = MatterTypeSystemIds.Supplier
        }

        #region Fields

        private ReferencePersonCollectionModel m_ReferencePersonCollectionModel;
        private IntervenorCollectionModel m_IntervenorCollectionModel;
        private NoteCollectionModel m_NoteCollectionModel;
        private ClassificationItemLinkCollectionModel m_Classifications;
        private JudicialDistrictModel m_JudicialDistrictModel;
        private string m_JudicialDistrictCourtNumber;
        private NumberParts m_NumberParts;
        private List<MatterCollectionItemModel> m_MatterInstances;
        private bool? m_MatterAlreadyInstancied;

        #endregion

        #region Constructors

        public MatterModel(Matter matter)
            : base(matter)
        {
        }

        /// <summary>
        /// The model that fits the matter: by the class of the matter object first (corporate book,
        /// employee, development, client and form matters), then by the system id of its type.
        /// With preloadData, the objects the edit window shows are loaded at once.
        /// </summary>
        public static MatterModel Create(Matter matter, bool preloadData = false)
        {
            MatterModel model;
            if (matter is CorporateBookMatter)
                model = new CorporateBookMatterModel((CorporateBookMatter)matter);
            else if (matter is EmployeeMatter)
                model = new EmployeeMatterModel((EmployeeMatter)matter);
            else if (matter is DevMatter)
                model = new DevMatterModel((DevMatter)matter);
            else if (matter is ClientMatter)
                model = new ClientMatterModel(matter);
            else if (matter is FormMatter)
                model = new FormMatterModel(matter);
            else
            {
                switch (matter.MatterTypeSystemId)
                {
                    case MatterTypeSystemIds.Civil:
                    case MatterTypeSystemIds.Labor:
                        model = new CivilMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.Familial:
                        model = new FamilyMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.Criminal:
                        model = new CriminalMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.TAQ:
                        model = new TAQMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.LegalOpinion:
                        model = new LegalOpinionMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.Other:
                        model = new OtherMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.Supplier:
                        model = new SupplierMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.MatterManage:
                        model = new MatterManagerModel(matter);
                        break;
                    case MatterTypeSystemIds.GeneralInvoice:
                        model = new GeneralInvoiceMatterModel(matter);
                        break;
                    case MatterTypeSystemIds.Client:
                        model = new ClientMatterModel(matter);
                        break;
                    default:
                        model = new MatterModel(matter);
                        break;
                }
            }

            if (preloadData)
                model.PreloadData();
            return model;
        }

        #endregion

        #region Matter

        public Matter Matter
        {
            get { return Data as Matter; }
        }

        public Matter GetMatter()
        {
            return Matter;
        }

        /// <summary>
        /// The date the matter was closed (its End); null while it is open.
        /// </summary>
        public DateTime? ClosedDate
        {
            get { return Matter != null ? Matter.End : null; }
        }

        public bool IsRestricted
        {
            get { return Matter != null && Matter.IsRestricted; }
        }

        /// <summary>
        /// The data of the matter type (civil, criminal, family... metadata); null when the type has
        /// none.
        /// </summary>
        public BaseMetaData MetaData
        {
            get
            {
                MetaData metaData = Matter.MatterTypeMetaData;
                return metaData != null ? metaData.MetaDataObject : null;
            }
        }

        public string Number
        {
            get { return Matter.Number; }
            set
            {
                if (Matter.Number != value)
                {
                    Matter.Number = value;
                    NotifyPropertyChanged("Number");
                }
            }
        }

        public string Description
        {
            get { return Matter.Description; }
            set
            {
                if (Matter.Description != value)
                {
                    Matter.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }

        public string JurisMandatId
        {
            get { return Matter.JurisMandatId; }
            set
            {
                if (Matter.JurisMandatId != value)
                {
                    Matter.JurisMandatId = value;
                    NotifyPropertyChanged("JurisMandatId");
                }
            }
        }

        public JCLanguage Language
        {
            get { return Matter.Language; }
            set
            {
                Matter.Language = value;
                NotifyPropertyChanged("Language");
            }
        }

        public int ParentId
        {
            get { return Matter.ParentId; }
            set
            {
                if (Matter.ParentId != value)
                {
                    Matter.ParentId = value;
                    NotifyPropertyChanged("ParentId");
                }
            }
        }

        public InfoBureau InfoBureauRef
        {
            get { return Matter.InfoBureauRef; }
            set
            {
                if (Matter.InfoBureauRef != value)
                {
                    Matter.InfoBureauRef = value;
                    NotifyPropertyChanged("InfoBureauRef");
                }
            }
        }

        public bool IsExternal
        {
            get { return Matter.IsExternal; }
        }

        /// <summary>
        /// The id of the matter type (its classification item).
        /// </summary>
        public int TypeId
        {
            get { return Matter.MatterTypeId; }
        }

        /// <summary>
        /// The system id of the matter type (MatterTypeSystemIds).
        /// </summary>
        public int TypeSystemId
        {
            get { return Matter.MatterTypeSystemId; }
        }

        public string MatterTypeName
        {
            get
            {
                ClassificationItem type = Matter.MatterTypeRef;
                return type != null && type.Value != null ? type.Value.Value : string.Empty;
            }
        }

        /// <summary>
        /// The name of the matter's client (of its supplier for a supplier matter).
        /// </summary>
        public string ClientOrSupplierName
        {
            get
            {
                Intervenor intervenor = Matter.GetClientOrSupplier();
                return intervenor != null && intervenor.Actor != null ? intervenor.Actor.DisplayName : string.Empty;
            }
        }

        public bool IsLegalMatter
        {
            get { return BTMatter.IsLegalMatter(TypeSystemId); }
        }

        /// <summary>
        /// Whether the user may change the matter (matter permission and that of its type).
        /// </summary>
        public bool CanEdit
        {
            get { return BTMatter.CanEditMatter(Matter); }
        }

        /// <summary>
        /// Whether the licence gives the court services (plumitif, court house schedules).
        /// </summary>
        public bool HasFPCERights
        {
            get { return LicensingRights.IsAllowed(LicensingRights.c_ModuleFPCE, false, Context).Successful; }
        }

        #endregion

        #region Court number

        public string GetCourtNumber()
        {
            return BTMatter.GetMatterCourtNumber(Matter);
        }

        /// <summary>
        /// Whether the matter type has a court number and the matter has one.
        /// </summary>
        public bool ContainCourtNumber()
        {
            return BTMatter.IsMatterTypeWithCourtNumber(Matter) && !string.IsNullOrEmpty(GetCourtNumber());
        }

        /// <summary>
        /// Whether the court number is taken as typed: it is then not checked, and the jurisdiction
        /// name is not taken from the judicial district.
        /// </summary>
        public bool DisableNumberValidation
        {
            get
            {
                ICourtNumberMetaData metaData = MetaData as ICourtNumberMetaData;
                return metaData != null && metaData.DisableNumberValidation;
            }
            set
            {
                ICourtNumberMetaData metaData = MetaData as ICourtNumberMetaData;
                if (metaData != null && metaData.DisableNumberValidation != value)
                {
                    metaData.DisableNumberValidation = value;
                    NotifyPropertyChanged("DisableNumberValidation");
                    NotifyPropertyChanged("JuridictionName");
                }
            }
        }

        /// <summary>
        /// The judicial district and jurisdiction that the court number names; null when the number
        /// names none. It is found again when the court number changes.
        /// </summary>
        public JudicialDistrictModel JuridicialDistrictModel
        {
            get
            {
                string courtNumber = GetCourtNumber();
                if (courtNumber != m_JudicialDistrictCourtNumber)
                {
                    m_JudicialDistrictCourtNumber = courtNumber;
                    m_JudicialDistrictModel = null;
                    if (!string.IsNullOrEmpty(courtNumber))
                    {
                        JudicialDistrict district = BTJudicialDistrict.GetFromQCCourtNumber(courtNumber, Context);
                        Jurisdiction jurisdiction = district != null ? BTJurisdiction.GetFromQCCourtNumber(courtNumber, Context) : null;
                        if (jurisdiction != null)
                            m_JudicialDistrictModel = new JudicialDistrictModel(district, jurisdiction);
                    }
                }
                return m_JudicialDistrictModel;
            }
        }

        #endregion

        #region Persons and related objects

        /// <summary>
        /// The reference persons of the matter (client or supplier, responsibles...).
        /// </summary>
        public ReferencePersonCollectionModel ReferencePersonCollectionModel
        {
            get
            {
                if (m_ReferencePersonCollectionModel == null)
                {
                    m_ReferencePersonCollectionModel = new ReferencePersonCollectionModel(Matter.Intervenors, TypeSystemId, IsExternal, Context);
                    m_ReferencePersonCollectionModel.CollectionChanged += ReferencePersons_CollectionChanged;
                    m_ReferencePersonCollectionModel.CollectionItemModified += ReferencePersons_CollectionItemModified;
                }
                return m_ReferencePersonCollectionModel;
            }
        }

        /// <summary>
        /// The other parties of the matter.
        /// </summary>
        public IntervenorCollectionModel IntervenorCollectionModel
        {
            get
            {
                if (m_IntervenorCollectionModel == null)
                    m_IntervenorCollectionModel = new IntervenorCollectionModel(Matter.Intervenors, TypeSystemId, IsExternal);
                return m_IntervenorCollectionModel;
            }
        }

        public NoteCollectionModel NoteCollectionModel
        {
            get
            {
                if (m_NoteCollectionModel == null)
                    m_NoteCollectionModel = new NoteCollectionModel(Matter.Notes);
                return m_NoteCollectionModel;
            }
        }

        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_Classifications == null)
                    m_Classifications = new ClassificationItemLinkCollectionModel(Matter.Classifications);
                return m_Classifications;
            }
        }

        /// <summary>
        /// The reference persons that have an actor, one for each actor (an actor with two roles
        /// is given once).
        /// </summary>
        public List<Intervenor> ReferencePersonGroupedByActor
        {
            get
            {
                return BTIntervenor.GetReferencePersons(Matter)
                    .Where(x => x.ActorId != 0)
                    .GroupBy(x => x.ActorId)
                    .Select(x => x.First())
                    .ToList();
            }
        }

        /// <summary>
        /// The other parties are read again from the matter's intervenors (after a save, an
        /// intervenor may have changed role).
        /// </summary>
        public void DesktopRefreshIntervenors()
        {
            m_IntervenorCollectionModel = null;
            NotifyPropertyChanged("IntervenorCollectionModel");
        }

        private void ReferencePersons_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnReferencePersonsChanged();
        }

        private void ReferencePersons_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            if (e.PropertyName == null || e.PropertyName == "ActorId" || e.PropertyName == "RoleId")
                OnReferencePersonsChanged();
        }

        /// <summary>
        /// The number of a new matter is made again when its client (or supplier) number changes:
        /// the number expression may put it in.
        /// </summary>
        private void OnReferencePersonsChanged()
        {
            if (m_NumberParts != null && IsNew && m_NumberParts.ClientNumber != GetClientOrSupplierNumber())
            {
                m_NumberParts = null;
                NotifyPropertyChanged("NumberParts");
                NotifyPropertyChanged("FormattedPeekedNumber");
            }
            NotifyPropertyChanged("ReferencePersonGroupedByActor");
            NotifyPropertyChanged("ClientOrSupplierName");
        }

        public ClientBO GetClientMetaData()
        {
            Intervenor intervenor = BTIntervenor.GetClient(Matter);
            if (intervenor == null || intervenor.Actor == null)
                return null;
            return BTActor.GetClientBO(intervenor.Actor, false);
        }

        public SupplierBO GetSupplierMetaData()
        {
            Intervenor intervenor = BTIntervenor.GetSupplier(Matter);
            if (intervenor == null || intervenor.Actor == null)
                return null;
            return BTActor.GetSupplierBO(intervenor.Actor, true);
        }

        #endregion

        #region Instances

        /// <summary>
        /// The instances of the matter (a matter goes on in a new instance before another court),
        /// from the first to the last, this one included.
        /// </summary>
        public List<MatterCollectionItemModel> MatterInstances
        {
            get
            {
                if (m_MatterInstances == null)
                {
                    // Back to the first instance, then forward from instance to instance; an id
                    // seen twice ends the walk.
                    var seen = new HashSet<int>();
                    Matter first = Matter;
                    while (first.PreviousInstance != null && seen.Add(first.Id))
                        first = first.PreviousInstance;

                    var matters = new List<Matter>();
                    seen.Clear();
                    Matter current = first;
                    while (current != null && seen.Add(current.Id))
                    {
                        matters.Add(current.Id == Id ? Matter : current);
                        current = current.Id != 0 ? GetNextInstance(current) : null;
                    }
                    m_MatterInstances = matters.Select(x => new MatterCollectionItemModel(x, Context)).ToList();
                }
                return m_MatterInstances;
            }
        }

        /// <summary>
        /// Whether a new instance was already made of the matter.
        /// </summary>
        public bool MatterAlreadyInstancied
        {
            get
            {
                if (!m_MatterAlreadyInstancied.HasValue)
                    m_MatterAlreadyInstancied = BTMatter.IsAlreadyInstanciated(Context, Id);
                return m_MatterAlreadyInstancied.Value;
            }
        }

        public void ReloadMatterInstances()
        {
            m_MatterInstances = null;
            m_MatterAlreadyInstancied = null;
            NotifyPropertyChanged("MatterInstances");
            NotifyPropertyChanged("MatterAlreadyInstancied");
        }

        private Matter GetNextInstance(Matter matter)
        {
            var matters = new MatterCollection(Context);
            matters.Load(new Criterion(MatterEntity.Matter, MatterAttributes.PreviousInstanceId, matter.Id, Criterion.Operators.Equal), 0, 1);
            return matters.FirstOrDefault();
        }

        #endregion

        #region Number

        /// <summary>
        /// For a new matter, the number that its number expression will give it (and its editable
        /// parts); null for a saved matter.
        /// </summary>
        public NumberParts NumberParts
        {
            get
            {
                if (m_NumberParts == null && IsNew && Matter.MatterTypeRef != null)
                {
                    NumberExpression expression = GetNumberExpression();
                    if (expression != null)
                        m_NumberParts = new NumberParts(expression, GetClientOrSupplierNumber());
                }
                return m_NumberParts;
            }
        }

        /// <summary>
        /// The number a new matter will have if nobody takes it first.
        /// </summary>
        public string FormattedPeekedNumber
        {
            get { return NumberParts != null ? NumberParts.FormattedPeekedNumber : string.Empty; }
        }

        /// <summary>
        /// The number of the client (of the supplier for a supplier matter) that the number
        /// expression puts in the matter number.
        /// </summary>
        protected virtual string GetClientOrSupplierNumber()
        {
            if (TypeSystemId == MatterTypeSystemIds.Supplier)
            {
                SupplierBO supplier = GetSupplierMetaData();
                return supplier != null ? supplier.Number : string.Empty;
            }
            ClientBO client = GetClientMetaData();
            return client != null ? client.Number : string.Empty;
        }

        /// <summary>
        /// Gives the matter the next number of its number expression; the matter keeps the
        /// expression (as the matter import does), which its renumbering splits the number with.
        /// For an expression with editable parts, the parts the user typed are kept, with the
        /// number in its bracketed form.
        /// </summary>
        public virtual void SetNextNumber()
        {
            NumberExpression expression = GetNumberExpression();
            if (expression == null)
                return;

            string nextNumber = expression.GetNextNumber(GetClientOrSupplierNumber());
            Matter.MatterNumberExpression = new MatterNumberExpressionMetaData { Expression = expression.Expression };
            if (expression.Version != null)
            {
                NumberParts parts = NumberParts ?? new NumberParts(expression, GetClientOrSupplierNumber());
                string numberExpression;
                Number = parts.ApplyEditableParts(nextNumber, out numberExpression);
                Matter.MatterNumberExpression.NumberExpression = numberExpression;
            }
            else
            {
                Number = nextNumber;
            }
        }

        /// <summary>
        /// Back to automatic numbering: a new matter loses the number it was given, so the save
        /// gives it the next number of its expression, made again from the current client.
        /// </summary>
        public void ResetNumber()
        {
            if (!IsNew)
                return;
            Number = null;
            m_NumberParts = null;
            NotifyPropertyChanged("NumberParts");
            NotifyPropertyChanged("FormattedPeekedNumber");
        }

        private NumberExpression GetNumberExpression()
        {
            return BTNumberExpression.GetForMatter(Data.ClassId, Matter.MatterTypeRef, Context);
        }

        #endregion

        #region Validation

        /// <summary>
        /// Whether the custom fields of the matter type are left unchecked (a matter made by a
        /// wizard gets them later).
        /// </summary>
        public bool DisableMatterCustomMetaDataValidation { get; set; }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register("ReferencePersonCollectionModel", ValidateReferencePersons);
            ValidationManager.Register("Number", ValidateNumber);
            ValidationManager.Register("MatterType", ValidateMatterType);
            ValidationManager.Register("InfoBureauRef", ValidateInfoBureau);
            ValidationManager.Register("CourtNumber", ValidateCourtNumber);
            ValidationManager.Register("CustomMetaData", ValidateCustomMetaData);
        }

        /// <summary>
        /// A number is used by one matter only. A new matter without a number gets the next one
        /// at the save: its editable parts must then be filled. A client without a number (a
        /// company that the Quebec incorporation wizard has not made a client) leaves the
        /// expression's client number empty, as the matter import numbers it.
        /// </summary>
        protected virtual void ValidateNumber(ValidationResult result)
        {
            if (!string.IsNullOrEmpty(Number))
            {
                if (BTMatter.IsUsedMatterNumber(Id, Number, Context))
                    result.ErrorMessage = CoreStrings.ErrorExistMatterNumber;
                return;
            }

            if (IsNew && NumberParts != null && NumberParts.HasEmptyEditablePart)
                result.ErrorMessage = CoreStrings.OneOrManyEditablePartEmpty;
        }

        /// <summary>
        /// A matter has one client (one supplier for a supplier matter) and one matter
        /// responsible; at most one client responsible, the one that the client imposes if it does.
        /// Only the roles that the matter type gives are checked; a person without an actor is not
        /// counted.
        /// </summary>
        protected virtual void ValidateReferencePersons(ValidationResult result)
        {
            var persons = ReferencePersonCollectionModel.Where(x => x.Role != null && x.ActorId != 0).ToList();
            List<ClassificationItem> roles = ReferencePersonCollectionModel.Roles;
            Func<int, bool> hasRole = systemId => roles.Any(x => x.SystemId == systemId);
            Func<int, List<IntervenorCollectionItemModel>> withRole = systemId => persons.Where(x => x.Role.SystemId == systemId).ToList();

            if (TypeSystemId == MatterTypeSystemIds.Supplier)
            {
                if (hasRole(IntervenorRoleSystemIds.Supplier))
                {
                    int suppliers = withRole(IntervenorRoleSystemIds.Supplier).Count;
                    if (suppliers == 0)
                    {
                        result.ErrorMessage = ModelStrings.ErrorNoSupplier;
                        return;
                    }
                    if (suppliers > 1)
                    {
                        result.ErrorMessage = ModelStrings.ErrorOnlyOneSupplier;
                        return;
                    }
                }
            }
            else if (hasRole(IntervenorRoleSystemIds.Client))
            {
                var clients = withRole(IntervenorRoleSystemIds.Client);
                if (clients.Count == 0)
                {
                    result.ErrorMessage = ModelStrings.ErrorNoClient;
                    return;
                }
                if (clients.Count > 1)
                {
                    result.ErrorMessage = ModelStrings.ErrorOnlyOneClient;
                    return;
                }

                var clientResponsibles = withRole(IntervenorRoleSystemIds.ClientResponsible);
                if (clientResponsibles.Count > 1)
                {
                    result.ErrorMessage = ModelStrings.ErrorOnlyOneClientResponsible;
                    return;
                }

                ClientBO client = BTActor.GetClientBO(clients[0].ActorId, Context, false);
                if (client != null && client.ImposedResponsible && client.ResponsibleId.HasValue
                    && clientResponsibles.Any(x => x.ActorId != client.ResponsibleId.Value))
                {
                    result.ErrorMessage = ModelStrings.ErrorImposedClientResponsible;
                    return;
                }
            }

            if (hasRole(IntervenorRoleSystemIds.MatterResponsible))
            {
                int responsibles = withRole(IntervenorRoleSystemIds.MatterResponsible).Count;
                if (responsibles == 0)
                    result.ErrorMessage = ModelStrings.ErrorNoMatterResponsible;
                else if (responsibles > 1)
                    result.ErrorMessage = ModelStrings.ErrorOnlyOneMatterResponsible;
            }
        }

        protected void ValidateMatterType(ValidationResult result)
        {
            if (Matter.MatterTypeRef == null)
                result.ErrorMessage = ModelStrings.ErrorNoMatterType;
        }

        protected void ValidateInfoBureau(ValidationResult result)
        {
            if (Matter.InfoBureauRef == null)
                result.ErrorMessage = ModelStrings.ErrorNoInfoBureau;
        }

        /// <summary>
        /// A court number is checked (format and check digit) unless its validation is turned off.
        /// </summary>
        protected void ValidateCourtNumber(ValidationResult result)
        {
            string courtNumber = GetCourtNumber();
            if (!DisableNumberValidation && !string.IsNullOrEmpty(courtNumber) && !new JCQuebecCourtNumber(courtNumber).IsValid)
                result.ErrorMessage = ModelStrings.ErrorInvalidCourtNumber;
        }

        /// <summary>
        /// Each required custom field of the matter type has a value; the field that has none is
        /// marked for its control.
        /// </summary>
        protected void ValidateCustomMetaData(ValidationResult result)
        {
            CustomMatterMetaData custom = Matter.CustomMetaData;
            if (custom == null || custom.CustomMatterMetaDataKeyValues == null)
                return;

            foreach (CustomMatterMetaDataKeyValue field in custom.CustomMatterMetaDataKeyValues)
            {
                bool missing = !DisableMatterCustomMetaDataValidation && field.IsRequired
                    && field.BoolValue == null && field.DateValue == null && string.IsNullOrEmpty(field.StringValue)
                    && field.IntegerValue == null && field.DecimalValue == null;
                field.PropertyError = missing ? ModelStrings.ErrorCustomMetaDataIsRequired : null;
                if (missing)
                    result.ErrorMessage = ModelStrings.ErrorCustomMetaDataIsRequired;
            }
        }

        /// <summary>
        /// The matter's rules, then each of its collections; every one is checked so that every
        /// message is known.
        /// </summary>
        public override bool IsValid()
        {
            bool isValid = base.IsValid();
            if (!ReferencePersonCollectionModel.IsValid())
                isValid = false;
            if (!IntervenorCollectionModel.IsValid())
                isValid = false;
            if (!NoteCollectionModel.IsValid())
                isValid = false;
            if (!Classifications.IsValid())
                isValid = false;
            return isValid;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            const string bullet = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            errors.Add(ReferencePersonCollectionModel.GetCollectionErrorMsg(ReferencePersonCollectionModel.Name, bullet, errorLevel));
            errors.Add(IntervenorCollectionModel.GetCollectionErrorMsg(IntervenorCollectionModel.Name, bullet, errorLevel));
            errors.Add(NoteCollectionModel.GetCollectionErrorMsg(NoteCollectionModel.Name, bullet, errorLevel));
            errors.Add(Classifications.GetCollectionErrorMsg(Classifications.Name, bullet, errorLevel));
        }

        #endregion

        #region Data

        /// <summary>
        /// A new matter without a number gets the next number of its expression once it is valid,
        /// so that no number is used up by a matter that is not saved.
        /// </summary>
        public override Status Save()
        {
            if (IsNew && string.IsNullOrEmpty(Number))
            {
                if (!IsValid())
                    return Status.InvalidObject;
                SetNextNumber();
            }
            return base.Save();
        }

        protected override void DetachData()
        {
            base.DetachData();
            if (m_ReferencePersonCollectionModel != null)
            {
                m_ReferencePersonCollectionModel.CollectionChanged -= ReferencePersons_CollectionChanged;
                m_ReferencePersonCollectionModel.CollectionItemModified -= ReferencePersons_CollectionItemModified;
            }
            m_ReferencePersonCollectionModel = null;
            m_IntervenorCollectionModel = null;
            m_NoteCollectionModel = null;
            m_Classifications = null;
            m_JudicialDistrictModel = null;
            m_JudicialDistrictCourtNumber = null;
            m_NumberParts = null;
            m_MatterInstances = null;
            m_MatterAlreadyInstancied = null;
        }

        /// <summary>
        /// The model lets go of its matter: it no longer follows its changes.
        /// </summary>
        public void Dispose()
        {
            Data = null;
        }

        #endregion
    }
}
