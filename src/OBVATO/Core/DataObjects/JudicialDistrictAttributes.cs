/*
 * Names the code and name attributes of a judicial district.
 */
namespace OBVATO.Core.DataObjects
{
  public enum JudicialDistrictAttributes
  {
    JudicialDistrictCode,
    JudicialDistrictName
  }
}
