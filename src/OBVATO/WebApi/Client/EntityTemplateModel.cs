/*
 * Data holder for an entity template; null ExpirationInDays or IsExpirationSliding means no value
 * is set, and NotificationReminders holds int values.
 */
namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model EntityTemplateModel
    public class EntityTemplateModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string PartnerEntityId { get; set; }
        public int EntityId { get; set; }
        public bool IsActive { get; set; }
        public int? ExpirationInDays { get; set; }
        public bool? IsExpirationSliding { get; set; }
        public int[] NotificationReminders { get; set; }
    }
}
