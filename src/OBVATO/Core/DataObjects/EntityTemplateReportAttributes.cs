/*
 * Entity template report columns; no explicit values, so EntityTemplateName is 0.
 */
namespace OBVATO.Core.DataObjects
{

    public enum EntityTemplateReportAttributes
    {
        EntityTemplateName,
        EntityKey,
        EntityInternalName,
        EntityName,
        EntityId,
        IsActive,
        PartnerEntityId
    }
}
