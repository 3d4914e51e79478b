using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Base of every persistent data object. The values are kept in an attribute collection keyed
    /// by the object's attribute enums; the data access instance of the subclass (GetDAInstance)
    /// loads and saves that collection through the context's storage. Changes are tracked by a
    /// BOChangeTracker started once the object is built or loaded, and the validation rules that
    /// subclasses register in InitializeValidationManager decide IsValid.
    /// </summary>
    public abstract class BusinessObject : IBusinessObject, INotifyPropertyChanged, IDataErrorInfo, IEditableObject
    {
        #region Private fields

        // Action ids of the permission manager: read, save, delete.
        private const int c_ReadAction = 1;
        private const int c_SaveAction = 2;
        private const int c_DeleteAction = 4;

        private JCAttributeCollection m_attributes;
        private Context m_context;
        private BOChangeTracker m_changeTracker;
        private ValidationManager m_validationManager;
        private DataAccessBase m_dataAccessInstance;
        private readonly List<ILazy> m_dependencies = new List<ILazy>();
        private LazyBusinessObjectCollection<NotificationCollection> m_notifications;
        private LazyBusinessObjectCollection<DataPermissionCollection> m_permissions;
        private LazyBusinessObjectCollection<BusinessObjectPropertyCollection> m_properties;
        private bool m_isNew;
        private bool m_isDirty;
        private bool m_isDeleted;
        private bool m_isLoaded;
        private bool m_isLoading;
        private bool m_isValidating;
        private JCAttributeCollection m_editSnapshot;
        private Logger m_logger;

        #endregion

        #region Constructors

        protected BusinessObject(Context context = null) : this(0, context)
        {
        }

        /// <summary>
        /// An id of 0 gives a new object; any other id is only recorded: Load reads the row.
        /// </summary>
        protected BusinessObject(int internalId, Context context = null)
        {
            m_attributes = new JCAttributeCollection();
            m_attributes[StandardAttributes.Id] = internalId;
            m_isNew = internalId == 0;
            Construct(context);
        }

        /// <summary>
        /// Builds the object over attributes already read from storage (a collection row); the
        /// object is new only when they hold no id.
        /// </summary>
        protected BusinessObject(JCAttributeCollection attributes, Context context = null)
        {
            m_attributes = attributes ?? new JCAttributeCollection();
            m_isNew = Convert.ToInt32(m_attributes[StandardAttributes.Id]) == 0;
            m_isLoaded = !m_isNew;
            Construct(context);
        }

        private void Construct(Context context)
        {
            m_context = context ?? Contexts.Instance.CurrentContext;
            m_changeTracker = new BOChangeTracker(this);
            if (m_context != null && m_context.IsReadOnly)
                m_changeTracker.Disable();

            // Values that Initialize sets up are not edits.
            Initialize();
            m_changeTracker.Start();
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Creates the lazy references and dependencies of the object; called once by the
        /// constructor, before tracking starts.
        /// </summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// Registers the validation rules; called on first use of ValidationManager.
        /// </summary>
        protected virtual void InitializeValidationManager()
        {
        }

        /// <summary>
        /// Creates the data access bound to the context's storage for this type.
        /// </summary>
        internal abstract DataAccessBase GetDAInstance();

        /// <summary>
        /// Called once the attributes are read from storage (by Load or by a collection load), to
        /// populate what is derived from them.
        /// </summary>
        internal virtual void FinishLoad()
        {
            m_isNew = false;
            m_isLoaded = true;
        }

        #endregion

        #region Load

        /// <summary>
        /// Loads the object from storage by its id.
        /// </summary>
        public Status Load()
        {
            return DoLoadInStorage(() => DataAccessInstance.Load(Id, Attributes));
        }

        /// <summary>
        /// Loads the object from the first row whose columns equal the filter's values.
        /// </summary>
        public Status Load(JCAttributeCollection filter)
        {
            return DoLoadInStorage(() => DataAccessInstance.Load(filter, Attributes));
        }

        /// <summary>
        /// Loads the object from the row that matches the criteria.
        /// </summary>
        public Status Load(ICriteria criteria)
        {
            return DoLoadInStorage(() => DataAccessInstance.Load(criteria, Attributes));
        }

        /// <summary>
        /// Reads the row again: pending changes are lost.
        /// </summary>
        public Status Refresh()
        {
            if (IsNew)
                return Status.Success;

            foreach (ILazy dependency in m_dependencies.Concat(LoadedSideCollections).ToList())
                dependency.Reset();

            return Load();
        }

        private Status DoLoadInStorage(Func<Status> load)
        {
            Status status = Status.UnknownError;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Load"))
            {
                if (!PermissionManager.Instance.CouldHaveAccess(GetType(), c_ReadAction, Context))
                {
                    logger.Warn("Insufficient privileges.");
                    return Status.InvalidRight;
                }

                m_changeTracker.Stop();
                m_isLoading = true;
                DbStorageRef storageRef = Context.Storage.NewReference();
                try
                {
                    storageRef.Open(true);
                    status = load();
                    storageRef.Close();
                }
                catch (Exception exp)
                {
                    status = storageRef.Close(exp);
                    logger.Error("an exception occurred when trying to load {0}. {1}", GetType().Name, exp.Message);
                }

                // A row read for a restricted type is kept only when this object may be read.
                if (status == Status.Success && !PermissionManager.Instance.HasAccess(this, c_ReadAction))
                    status = Status.InvalidRight;

                if (status == Status.Success)
                {
                    FinishLoad();
                    NotifyPropertyChanged(string.Empty);
                }

                m_isLoading = false;
                StartTracker();
            }
            return status;
        }

        #endregion

        #region Save and delete

        /// <summary>
        /// Validates the object, then saves it with its dependencies in one transaction.
        /// </summary>
        public Status Save()
        {
            Status status = Status.Success;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Save"))
            {
                bool allowed = IsNew
                    ? PermissionManager.Instance.CouldHaveAccess(GetType(), c_SaveAction, Context)
                    : PermissionManager.Instance.HasAccess(this, c_SaveAction);
                if (!allowed)
                {
                    logger.Warn("Insufficient privileges.");
                    return Status.InvalidRight;
                }

                if (!IsDeleted && !IsValid())
                    return Status.InvalidObject;

                status = Context.Storage.Transaction(DoSave, true);

                if (status == Status.Success)
                    m_changeTracker.Clear();
            }
            return status;
        }

        /// <summary>
        /// Deletes the object and its dependencies in one transaction.
        /// </summary>
        public Status Delete()
        {
            Status status = Status.Success;

            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Delete"))
            {
                if (!PermissionManager.Instance.HasAccess(this, c_DeleteAction))
                {
                    logger.Warn("Insufficient privileges.");
                    return Status.InvalidRight;
                }

                status = Context.Storage.Transaction(DoDelete, true);

                if (status == Status.Success)
                    m_changeTracker.Clear();
            }
            return status;
        }

        /// <summary>
        /// Writes the object's attributes, then its dependencies, inside the caller's transaction.
        /// An object flagged deleted is deleted instead.
        /// </summary>
        public virtual Status DoSave()
        {
            if (IsDeleted)
                return IsNew ? Status.Success : DoDelete();

            Status status = Status.Success;
            bool wasNew = IsNew;

            if (wasNew || IsDirty || m_changeTracker.HasChanged())
            {
                string user = CurrentUserName;
                if (!string.IsNullOrEmpty(user))
                {
                    if (wasNew)
                        Attributes[TrackingAttributes.CreatedBy] = user;
                    Attributes[TrackingAttributes.ModifiedBy] = user;
                }

                // The data access leaves null values out of an update: a value cleared since the
                // object was read is handed to it as DBNull, so that the column is emptied.
                List<Enum> cleared = wasNew ? new List<Enum>() : m_changeTracker.Changes.Keys.Where(x => Attributes[x] == null).ToList();
                foreach (Enum attribute in cleared)
                    Attributes[attribute] = DBNull.Value;
                status = DataAccessInstance.Save(Attributes, wasNew);
                foreach (Enum attribute in cleared.Where(x => Attributes[x] is DBNull))
                    Attributes[attribute] = null;
                if (status != Status.Success)
                    return status;

                m_isNew = false;
                m_isLoaded = true;
                SavedEvent?.Invoke(this, new SavedEventArgs(wasNew ? SavedState.Created : SavedState.Updated));
            }

            // The dependencies are written once the object has its id, which they refer to.
            foreach (ILazy dependency in m_dependencies.Concat(LoadedSideCollections))
            {
                status = dependency.Save();
                if (status != Status.Success)
                    return status;
            }

            // The new id is notified before the tracker is cleared, so it is not taken for an edit.
            if (wasNew)
                NotifyPropertyChanged(nameof(Id));
            m_changeTracker.Clear();
            IsDirty = false;
            return status;
        }

        /// <summary>
        /// Deletes the dependencies, then the object, inside the caller's transaction. An object
        /// that meta data still refers to is not deleted (ObjectInUse).
        /// </summary>
        public virtual Status DoDelete()
        {
            Status status = Status.Success;

            if (IsNew)
            {
                m_isDeleted = true;
                return status;
            }

            IEnumerable<MetaDataDependency> metaDataDependencies = MetaDataDependencies.Instance.Get(ClassId);
            if (metaDataDependencies != null && metaDataDependencies.Any())
            {
                status = DataAccessInstance.CheckReferenceInMetaData(Id, metaDataDependencies);
                if (status != Status.Success)
                    return status;
            }

            foreach (ILazy dependency in m_dependencies.Concat(LoadedSideCollections))
            {
                status = dependency.Delete();
                if (status != Status.Success)
                    return status;
            }

            status = DataAccessInstance.Delete(Id, CurrentUserName, Context.UseHardDelete);
            if (status == Status.Success)
            {
                m_isDeleted = true;
                NotifyPropertyChanged(nameof(IsDeleted));
            }
            return status;
        }

        /// <summary>
        /// Records a modification without changing any value (the storage sets ModifiedOn).
        /// </summary>
        public Status Touch()
        {
            if (IsNew)
                return Status.InvalidObject;

            Status status;
            DbStorageRef storageRef = Context.Storage.NewReference();
            try
            {
                storageRef.Open(false);
                Attributes[TrackingAttributes.ModifiedBy] = CurrentUserName;
                status = DataAccessInstance.Touch(Attributes);
                storageRef.Close();
            }
            catch (Exception exp)
            {
                status = storageRef.Close(exp);
                Log.Error(exp);
            }
            return status;
        }

        /// <summary>
        /// True when the stored row was modified since this object read it.
        /// </summary>
        public bool HasConcurrentChange()
        {
            if (IsNew)
                return false;

            bool result = false;
            DbStorageRef storageRef = Context.Storage.NewReference();
            try
            {
                storageRef.Open(true);
                result = DataAccessInstance.HasConcurrentChange(Id, ModifiedOn);
                storageRef.Close();
            }
            catch (Exception exp)
            {
                storageRef.Close(exp);
                Log.Error(exp);
            }
            return result;
        }

        #endregion

        #region Validation

        /// <summary>
        /// Runs every registered rule; the messages are then read through ValidationManager or
        /// IDataErrorInfo.
        /// </summary>
        public virtual bool IsValid()
        {
            return RunValidation(true);
        }

        /// <summary>
        /// validateAll false stops at the first rule that fails (a quick check before an add);
        /// true is IsValid().
        /// </summary>
        public bool IsValid(bool validateAll)
        {
            return validateAll ? IsValid() : RunValidation(false);
        }

        private bool RunValidation(bool validateAll)
        {
            m_isValidating = true;
            bool isValid;
            try
            {
                isValid = ValidationManager.Validate(validateAll);
            }
            finally
            {
                m_isValidating = false;
            }
            if (!isValid && Context != null && Context.LogValidationErrors)
                Log.Warn("{0} {1} is not valid: {2}", GetType().Name, Id, string.Join("; ", ValidationManager.GetMessages()));
            NotifyPropertyChanged(nameof(Error));
            return isValid;
        }

        /// <summary>
        /// True while IsValid runs the rules.
        /// </summary>
        public bool IsValidating
        {
            get { return m_isValidating; }
        }

        /// <summary>
        /// Whether a change revalidates the object (the list views revalidate their changed
        /// items when it is set); on by default.
        /// </summary>
        public bool ValidateErrors { get; set; } = true;

        /// <summary>
        /// Whether the object's validation reports its warning rules (true by default); the screens
        /// set it false once the user has confirmed the object despite its warnings.
        /// </summary>
        public bool ValidateWarnings
        {
            get { return ValidationManager.ValidateWarnings; }
            set { ValidationManager.ValidateWarnings = value; }
        }

        public ValidationManager ValidationManager
        {
            get
            {
                if (m_validationManager == null)
                {
                    m_validationManager = new ValidationManager();
                    InitializeValidationManager();
                }
                return m_validationManager;
            }
        }

        /// <summary>
        /// All the current messages, one a line.
        /// </summary>
        public string Error
        {
            get { return string.Join(Environment.NewLine, ValidationManager.GetMessages()); }
        }

        /// <summary>
        /// Validates one property and gives its message (null when valid).
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                ValidationManager.Validate(propertyName);
                return ValidationManager.GetMessage(propertyName);
            }
        }

        #endregion

        #region Attribute setters

        /// <summary>
        /// Stores a value in the attributes; on a change the tracker records it and the property
        /// is notified. Returns true when the value changed.
        /// </summary>
        protected bool SetAttribute(Enum attribute, object value, [CallerMemberName] string propertyName = null)
        {
            object oldValue = Attributes[attribute];
            if (Equals(oldValue, value))
                return false;

            Attributes[attribute] = value;
            m_changeTracker.AddChange(attribute, oldValue, value);
            NotifyPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Tells that the property (given as an expression: () => Name) changed.
        /// </summary>
        protected void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            NotifyPropertyChanged(GetPropertyName(property));
        }

        protected bool SetAttribute<TProperty>(Enum attribute, object value, Expression<Func<TProperty>> property)
        {
            return SetAttribute(attribute, value, GetPropertyName(property));
        }

        /// <summary>
        /// Stores the id of a localizable string and keeps the string itself in the field. With
        /// notify false the attribute changes without a notification, so the tracker does not
        /// count it as an edit.
        /// </summary>
        protected bool SetAttribute(Enum attribute, LocalizableString value, ref LocalizableString field, [CallerMemberName] string propertyName = null, bool notify = true)
        {
            object newId = value != null ? (object)value.Id : null;
            if (ReferenceEquals(field, value) && Equals(Attributes[attribute], newId))
                return false;

            object oldId = Attributes[attribute];
            field = value;
            Attributes[attribute] = newId;
            if (notify)
            {
                m_changeTracker.AddChange(attribute, oldId, newId);
                NotifyPropertyChanged(propertyName);
            }
            return true;
        }

        /// <summary>
        /// Same as SetAttribute for nullable values: null clears the attribute.
        /// </summary>
        protected bool SetNullableAttribute<TValue>(Enum attribute, TValue? value, [CallerMemberName] string propertyName = null) where TValue : struct
        {
            return SetAttribute(attribute, value.HasValue ? (object)value.Value : null, propertyName);
        }

        protected bool SetNullableAttribute<TValue, TProperty>(Enum attribute, TValue? value, Expression<Func<TProperty>> property) where TValue : struct
        {
            return SetNullableAttribute(attribute, value, GetPropertyName(property));
        }

        /// <summary>
        /// For reference values (strings, arrays): null clears the attribute.
        /// </summary>
        protected bool SetNullableAttribute(Enum attribute, object value, [CallerMemberName] string propertyName = null)
        {
            return SetAttribute(attribute, value, propertyName);
        }

        protected bool SetNullableAttribute<TProperty>(Enum attribute, object value, Expression<Func<TProperty>> property)
        {
            return SetAttribute(attribute, value, GetPropertyName(property));
        }

        /// <summary>
        /// Sets a lazy reference: the referencing attribute takes the object's id and the property
        /// is notified; a new object's id once its first save gives it one, so that the next save of
        /// this object (or of its collection) writes it. Returns true when the reference changed.
        /// </summary>
        protected bool SetObjectProperty<T>(string propertyName, LazyBusinessObject<T> lazyObject, T value) where T : BusinessObject
        {
            if (lazyObject.Equals(value))
                return false;

            lazyObject.Value = value;
            if (value != null && value.IsNew && lazyObject.Attribute != null)
                value.SavedEvent += (sender, e) => { if (lazyObject.Equals(value)) SetAttribute(lazyObject.Attribute, value.Id, propertyName); };
            if (lazyObject.Attribute != null)
            {
                object oldId = Attributes[lazyObject.Attribute];
                object newId = value != null ? (object)value.Id : null;
                if (!Equals(oldId, newId))
                {
                    Attributes[lazyObject.Attribute] = newId;
                    m_changeTracker.AddChange(lazyObject.Attribute, oldId, newId);
                }
            }
            NotifyPropertyChanged(propertyName);
            return true;
        }

        protected bool SetObjectProperty<T>(LazyBusinessObject<T> lazyObject, T value, [CallerMemberName] string propertyName = null) where T : BusinessObject
        {
            return SetObjectProperty(propertyName, lazyObject, value);
        }

        protected bool SetObjectProperty<T, TProperty>(Expression<Func<TProperty>> property, LazyBusinessObject<T> lazyObject, T value) where T : BusinessObject
        {
            return SetObjectProperty(GetPropertyName(property), lazyObject, value);
        }

        /// <summary>
        /// A meta data object kept as JSON text in an attribute (its column holds the text): read
        /// from the text once, then the object held in the field, edited in place.
        /// </summary>
        protected T GetJsonAttribute<T>(Enum attribute, ref T field) where T : BaseMetaData
        {
            if (field == null)
            {
                object value = Attributes[attribute];
                if (value is T)
                    field = (T)value;
                else if (value is string && !string.IsNullOrWhiteSpace((string)value) && (string)value != "null")
                    field = JsonConvert.DeserializeObject<BaseMetaData>((string)value, new MetaDataConverter()) as T;
            }
            return field;
        }

        /// <summary>
        /// Keeps the object in the field and its JSON text in the attribute.
        /// </summary>
        protected bool SetJsonAttribute<T>(Enum attribute, T value, ref T field, [CallerMemberName] string propertyName = null) where T : BaseMetaData
        {
            field = value;
            return SetAttribute(attribute, value != null ? JsonConvert.SerializeObject(value) : null, propertyName);
        }

        /// <summary>
        /// Writes again the JSON text of an object held in a field, so that the edits made in place
        /// are saved (called before the attributes are written).
        /// </summary>
        protected void UpdateJsonAttribute<T>(Enum attribute, T field, string propertyName) where T : BaseMetaData
        {
            if (field != null)
                SetAttribute(attribute, JsonConvert.SerializeObject(field), propertyName);
        }

        /// <summary>
        /// The value that a reference attribute holds (the referenced object's id).
        /// </summary>
        public object GetRefId(Enum attribute)
        {
            return Attributes[attribute];
        }

        private static string GetPropertyName<TProperty>(Expression<Func<TProperty>> property)
        {
            Expression body = property.Body;
            if (body is UnaryExpression unary)
                body = unary.Operand;
            return (body as MemberExpression)?.Member.Name;
        }

        #endregion

        #region Dependencies

        /// <summary>
        /// Creates a child collection whose items refer to this object through itemAttribute; it
        /// is loaded on first read, saved after this object and deleted before it.
        /// </summary>
        protected LazyBusinessObjectCollection<C> CreateLazyDependency<C>(IBOCollectionCreator<C> creator, Enum itemAttribute, object parameter = null)
            where C : IBusinessObjectCollection
        {
            var dependency = new LazyBusinessObjectCollection<C>(creator, this, true, itemAttribute, Context, parameter);
            m_dependencies.Add(dependency);
            return dependency;
        }

        /// <summary>
        /// The lazy collections created by CreateLazyDependency.
        /// </summary>
        public IEnumerable<ILazy> Dependencies
        {
            get { return m_dependencies; }
        }

        /// <summary>
        /// Points itemAttribute of this object at the related object's id.
        /// </summary>
        public virtual void SyncWithRelatedObject(BusinessObject relatedObject, Enum itemAttribute)
        {
            if (relatedObject == null || itemAttribute == null)
                return;

            if (!Equals(Attributes[itemAttribute], relatedObject.Id))
            {
                object oldValue = Attributes[itemAttribute];
                Attributes[itemAttribute] = relatedObject.Id;
                m_changeTracker.AddChange(itemAttribute, oldValue, relatedObject.Id);
                IsDirty = true;
            }
        }

        /// <summary>
        /// The notifications left on the object (by class and id), read on first use.
        /// </summary>
        public NotificationCollection Notifications
        {
            get
            {
                if (m_notifications == null)
                    m_notifications = new LazyBusinessObjectCollection<NotificationCollection>(Singleton<NotificationCollectionCreator>.Instance, this, true, NotificationAttributes.ObjectId, Context);
                return m_notifications.Value;
            }
        }

        /// <summary>
        /// The accesses given to users on the object (by class and id), read on first use.
        /// </summary>
        public DataPermissionCollection Permissions
        {
            get
            {
                if (m_permissions == null)
                    m_permissions = new LazyBusinessObjectCollection<DataPermissionCollection>(Singleton<DataPermissionCollectionCreator>.Instance, this, true, DataPermissionAttributes.ObjectId, Context);
                return m_permissions.Value;
            }
        }

        /// <summary>
        /// The properties given to the object (by class and id), read on first use.
        /// </summary>
        public BusinessObjectPropertyCollection Properties
        {
            get
            {
                if (m_properties == null)
                    m_properties = new LazyBusinessObjectCollection<BusinessObjectPropertyCollection>(Singleton<BusinessObjectPropertyCollectionCreator>.Instance, this, true, BusinessObjectPropertyAttributes.ObjectId, Context);
                return m_properties.Value;
            }
        }

        /// <summary>
        /// Gives the object its properties read for a whole list at once (ActorCollection.FetchProperties).
        /// </summary>
        internal void SetLoadedProperties(BusinessObjectPropertyCollection collection)
        {
            if (m_properties == null)
                m_properties = new LazyBusinessObjectCollection<BusinessObjectPropertyCollection>(Singleton<BusinessObjectPropertyCollectionCreator>.Instance, this, true, BusinessObjectPropertyAttributes.ObjectId, Context);
            m_properties.Value = collection;
        }

        /// <summary>
        /// The notification, permission and property lists that were read: saved after the
        /// object (their changes only), deleted before it. Those never read are left alone.
        /// </summary>
        private IEnumerable<ILazy> LoadedSideCollections
        {
            get
            {
                foreach (ILazy side in new ILazy[] { m_notifications, m_permissions, m_properties })
                {
                    if (side != null && !side.IsNull())
                        yield return side;
                }
            }
        }

        #endregion

        #region Change tracking

        /// <summary>
        /// Restarts tracking from the current values (after a load).
        /// </summary>
        internal void StartTracker()
        {
            m_changeTracker.Clear();
            m_changeTracker.Start();
            IsDirty = false;
        }

        public ChangeTracker Tracker
        {
            get { return m_changeTracker; }
        }

        public bool HasChanged
        {
            get { return m_changeTracker.HasChanged(); }
        }

        /// <summary>
        /// True when the tracker holds a change of the attribute since the load or the save.
        /// </summary>
        public bool HasAttributeChanged(Enum attribute)
        {
            return m_changeTracker.Changes.ContainsKey(attribute);
        }

        /// <summary>
        /// The value the attribute had at the load or the last save: the first old value the
        /// tracker kept for it, else its current value (null when it was never set).
        /// </summary>
        public object OriginalAttributeValue(Enum attribute)
        {
            Change change;
            if (m_changeTracker.Changes.TryGetValue(attribute, out change))
                return change.Initial;
            object value;
            return Attributes.TryGetValue(attribute, out value) ? value : null;
        }

        public bool IsDirty
        {
            get { return m_isDirty; }
            set
            {
                if (m_isDirty != value)
                {
                    m_isDirty = value;
                    NotifyPropertyChanged(nameof(IsDirty));
                }
            }
        }

        /// <summary>
        /// Flags the object for deletion: the next save (its own or its collection's) deletes it.
        /// </summary>
        public bool IsDeleted
        {
            get { return m_isDeleted; }
            set
            {
                if (m_isDeleted != value)
                {
                    m_isDeleted = value;
                    if (value)
                        m_changeTracker.IsDirty = true;
                    NotifyPropertyChanged(nameof(IsDeleted));
                }
            }
        }

        #endregion

        #region Editing

        /// <summary>
        /// Starts an edit that CancelEdit can undo: the attributes are kept as they are now.
        /// </summary>
        public void BeginEdit()
        {
            if (m_editSnapshot == null)
                m_editSnapshot = Attributes.Clone();
        }

        /// <summary>
        /// Puts back the attributes kept by BeginEdit and notifies every property.
        /// </summary>
        public void CancelEdit()
        {
            if (m_editSnapshot == null)
                return;

            Attributes.Clear();
            foreach (KeyValuePair<Enum, object> attribute in m_editSnapshot)
                Attributes[attribute.Key] = attribute.Value;
            m_editSnapshot = null;
            NotifyPropertyChanged(string.Empty);
        }

        /// <summary>
        /// Keeps the edited values.
        /// </summary>
        public void EndEdit()
        {
            m_editSnapshot = null;
        }

        public bool IsEditing()
        {
            return m_editSnapshot != null;
        }

        /// <summary>
        /// A copy of the object with the attribute values it had before the changes tracked
        /// since its load or save.
        /// </summary>
        public BusinessObject GetOriginalObject()
        {
            BusinessObject original = (BusinessObject)MemberwiseClone();
            original.m_attributes = Attributes.Clone();
            foreach (KeyValuePair<Enum, Change> change in m_changeTracker.Changes)
                original.m_attributes[change.Key] = change.Value.Initial;
            original.PropertyChanged = null;
            original.SavedEvent = null;
            return original;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Where the object stands: Undefined while an id is given but not read yet, Loading while
        /// it is read, New before its first save, Deleted once deleted, Modified with unsaved
        /// changes, else Loaded.
        /// </summary>
        public BusinessObjectState State
        {
            get
            {
                if (m_isLoading)
                    return BusinessObjectState.Loading;
                if (m_isDeleted)
                    return BusinessObjectState.Deleted;
                if (m_isNew)
                    return BusinessObjectState.New;
                if (!m_isLoaded)
                    return BusinessObjectState.Undefined;
                return IsDirty ? BusinessObjectState.Modified : BusinessObjectState.Loaded;
            }
        }

        public enum BusinessObjectState
        {
            Undefined,
            New,
            Loading,
            Loaded,
            Modified,
            Deleted
        }

        public int Id
        {
            get { return Convert.ToInt32(Attributes[StandardAttributes.Id]); }
            set { SetAttribute(StandardAttributes.Id, value, nameof(Id)); }
        }

        /// <summary>
        /// True until the object is stored or read from storage.
        /// </summary>
        public bool IsNew
        {
            get { return m_isNew; }
            // A copy (Clone) is marked new inside the assembly.
            internal set { m_isNew = value; }
        }

        /// <summary>
        /// True once the attributes were read from storage.
        /// </summary>
        public bool IsLoaded
        {
            get { return m_isLoaded; }
        }

        public int ClassId
        {
            get { return ClassIds.Get(GetType()); }
        }

        public DateTime? CreatedOn
        {
            get { return Attributes[TrackingAttributes.CreatedOn] as DateTime?; }
        }

        public string CreatedBy
        {
            get { return Attributes[TrackingAttributes.CreatedBy] as string; }
        }

        public DateTime? ModifiedOn
        {
            get { return Attributes[TrackingAttributes.ModifiedOn] as DateTime?; }
        }

        public string ModifiedBy
        {
            get { return Attributes[TrackingAttributes.ModifiedBy] as string; }
        }

        /// <summary>
        /// The name of the actor of the login that created the object (its user code when no
        /// login has that code).
        /// </summary>
        public string CreatedByActor
        {
            get { return GetUserActorName(CreatedBy); }
        }

        /// <summary>
        /// The name of the actor of the login that last modified the object.
        /// </summary>
        public string ModifiedByActor
        {
            get { return GetUserActorName(ModifiedBy); }
        }

        private string GetUserActorName(string userCode)
        {
            if (string.IsNullOrEmpty(userCode))
                return userCode;

            UserLogin login = new UserLogin(Context);
            if (login.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserCode, userCode)) == Status.Success && login.Actor != null)
                return login.Actor.DisplayName;
            return userCode;
        }

        public JCAttributeCollection Attributes
        {
            get { return m_attributes; }
        }

        public Context Context
        {
            get { return m_context; }
        }

        internal DataAccessBase DataAccessInstance
        {
            get
            {
                if (m_dataAccessInstance == null)
                    m_dataAccessInstance = GetDAInstance();
                return m_dataAccessInstance;
            }
            set { m_dataAccessInstance = value; }
        }

        /// <summary>
        /// The name written in CreatedBy and ModifiedBy: the context's user code, else the storage
        /// login.
        /// </summary>
        private string CurrentUserName
        {
            get
            {
                if (Context == null)
                    return null;
                if (!string.IsNullOrEmpty(Context.CurrentUserCode))
                    return Context.CurrentUserCode;
                return Context.Storage?.User?.Name;
            }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.BusinessObject");
                return m_logger;
            }
        }

        #endregion

        #region Copy and logging

        /// <summary>
        /// Takes the values of the source's attributes, but its id, its tracking values and the
        /// attributes of pcToNotCopy. Objects that keep meta data beside their attributes copy them
        /// too unless excludeMetaDatas.
        /// </summary>
        public virtual void CopyFrom(BusinessObject source, bool excludeMetaDatas = true, params Enum[] pcToNotCopy)
        {
            if (source == null)
                return;

            foreach (KeyValuePair<Enum, object> attribute in source.Attributes.ToList())
            {
                if (attribute.Key is StandardAttributes || attribute.Key is TrackingAttributes || attribute.Key is ExtraAttributes)
                    continue;
                if (pcToNotCopy != null && pcToNotCopy.Contains(attribute.Key))
                    continue;
                SetAttribute(attribute.Key, attribute.Value, string.Empty);
            }
        }

        /// <summary>
        /// The attributes whose changes are not logged: the tracking values, which the storage
        /// keeps itself.
        /// </summary>
        public virtual ICollection<Enum> AttributesNotToTrack
        {
            get
            {
                return new List<Enum> { TrackingAttributes.CreatedOn, TrackingAttributes.CreatedBy, TrackingAttributes.ModifiedOn, TrackingAttributes.ModifiedBy, TrackingAttributes.Deleted };
            }
        }

        /// <summary>
        /// The log entry of the object's creation.
        /// </summary>
        public virtual void AddCreateLoggingDetails(List<Audit.BOLoggingDetailData> details)
        {
            details.Add(NewLoggingDetail(LoggingActions.GenericCreate, null, ToString()));
        }

        /// <summary>
        /// The log entry of the object's deletion.
        /// </summary>
        public virtual void AddDeleteLoggingDetails(List<Audit.BOLoggingDetailData> details)
        {
            details.Add(NewLoggingDetail(LoggingActions.GenericDelete, ToString(), null));
        }

        /// <summary>
        /// One log entry for each tracked attribute whose value differs from the initial object.
        /// </summary>
        public virtual void AddUpdateLoggingDetails(List<Audit.BOLoggingDetailData> details, BusinessObject initial)
        {
            ICollection<Enum> notTracked = AttributesNotToTrack;
            foreach (KeyValuePair<Enum, Change> change in m_changeTracker.Changes)
            {
                if (notTracked.Contains(change.Key))
                    continue;

                object oldValue = initial != null ? initial.Attributes[change.Key] : change.Value.Initial;
                if (Equals(oldValue, Attributes[change.Key]))
                    continue;

                Audit.BOLoggingDetailData detail = NewLoggingDetail(LoggingActions.GenericUpdate, oldValue?.ToString(), Attributes[change.Key]?.ToString());
                detail.PropertyId = Convert.ToInt32(change.Key);
                detail.PropertyName = change.Key.ToString();
                details.Add(detail);
            }
        }

        private Audit.BOLoggingDetailData NewLoggingDetail(LoggingActions action, string oldValue, string newValue)
        {
            return new Audit.BOLoggingDetailData
            {
                Action = action,
                OldValue = oldValue,
                NewValue = newValue,
                PropertyName = GetType().Name,
                Object = this,
                ObjectClassId = ClassId
            };
        }

        #endregion

        #region Event handlers

        /// <summary>
        /// Subscribes the handler to the source's PropertyChanged (a value object the object
        /// holds, such as a localizable string or a meta data object).
        /// </summary>
        protected void AddHandler(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source != null)
                source.PropertyChanged += handler;
        }

        protected void RemoveHandler(INotifyPropertyChanged source, PropertyChangedEventHandler handler)
        {
            if (source != null)
                source.PropertyChanged -= handler;
        }

        protected void AddHandler(object source, EventHandler<PropertyChangedEventArgs> handler)
        {
            AddHandler(source as INotifyPropertyChanged, new PropertyChangedEventHandler(handler));
        }

        protected void RemoveHandler(object source, EventHandler<PropertyChangedEventArgs> handler)
        {
            RemoveHandler(source as INotifyPropertyChanged, new PropertyChangedEventHandler(handler));
        }

        /// <summary>
        /// Subscribes the handler to the source's event of that name.
        /// </summary>
        protected void AddHandler<TArgs>(object source, string eventName, EventHandler<TArgs> handler) where TArgs : EventArgs
        {
            EventInfo eventInfo = source?.GetType().GetEvent(eventName);
            if (eventInfo != null)
                eventInfo.AddEventHandler(source, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler.Target, handler.Method));
        }

        protected void RemoveHandler<TArgs>(object source, string eventName, EventHandler<TArgs> handler) where TArgs : EventArgs
        {
            EventInfo eventInfo = source?.GetType().GetEvent(eventName);
            if (eventInfo != null)
                eventInfo.RemoveEventHandler(source, Delegate.CreateDelegate(eventInfo.EventHandlerType, handler.Target, handler.Method));
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised each time the object's row is written (Created on the first save).
        /// </summary>
        public event EventHandler<SavedEventArgs> SavedEvent;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
