namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Backed by int; each member's value is its position, so new members go at the end.
  /// </summary>
  public enum MatterEntity : int
  {
    /// <summary>
    /// Main entity that handle business related data
    /// </summary>
    Matter,
    /// <summary>
    /// A stakeholder in the relation between an actor (ERC) and this file
    /// </summary>
    Intervenor,
    /// <summary>
    /// Relation between two intervenors. Also allow to define a reference for an intervenor
    /// </summary>
    IntervenorRelation,
    /// <summary>
    /// Jurisdiction references for contentious files. This table no longer contains the court's names.
    /// </summary>
    Jurisdiction,
    /// <summary>
    /// Key value pair of juridictions and judicial districts
    /// </summary>
    JudicialDistrict,
    /// <summary>
    /// Extended properties of an intervenor actor who has rights on a matter
    /// </summary>
    AuthorizedMatterActor,
    /// <summary>
    /// Business object entries for clients and suppliers.
    /// </summary>
    ClientBO,
    SupplierBO,
    /// <summary>
    /// Imposition des honoraires
    /// </summary>
    FeeImposition,
    /// <summary>
    /// Defines the intervenor roles for one or may many matter type
    /// </summary>
    IntervenorRoleDef,
    /// <summary>
    /// Where the cases are held. This table contains the name of the courts.
    /// </summary>
    Courthouse,
    /// <summary>
    /// Stores information on interfiled cases
    /// </summary>
    ExternalMandate,
    /// <summary>
    /// Intervenor / Correspondant client
    /// </summary>
    Referencement,
    /// <summary>
    /// Gestion des invitations entre entités
    /// </summary>
    EntityInvite,

    // The other names that callers give these entities.
    Instance = Matter, MatterInfo = Matter, All = Matter, Id = Matter, Root = Matter, Number = Matter, MatterID = Matter, Class = Matter,
    Client = ClientBO,
  }
}
