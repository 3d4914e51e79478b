/*
 * Defines the entity lifecycle states, the localizable entity kinds and the numbered entity
 * attributes, such as HostId and DatabaseName, that BTEntity reads.
 */
using OBVATO.Core.MultiEntities;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    #region EntityState

    /// <summary>
    /// Explicit values run from Initialized at 0 to Deleting at 4; the semicolon after the closing
    /// brace has no effect.
    /// </summary>
    public enum EntityState
    {
        Initialized = 0,

        Ready = 1,

        Assigned = 2,

        Updating = 3,

        Deleting = 4
    };
    #endregion

    #region EntityType
    /// <summary>
    /// No explicit values, so Office is 0, JurisZone 1 and Acumin 2, and inserting a member shifts
    /// every value after it. Each member carries a LocalizableDescription resource key in
    /// MutliEntitiesCoreStrings.
    /// </summary>
    public enum EntityType
    {
        [LocalizableDescription("EntityTypeOffice", typeof(MutliEntitiesCoreStrings))]
        Office,
        [LocalizableDescription("EntityTypeJurisZone", typeof(MutliEntitiesCoreStrings))]
        JurisZone,
        [LocalizableDescription("EntityTypeAcumin", typeof(MutliEntitiesCoreStrings))]
        Acumin
    }
    #endregion

    /// <summary>
    /// Explicit values 0 to 25; changing a number changes which attribute any existing value refers
    /// to.
    /// </summary>
    public enum EntityAttributes
    {
        HostId = 0,
        Name = 1,
        IsActive = 2,
        DbUserName = 3,
        DbUserPassword = 4,
        AsUser = 5,
        DatabaseName = 6,
        IsPublic = 7,
        OwnerId = 8,
        Key = 9,
        State = 10,
        LicenceExternalId = 11,
        ParentId = 12,
        InternalName = 13,
        AppEnvId = 14,
        FixedVersion = 15,
        IsManagingEntity = 16,
        PartnerEntityId = 17,
        IsMFA = 18,
        StartHourUpdateWindow = 19,
        UpdateWindowLength = 20,
        EntityType = 21,
        CurrentVersion = 22,
        EditionId = 23,
        ForceUpdate = 24,
        EntityTemplateId= 25,
    }
}
