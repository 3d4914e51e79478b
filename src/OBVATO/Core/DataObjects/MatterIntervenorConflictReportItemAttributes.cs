namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of one row of the intervenor conflict report.
  /// </summary>
  public enum MatterIntervenorConflictReportItemAttributes
  {
    /// <summary>
    /// ActorId & ExpectedActorId
    /// Détenteur du conflit
    /// </summary>
    ActorId,

    /// <summary>
    /// ActorName & Client ou ExpectedActorName
    /// Avocat ou client
    /// </summary>
    ActorName,

    /// <summary>
    /// Physique, Moral ou CL (ExpectedActor)
    /// </summary>
    ActorType,

    /// <summary>
    /// Genre de L'ActorId
    /// </summary>
    Gender,

    /// <summary>
    /// Fed.Barreau
    /// </summary>
    LawyerId,

    /// <summary>
    /// Actor EndDate si non actif
    /// </summary>
    EndDate,

    /// <summary>
    /// Relation fields are parallel lists: the nth id, type and class def id describe the nth
    /// relation.
    /// </summary>
    Relations, // ex. Partie Adv. 1 (Principal) / Actuel
    RelationsIds, // (Intervenor.Id OU IntervenorRelationId) A,B,C
    RelationsTypes, // (Intervenor, Intervenor Relation) A,B,C
    RelationsClassDefIds, // Utile pour sort filter, sinon Element par element
    ConflictStatus,
    ConflictId,
    MatterId,
    NoteCount,
    GedCount,
    LastModification
  }
}
