/*
 * Names a form answer's matter form, form item link, answer and GUID.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterFormItemLinkAttributes
  {
    MatterFormId,
    FormItemLinkId,
    Answer,
    GUIDId
  }
}
