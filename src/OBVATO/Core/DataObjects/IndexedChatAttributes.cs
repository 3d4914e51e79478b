namespace OBVATO.Core.DataObjects
{
    public enum IndexedChatAttributes
    {
        /// <summary>MATTER ID</summary>
        MatterId,

        ///STARTED BY
        StartedById,

        /// <summary>ACTIVITY ID</summary>
        ActivityId,

        /// <summary>START</summary>
        Start,

        /// <summary>END</summary>
        End,

        /// <summary>PARTICIPANT ACTOR IDS</summary>
        ParticipantActorIds,

        TitleObject
    }
}
