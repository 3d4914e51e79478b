namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a planning.
  /// </summary>
  public enum PlanningAttributes
  {
    TimetableTemplateId,
    /// <summary>
    /// Reference Date
    /// </summary>
    ReferenceDate,
    /// <summary>
    /// Is Planning signed / not editable 
    /// </summary>
    Signed,
    /// <summary>
    /// Code d'activité associé
    /// </summary>
    Name,
    /// <summary>
    /// Responsable de la signature
    /// </summary>
    ResponsibleActorId,
    /// <summary>
    /// Matter Id
    /// </summary>
    MatterId
  }
}
