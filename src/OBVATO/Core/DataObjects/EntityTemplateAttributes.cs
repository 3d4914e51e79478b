/*
 * Numbers the entity template attributes, including expiration length in days and reminder
 * settings.
 */
namespace OBVATO.Core.DataObjects
{
    public enum EntityTemplateAttributes
    {
        EntityId = 0,
        Name = 1,
        IsActive = 2,
        PartnerEntityId = 3,
        ExpirationInDays = 4,
        IsExpirationSliding = 5,
        NotificationReminders = 6

    }
}
