namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: append new members after IsRestricted so the existing values stay the
    /// same.
    /// </summary>
    public enum IndexedActorAttributes
    {
        /// <summary>TYPE</summary>
        Type,

        /// <summary>NAME</summary>
        Name,

        /// <summary>ADDRESS</summary>
        Address,

        /// <summary>ADDRESS TYPE</summary>
        AddressType,

        /// <summary>CITY</summary>
        City,

        /// <summary>CLASSIFICATION DEFINITIONS</summary>
        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEMS</summary>
        ClassificationItemIds,

        /// <summary>SYSTEM ROLES</summary>
        SystemRolesIds,

        /// <summary>GENDER SEX</summary>
        Gender,

        /// <summary>START</summary>
        Start,

        /// <summary>END</summary>
        End,

        MinuteBookId,

        /// <summary>client</summary>
        ClientNumber,

        LawyerId,

        LegalFormId,

        IsRestricted,

        // Other names callers give the same values.
        ActorType = Type,
        EntityType = Type,
        // In a list of attributes to load: the indexed actor row holds no e-mail address, so its
        // name is read in its place.
        EmailAddress = Name,
    }
}
