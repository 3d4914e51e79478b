namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: append new members after MatterIsRestricted.
    /// </summary>
    public enum IndexedMatterActorAttributes
    {
        /// <summary>ACTOR ID</summary>
        ActorId,

        /// <summary>MATTER ID</summary>
        MatterId,

        /// <summary>RELATION TYPES</summary>
        RelationTypes,

        /// <summary>RELATION CLASS ITEMS ID</summary>
        RelationClassItemIds,

        /// <summary>RELATION CLASS DEFINITIONS ID</summary>
        RelationClassDefIds,

        /// <summary>RELATION IDs</summary>
        RelationIds,

        /// <summary>MATTER IS RESTRICTED</summary>
        MatterIsRestricted
    }
}
