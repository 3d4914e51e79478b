/*
 * Entity is a persisted business object whose scalar properties read and write an attribute
 * collection keyed by EntityAttributes. Related objects (host, owner, parent, app environment,
 * edition, template) load lazily from their id attributes. Setting one of those ids resets the
 * matching lazy holder so the next read loads the new object. Metadata objects live in a lazily
 * loaded MetaDataCollection. SetDatabaseName picks a database name not used by any stored entity
 * nor by the host server, Register saves with host validation suppressed, and DoSave fills
 * defaults and queues an event for some state changes before delegating to the base save.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using OBVATO.Core.DataAccess;

using OBVATO.Core.EventArguments;
using OBVATO.Core.Events;
using OBVATO.Core.MetaData;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.MultiEntities.FormulaTokens;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
  public class Entity: LifetimeBusinessObject
  {
    /// <summary>
    /// Each lazy holder is created in Initialize, so none can be read before the base constructor
    /// has run Initialize.
    /// </summary>
    private LazyBusinessObject<Host> m_Host;
    private LazyBusinessObject<UserLogin> m_Owner;
    private LazyBusinessObjectCollection<NoteCollection> m_Notes;
    private LazyBusinessObject<Entity> m_Parent;
    private LazyBusinessObject<AppEnvironment> m_AppEnvRef;
    private LazyBusinessObject<Edition> m_EditionRef;
    private LazyBusinessObject<EntityTemplate> m_EntityTemplateRef;
    private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;
    /// <summary>
    /// True only while Register is inside its Save call; ValidateHost returns early while it is
    /// set.
    /// </summary>
    private bool m_IsRegistering;


    public Entity(Context context = null)
      : this(0, context)
    {
    }

    public Entity(int internalId, Context context = null) : base(internalId, context)
    {
    }

    public Entity(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
    {
    }

    public override string ToString()
    {
      return Name != null ? Name : string.Empty;
    }

    /// <summary>
    /// Initialize DB name based on the Key
    /// </summary>
    /// <returns></returns>
    public bool SetDatabaseName()
    {
      // An existing name is never replaced; false here looks the same to callers as a failed
      // search.
      if (!string.IsNullOrWhiteSpace(DatabaseName))
        return false;

      // These asserts only run in debug builds; release builds go on with a zero host or empty key
      // and usually end in the catch below.
      Debug.Assert(HostId != 0,"Host is not defined!");
      Debug.Assert(!string.IsNullOrWhiteSpace(Key),"Key must not be empty!");
      bool result = true;
      try
      {
        // Opens a context on the entity's host against its "postgres" database, used only to ask
        // the server whether a candidate database already exists.
        var hostContext = BTHost.CreateContext(HostId, "postgres");
        string rawDbName = Key;
        int numTries = 0;
        // Tries suffixes 1 to 100 in turn: if candidate "_1" is taken, result is false and the
        // loop builds "_2", stopping at the first free name or after try 100, when it returns
        // false with DatabaseName unchanged.
        do
        {
          string dbName = GenerateDatabaseName(rawDbName, ++numTries);
          // The stored-entity check runs first; the server is queried only when no entity already
          // records that name.
          result =!BTEntity.AlreadyExists(dbName, EntityAttributes.DatabaseName, Context);
          if (result)
            result = !hostContext.Storage.IsDatabaseExist(dbName);
          if (result)
          {
            DatabaseName = dbName;

          }
        } while (result == false && numTries < 100);
      }
      catch 
      {
        // Any exception, including failure to create the host context, yields false; DatabaseName
        // is assigned only after both checks pass, so a failure before that leaves it untouched.
        result = false;

      }
      return result;
    }

    /// <summary>
    /// Register the entity by saving it (BusinessObject.Save)
    /// </summary>
    internal Status Register()
    {
      Status result = Status.ObjectSaved;
      using (var methodLogger = LoggerHelper.CreateMethodLogger(Log, "Register"))
      {

        // Set before Save so host validation is skipped; it is cleared after the catch, so a
        // thrown save does not leave it set.
        m_IsRegistering = true;
        try
        {
          result = Save();
        }
        catch (Exception e)
        {
          // Only the message is logged, and the caller gets Status.Error instead of an exception.
          methodLogger.Error(e.Message);
          result = Status.Error;
        }

        m_IsRegistering = false;

      }
      return result;
    }

    public bool CanEdit
    {
      get
      {
        // A deleting entity is never editable; otherwise, when it has a loaded parent and a user
        // is logged in, that user must appear in the parent's Permissions, and in every other case
        // editing is allowed.
        if (EntityState != EntityState.Deleting)
        {
          if (ParentId != 0 && Parent != null && Context.CurrentLoginId != 0)
          {
            return Parent.Permissions.Any(x => x.UserLoginId == Context.CurrentLoginId);
          }
          else
            return true;
        }
        return false;
      }
    }
    #region Properties

    #region Attributes

    public string Name
    {
      get => (string)Attributes[EntityAttributes.Name];
      set => SetAttribute(EntityAttributes.Name, value);
    }

    public string DatabaseName
    {
      get => (string)Attributes[EntityAttributes.DatabaseName];
      set => SetAttribute(EntityAttributes.DatabaseName, value);
    }

    /// <summary>
    /// Key unique to be defined automatically
    /// </summary>
    public string Key
    {
      get => (string)Attributes[EntityAttributes.Key];
      internal set => SetAttribute(EntityAttributes.Key, value);
    }

    /// <summary>
    /// An inactive entity cannot be accessed by users
    /// </summary>
    public bool IsActive
    {
      // Uses a direct unboxing cast, so the attribute must hold a bool; the other properties go
      // through CastTo.
      get => (bool)Attributes[EntityAttributes.IsActive];
      set => SetAttribute(EntityAttributes.IsActive, value);
    }
    #endregion

    #region Lazy Loaded
    /// <summary>
    /// Entity access host (eventually Database Server)
    /// </summary>
    public Host Host
    {
      get => m_Host.Value;
      set => SetObjectProperty("Host", m_Host, value);
    }
    public int HostId
    {
      get => Attributes[EntityAttributes.HostId].CastTo<int>();
      // SetAttribute reports whether the value changed; only then is the lazy Host dropped and a
      // "Host" change raised, so unchanged ids keep the loaded object.
      set { if (SetAttribute(EntityAttributes.HostId, value)) { m_Host.Reset(); NotifyPropertyChanged("Host"); } }
    }

    public string DbUserName
    {
      get => Attributes[EntityAttributes.DbUserName].CastTo<string>();
      set => SetAttribute(EntityAttributes.DbUserName, value);
    }

    public SecureString DbUserPassword
    {
      // Only the encrypted string is stored: each read decrypts into a new SecureString, each
      // write encrypts the plain text, and null passes through both ways.
      get => Attributes[EntityAttributes.DbUserPassword] == null ? null : Singleton<PasswordEncryptor>.Instance.DecryptPassword((string)Attributes[EntityAttributes.DbUserPassword]).ToSecureString();
      set => SetAttribute(EntityAttributes.DbUserPassword, value == null ? null : Singleton<PasswordEncryptor>.Instance.EncryptPassword(value.ToPlainTextString()));
    }

    /// <summary>
    /// Returns the stored ciphertext without decrypting it.
    /// </summary>
    public string EncryptedDbUserPassword => (string)Attributes[EntityAttributes.DbUserPassword];

    public string AsUser
    {
      get => Attributes[EntityAttributes.AsUser].CastTo<string>();
      set => SetAttribute(EntityAttributes.AsUser, value);
    }

    public bool IsPublic
    {
      get => Attributes[EntityAttributes.IsPublic].CastTo<bool>();
      set => SetAttribute(EntityAttributes.IsPublic, value);
    }

    public int OwnerId
    {
      get => Attributes[EntityAttributes.OwnerId].CastTo<int>();
      set => SetAttribute(EntityAttributes.OwnerId, value);
    }
    public UserLogin Owner
    {
      get => m_Owner.Value;
      set => SetObjectProperty("Owner", m_Owner, value);
    }
    /// <summary>
    /// Describes entity state. Tenant creation... Cf. EntityStates
    /// </summary>
    public EntityState EntityState
    {
      get => Attributes[EntityAttributes.State].CastTo<EntityState>();
      set => SetAttribute(EntityAttributes.State, value);
    }

    /// <summary>
    /// Describes entity type (staging, prod) cf. EntityType
    /// </summary>
    public EntityType EntityType
    {
      get => Attributes[EntityAttributes.EntityType].CastTo<EntityType>();
      set => SetAttribute(EntityAttributes.EntityType, value);
    }

    /// <summary>
    /// Reference to external infrastructure id
    /// </summary>
    public int LicenceExternalId
    {
      get => Attributes[EntityAttributes.LicenceExternalId].CastTo<int>();
      set => SetAttribute(EntityAttributes.LicenceExternalId, value);
    }
    #endregion

    public EntityStatsMetaData StatsMetaData
    {
      get => MetaDataCollection.GetData<EntityStatsMetaData>();
      set
      {
        // Reuses the metadata entry that already holds an EntityStatsMetaData, or adds a new one
        // tagged with this class id; a null value is stored in the entry, not removed.
        MetaData md = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is EntityStatsMetaData);
        if (md == null)
        {

          md = new MetaData(Context)
          {
            ObjectClassId = ClassId
          };
          MetaDataCollection.Add(md);
        }

        md.MetaDataObject = value;
      }
    }

    public NoteCollection Notes => m_Notes.Value;
    /// <summary>
    /// Entity parent which is usually the entity that created this entity
    /// </summary>
    public Entity Parent
    {
      get => m_Parent.Value;
      set => SetObjectProperty("Parent", m_Parent, value);
    }
    public int ParentId
    {
      get => Attributes[EntityAttributes.ParentId].CastTo<int>();
      set { if (SetAttribute(EntityAttributes.ParentId, value)) { m_Parent.Reset(); NotifyPropertyChanged("Parent"); } }
    }

    public AppEnvironment AppEnvRef
    {
      // When FixedVersion is set the environment comes from the version lookup and AppEnvId is
      // ignored.
      get => FixedVersion != null ? GetAppEnvFromFixedVersion() :m_AppEnvRef.Value;
      set => SetObjectProperty("AppEnvRef", m_AppEnvRef, value);
    }

    public int AppEnvId
    {
      get => Attributes[EntityAttributes.AppEnvId].CastTo<int>();
      set { if (SetAttribute(EntityAttributes.AppEnvId, value)) { m_AppEnvRef.Reset(); NotifyPropertyChanged("AppEnvRef"); } }
    }

    public string InternalName
    {
      get => Attributes[EntityAttributes.InternalName].CastTo<string>();
      set => SetAttribute(EntityAttributes.InternalName, value);
    }

    public Version FixedVersion
    {
      get => Attributes[EntityAttributes.FixedVersion].CastTo<Version>();
      set => SetNullableAttribute(EntityAttributes.FixedVersion, value);
    }

    /// <summary>
    /// Means that this entity contains entites
    /// </summary>
    public bool IsManagingEntity
    {
      get => Attributes[EntityAttributes.IsManagingEntity].CastTo<bool>();
      set => SetAttribute(EntityAttributes.IsManagingEntity, value);
    }

    public string PartnerEntityId
    {
      get => Attributes[EntityAttributes.PartnerEntityId].CastTo<string>();
      set => SetNullableAttribute(EntityAttributes.PartnerEntityId, value);
    }

    /// <summary>
    /// MFA
    /// </summary>
    public bool IsMFA
    {
      get => Attributes[EntityAttributes.IsMFA].CastTo<bool>();
      set => SetAttribute(EntityAttributes.IsMFA, value);
    }

    public double StartHourUpdateWindow
    {
      get => Attributes[EntityAttributes.StartHourUpdateWindow].CastTo<double>();
      set => SetAttribute(EntityAttributes.StartHourUpdateWindow, value);
    }

    public double UpdateWindowLength
    {
      get => Attributes[EntityAttributes.UpdateWindowLength].CastTo<double>();
      set => SetAttribute(EntityAttributes.UpdateWindowLength, value);
    }

    public Version CurrentVersion
    {
      get => Attributes[EntityAttributes.CurrentVersion].CastTo<Version>();
      set => SetNullableAttribute(EntityAttributes.CurrentVersion, value);
    }

    public Edition EditionRef
    {
      get => m_EditionRef.Value;
      set => SetObjectProperty("EditionRef", m_EditionRef, value);
    }
    public int EditionId
    {
      get => Attributes[EntityAttributes.EditionId].CastTo<int>();
      set { if (SetAttribute(EntityAttributes.EditionId, value)) { m_EditionRef.Reset(); NotifyPropertyChanged("EditionRef"); } }
    }

    public bool ForceUpdate
    {
      get => Attributes[EntityAttributes.ForceUpdate].CastTo<bool>();
      set => SetAttribute(EntityAttributes.ForceUpdate, value);
    }

    public EntityTemplate EntityTemplateRef
    {
      get => m_EntityTemplateRef.Value;
      set => SetObjectProperty("EntityTemplateRef", m_EntityTemplateRef, value);
    }
    public int EntityTemplateId
    {
      get => Attributes[EntityAttributes.EntityTemplateId].CastTo<int>();
      set { if (SetAttribute(EntityAttributes.EntityTemplateId, value)) { m_EntityTemplateRef.Reset(); NotifyPropertyChanged("EntityTemplateRef"); } }
    }

    public EntityInfoMetadata EntityInfoMetadata
    {

      get
      {
        // When no EntityInfoMetadata is stored, the getter asks BTEntity to rebuild it and returns
        // that result.
        EntityInfoMetadata md = MetaDataCollection.GetData<EntityInfoMetadata>();
        if (MetaDataCollection.GetData<EntityInfoMetadata>() == null)
        {
          md = BTEntity.RefreshEntityInfoMetadata(this);
        }
        return md;
      }
      set
      {
        MetaData md = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is EntityInfoMetadata);
        if (md == null)
        {

          md = new MetaData(Context)
          {
            ObjectClassId = ClassId
          };
          MetaDataCollection.Add(md);
        }

        md.MetaDataObject = value;
      }
    }

    public JcClientMatterInfo JCMatterInfo
    {
      get => MetaDataCollection.GetData<JcClientMatterInfo>();
      set
      {
        var md = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is JcClientMatterInfo);
        // A null value removes the existing entry; a non-null one updates it or adds a new one as
        // StatsMetaData does.
        if (value != null)
        {
          if (md == null)
          {
            md = new MetaData(Context)
            {
              ObjectClassId = ClassId
            };

            MetaDataCollection.Add(md);
          }

          md.MetaDataObject = value;
        }
        else
          MetaDataCollection.Remove(md);
      }
    }
    #endregion

    internal override DataAccessBase GetDAInstance()
    {
      // Data access for this class goes through DAEntity over the current context's storage.
      return new DAEntity(Context.Storage);

    }

    /// <summary>
    /// Get DB size
    /// </summary>
    /// <returns></returns>
    internal long GetBDSize()
    {
      // Returns 0 when no database name is set or no host context can be created, so 0 does not by
      // itself mean an empty database.
      if (string.IsNullOrWhiteSpace(DatabaseName))
        return 0;

      // Uses the same host "postgres" context as SetDatabaseName to query the size of the named
      // database.
      var context = BTHost.CreateContext(HostId, "postgres");
      if (context == null)
        return 0;

      return context.Storage.GetDBSize(DatabaseName);
    }


    #region CoreMethods
    protected override void Initialize()
    {
      base.Initialize();

      // Reference holders load by this entity's id attributes without a parent tracker, while
      // notes and metadata are dependencies loaded by child rows whose ObjectId points at this
      // entity.
      m_Host = new LazyBusinessObject<Host>(Singleton<HostCreator>.Instance, this, EntityAttributes.HostId, assignParentTracker: false, context: Context);
      m_Owner = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance, this, EntityAttributes.OwnerId, assignParentTracker: false, context: Context);
      m_MetaDataCollection = CreateLazyDependency<MetaDataCollection>(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
      m_Notes = CreateLazyDependency<NoteCollection>(Singleton<NoteCollectionCreator>.Instance, NoteAttributes.ObjectId);
      m_Parent = new LazyBusinessObject<Entity>(Singleton<EntityCreator>.Instance, this, EntityAttributes.ParentId, assignParentTracker: false, context: Context);
      m_AppEnvRef = new LazyBusinessObject<AppEnvironment>(Singleton<AppEnvironmentCreator>.Instance, this, EntityAttributes.AppEnvId, assignParentTracker: false, context: Context);
      m_EditionRef = new LazyBusinessObject<Edition>(Singleton<EditionCreator>.Instance, this, EntityAttributes.EditionId, assignParentTracker: false, context: Context);
      m_EntityTemplateRef = new LazyBusinessObject<EntityTemplate>(Singleton<EntityTemplateCreator>.Instance, this, EntityAttributes.EntityTemplateId, assignParentTracker: false, context: Context);

    }

    protected override void InitializeValidationManager()
    {
      base.InitializeValidationManager();

      // New-object rules hang on "Id" and the host check on "Host", the name the Host setter
      // passes to SetObjectProperty.
      ValidationManager.Register("Id", ValidateNew);
      ValidationManager.Register("Host", ValidateHost);
    }

    public override Status DoSave()
    {
      // Default value to name for internal name 
      if (string.IsNullOrWhiteSpace(InternalName))
        InternalName = Name;
      // Only a new object (Id 0) without a start date gets today's date.
      if (Id == 0 && !Start.HasValue)
        Start = DateTime.Today;
      // Only existing entities outside import or migration are checked, and only when the change
      // tracker has recorded a State change.
      if (!IsNew && !Context.IsImportOrMigration() && Tracker.CastTo<BOChangeTracker>().Changes.Any(x => x.Key.Equals(EntityAttributes.State)))
      {
        var stateChange = Tracker.CastTo<BOChangeTracker>().Changes.FirstOrDefault(x => x.Key.Equals(EntityAttributes.State));
        // The boxed initial and new values are compared, so only Assigned to Updating or Updating
        // to Assigned qualifies; any other transition publishes nothing.
        if ((((object)stateChange.Value.Initial).Equals(EntityState.Assigned) && ((object)stateChange.Value.New).Equals(EntityState.Updating))
          || (((object)stateChange.Value.Initial).Equals(EntityState.Updating) && ((object)stateChange.Value.New).Equals(EntityState.Assigned))
          )
        {
          // send a state change event to be able to update notify ui
          Context.Storage.AddOnCommit(() => Singleton<EventBus>.Instance.Publish(new EntityStateChangeEvent(this)));

        }



      }

      // Runs after the defaults above, so InternalName and Start are saved with the rest of the
      // changes.
      return base.DoSave();
    }

    #endregion

    public MetaDataCollection MetaDataCollection
    {
      get => m_MetaDataCollection.Value;

    }

    #region CoreValidationMethods
    private void ValidateHost(ValidationResult result)
    {
      if (m_IsRegistering)
        return;
      // Fails when there is neither a loaded host object nor a host id.
      if (m_Host.IsNullAndNoId())
      {
        result.ErrorMessage = MutliEntitiesCoreStrings.ErrEntityHostNotDefined;
      }
    }

    private void ValidateNew(ValidationResult result)
    {
      // Refuses to create a new entity (Id 0) on remote infrastructure; the explicit == true also
      // covers a nullable result.
      if (Context.GetIsRemoteInfra() == true && Id == 0)
        result.ErrorMessage = MutliEntitiesCoreStrings.ErrCannotCreateEntityOnRemoteInfra;
    }
    #endregion

    #region PrivateMethods
    private string GenerateDatabaseName(string rawDbName, int numTries)
    {
      StringBuilder builder = new StringBuilder();
      // The name is prefix, key, underscore and try number: with a prefix "tn_" and key "Shop",
      // try 2 gives "tn_shop_2", as long as ToAlphaNumeric keeps those letters.
      builder.Append(Context.GetMultiEntitiesConfig().DbPrefix);
      builder.Append(rawDbName.Truncate(60).ToAlphaNumeric().ToLower());
      builder.Append("_");
      builder.Append(numTries);
      return builder.ToString();
    }

    private AppEnvironment GetAppEnvFromFixedVersion()
    {
      // The key combines the AppEnvironment type, "Version_" plus the fixed version, and the
      // context; the lookup by version runs only on a cache miss and is kept for the medium
      // duration.
      string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(AppEnvironment), "Version_" + FixedVersion.ToString(), Context);
      return Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, CacheDuration.CacheMedium, () => BTAppEnvironment.GetByVersion(FixedVersion, Context));
    }
    #endregion

    #region Logging
    // ReSharper disable once InconsistentNaming
    private Logger m_logger;

    /// <summary>
    /// The logger is created on first use and then reused.
    /// </summary>
    private Logger Log => m_logger ??= Logger.GetLogger("OBVATO.Core.DataObjects.Entity");
    #endregion
  }


}
