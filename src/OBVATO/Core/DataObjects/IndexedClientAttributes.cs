namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Implicit numbering: new attributes go after CloseDateMatter.
    /// </summary>
    public enum IndexedClientAttributes
    {
        /// <summary>Number</summary>
        Number,
        /// <summary>Start</summary>
        Start,
        /// <summary>End</summary>
        End,
        /// <summary>Actor id</summary>
        ActorId,
        /// <summary>Actor type</summary>
        ActorType,
        /// <summary>Actor gender</summary>
        ActorGender,
        /// <summary>Actor start</summary>
        ActorStart,
        /// <summary>Actor end</summary>
        ActorEnd,
        /// <summary>Actor name</summary>
        ActorName,
        /// <summary>Actor is lawyer</summary>
        ActorIsLawyer,
        /// <summary>AddressLine1 + AddressLine2</summary>
        Address,
        /// <summary>Actor city</summary>
        City,
        /// <summary>Actor classification def ids</summary>
        ClassificationDefIds,
        /// <summary>Actor classification item ids</summary>
        ClassificationItemIds,
        /// <summary>Responsible actor id</summary>
        ResponsibleActorId,
        /// <summary>Responsible actor name</summary>
        ResponsibleActorName,
        /// <summary>Attention actor id</summary>
        AttentionActorId,
        /// <summary>Attention actor name</summary>
        AttentionActorName,
        /// <summary>Tax id</summary>
        TaxId,

        ActorIsRestricted,

        NoMatter,

        CloseDateMatter
    }
}
