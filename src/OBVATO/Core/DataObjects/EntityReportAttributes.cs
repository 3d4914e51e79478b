/*
 * Numbers the entity report columns from Name at 0 to End at 15, including owner, parent,
 * application environment, version and edition names shown beside each entity.
 */
namespace OBVATO.Core.DataObjects
{
    public enum EntityReportAttributes
    {
        Name = 0,
        OwnerUserName = 1,
        Key = 2,
        InternalName = 3,
        AppEnvName = 4,
        Version = 5,
        FixedVersion = 6,
        ParentId = 7,
        ParentName = 8,
        IsManagingEntity = 9,
        EntityType = 10,
        UpdateVersion = 11,
        EntityState = 12,
        EntityEditionName = 13,
        Start = 14,
        End = 15,
    }
}
