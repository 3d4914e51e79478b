using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Each member's display text comes from the CoreStrings key in its attribute.
  /// </summary>
  public enum MatterRole
  {
    /// <summary>
    /// Responsable du Dossier
    /// </summary>
    [LocalizableDescription("MatterRoleMatterResponsible", typeof(CoreStrings))]
    MatterResponsible,
    /// <summary>
    /// Assistance Resp. Dossier
    /// </summary>
    [LocalizableDescription("MatterRoleAssistantMatterResponsible", typeof(CoreStrings))]
    AssistantMatterResponsible,
    /// <summary>
    /// Responsable du Client
    /// </summary>
    [LocalizableDescription("MatterRoleClientResponsible", typeof(CoreStrings))]
    ClientResponsible,
    /// <summary>
    /// Assistance Resp. Client
    /// </summary>
    [LocalizableDescription("MatterRoleAssistantClientResponsible", typeof(CoreStrings))]
    AssistantClientResponsible
  }
}
