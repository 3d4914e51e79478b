/*
 * Names the report columns on who can access a matter and its restriction.
 */
namespace OBVATO.Core.DataObjects
{
  public enum MatterAccessReportAttributes
  {
    MatterNumber,
    UserLoginId,
    UserName,
    Restricted
  }
}
