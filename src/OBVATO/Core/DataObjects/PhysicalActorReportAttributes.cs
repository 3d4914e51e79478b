/*
 * Names the report columns for physical actors, from name to birth date.
 */
namespace OBVATO.Core.DataObjects
{
  public enum PhysicalActorReportAttributes
  {
    LastName,
    FirstName,
    Title,
    Occupations,
    Gender,
    BirthDate
  }
}
