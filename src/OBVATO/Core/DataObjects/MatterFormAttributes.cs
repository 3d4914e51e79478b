namespace OBVATO.Core.DataObjects
{
  /// <summary>
  /// Field names of a form attached to a matter.
  /// </summary>
  public enum MatterFormAttributes
  {
    GUIDId,
    NavTitle,
    FormId,
    MatterId,
    /// <summary>
    /// required url, if null sapo will post form result to this url.
    /// </summary>
    WebHooksUrl
  }
}
