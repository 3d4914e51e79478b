/*
 * Names the licensing entities and, for each entity, an enum of its attributes. These are passed
 * as Enum values to name a record type and its columns, in the same way the filters take entity
 * and attribute arguments. Members take implicit values from zero in declaration order, so
 * inserting or moving one renumbers every member after it.
 */
namespace OBVATO.Core.Licensing.DataObjects
{
    /// <summary>
    /// Entities of the licensing data objects (the licensing server's records: packages, items,
    /// item codes, product updates and versions, template libraries).
    /// </summary>
    public enum LicensingEntity
    {
        LicensingPackage,
        LicensingItem,
        LicensingItemCode,
        LicensingLegacyInfo,
        ClientUpdate,
        ProductUpdate,
        ProductVersion,
        ProductActivation,
        TemplateLibrary,
    }

    /// <summary>
    /// Each attributes enum lists the columns of one entity. A member name repeated across enums,
    /// such as ExternalId, is a separate value of a separate type in each one.
    /// </summary>
    public enum LicensingPackageAttributes
    {
        ExternalId,
        PackageType,
        Expiration,
        Start,
        ProductKey,
    }

    public enum LicensingItemsAttribute
    {
        PackageId,
        CodeId,
        Quantity,
        Excluded,
    }

    public enum LicensingItemCodeAttributes
    {
        Code,
        DescriptionFrench,
        DescriptionEnglish,
        ViewOrder,
        ViewParent,
        IsAccessType,
        LimitAccessCreation,
        IsEnabled,
        AccessTypeDefinition,
    }

    public enum LicensingLegacyInfoAttributes
    {
        ExternalId,
        LegacyInfo,
    }

    public enum ClientUpdateAttributes
    {
        ProductKey,
        MajorVersion,
        ExternalId,
        InfoId,
    }

    public enum ProductUpdateAttributes
    {
        ProductKey,
        MajorVersion,
        FullVersion,
        Filename,
        IsPublic,
    }

    public enum ProductVersionAttributes
    {
        ExternalId,
        ProductKey,
        Version,
        FirstUseDate,
    }

    public enum ProductActivationAttributes
    {
        ExternalId,
        ProductKey,
        ActivationDate,
    }

    public enum TemplateLibraryAttributes
    {
        Name,
        License,
        Version,
        RelativePath,
        MinProductVersion,
        MaxProductVersion,
        Type,
    }
}
